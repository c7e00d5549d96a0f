/*
 * Contract for starting, updating with two display strings, and stopping an activity, plus
 * starting, updating and stopping a sync; a parameterless delegate is declared beside it.
 */
namespace BravoLia.Runner.Commons.Abstractions
{
    public delegate void OnUpdateSpeechEvent();
    public interface IBackgroundService
    {
        void StartActivity(string ActivityType);
        void UpdateActivityStrings(string message1, string message2);

        void StopActivity();

        void StartSync();
        void UpdateSyncString(string message);
        void StopSync();
    }
}

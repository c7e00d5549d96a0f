/*
 * Contract with a begin call and an end call around a wake lock.
 */
namespace BravoLia.Runner.Commons.Abstractions
{
    public interface IWakelockManager
    {
        void BeginWakeLock();
        void EndWakeLock();
    }
}

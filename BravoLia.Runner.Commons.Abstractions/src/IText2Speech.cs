/*
 * Contract for speech output: initialize, set or read the language, speak a message asynchronously
 * with a warning sound flag, and query whether speech is ongoing.
 */
using System.Threading.Tasks;

namespace BravoLia.Runner.Commons.Abstractions
{
    public interface IText2Speech
    {
        void Initialize();

        void SetLanguage(string language);

        string GetCurrentLanguage();

        Task<bool> Speak(bool playWarningSound, string message);

        bool IsSpeaking();
    }
}

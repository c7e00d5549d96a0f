// Stand-in for Mono.Android's Android.Speech.Tts: the engine records what it is asked to say in Android.Host.Device.
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Java.Util;

namespace Android.Speech.Tts
{
    public enum QueueMode
    {
        Flush = 0,
        Add = 1,
    }

    public enum OperationResult
    {
        Stopped = -2,
        Error = -1,
        Success = 0,
    }

    public abstract class UtteranceProgressListener : Java.Lang.Object
    {
        public abstract void OnStart(string utteranceId);
        public abstract void OnDone(string utteranceId);
        public abstract void OnError(string utteranceId);
    }

    // Speaking takes no time here: each text is recorded and its utterance starts and ends within Speak.
    public class TextToSpeech : Java.Lang.Object
    {
        UtteranceProgressListener progressListener;
        bool shutdown;

        public interface IOnInitListener : IJavaObject
        {
            void OnInit(OperationResult status);
        }

        // The engine reports that it is ready later, from another thread, as Android's does.
        public TextToSpeech(Context context, IOnInitListener listener)
        {
            Task.Run(() => listener?.OnInit(OperationResult.Success));
        }

        public bool IsSpeaking { get; private set; }

        public void SetLanguage(Locale loc) => Record("language " + loc);

        public OperationResult SetOnUtteranceProgressListener(UtteranceProgressListener listener)
        {
            progressListener = listener;
            return OperationResult.Success;
        }

        public OperationResult Speak(string text, QueueMode queueMode, Bundle @params, string utteranceId)
        {
            if (shutdown)
                return OperationResult.Error;
            IsSpeaking = true;
            lock (Host.Device.Spoken)
                Host.Device.Spoken.Add(text);
            progressListener?.OnStart(utteranceId);
            IsSpeaking = false;
            progressListener?.OnDone(utteranceId);
            return OperationResult.Success;
        }

        // The older call carries no utterance id, so no progress is reported for it.
        public OperationResult Speak(string text, QueueMode queueMode, IDictionary<string, string> @params)
        {
            if (shutdown)
                return OperationResult.Error;
            lock (Host.Device.Spoken)
                Host.Device.Spoken.Add(text);
            return OperationResult.Success;
        }

        public OperationResult Stop()
        {
            Record("stop");
            return OperationResult.Success;
        }

        public void Shutdown()
        {
            shutdown = true;
            Record("shutdown");
        }

        static void Record(string call)
        {
            lock (Host.Device.SpeechCalls)
                Host.Device.SpeechCalls.Add(call);
        }
    }
}

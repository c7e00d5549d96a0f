// Stand-in for Mono.Android's Android.Media: audio focus requests and sounds played are recorded in Android.Host.Device.
using Android.Content;
using Android.Runtime;

namespace Android.Media
{
    public enum Stream
    {
        Music = 3,
    }

    public enum AudioFocus
    {
        Loss = -1,
        Gain = 1,
        GainTransient = 2,
        GainTransientMayDuck = 3,
    }

    public enum AudioFocusRequest
    {
        Failed = 0,
        Granted = 1,
    }

    public class AudioManager : Java.Lang.Object
    {
        internal AudioManager() { }

        public interface IOnAudioFocusChangeListener : IJavaObject
        {
            void OnAudioFocusChange(AudioFocus focusChange);
        }

        // No other app plays here, so focus is always granted.
        public AudioFocusRequest RequestAudioFocus(IOnAudioFocusChangeListener l, Stream streamType, AudioFocus durationHint)
        {
            lock (Host.Device.AudioFocusRequests)
                Host.Device.AudioFocusRequests.Add(durationHint);
            return AudioFocusRequest.Granted;
        }

        public AudioFocusRequest AbandonAudioFocus(IOnAudioFocusChangeListener l) => AudioFocusRequest.Granted;
    }

    public class MediaPlayer : Java.Lang.Object
    {
        MediaPlayer(int resid) { ResourceId = resid; }

        public int ResourceId { get; }

        public static MediaPlayer Create(Context context, int resid) => new MediaPlayer(resid);

        /// <summary>
        /// Start only records the resource id and plays nothing; Android's player plays the sound.
        /// </summary>
        public void Start() { lock (Host.Device.Sounds) Host.Device.Sounds.Add(ResourceId); }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Speech.Tts;
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Runner.Commons.Models.Utilities;
using Java.Lang;
using Java.Util;
using MvvmCross;
using MvvmCross.Platforms.Android;

namespace BravoLia.Runner.Android.Specific
{
    /// <summary>
    /// Wraps the platform speech engine, optionally plays a chime first, and ducks other audio
    /// through transient audio focus for the length of each announcement.
    /// </summary>
    public class Text2Speech : Java.Lang.Object, IText2Speech, TextToSpeech.IOnInitListener, AudioManager.IOnAudioFocusChangeListener
    {
        private TextToSpeech _speaker = null;
        private MediaPlayer _mediaPlayer = null;
        private string _language = "";
        private MyUtteranceProgressListener _utteranceListener;
        private AudioManager _audioManger;
        private int _audioQueueSize;

        public Text2Speech()
        {
        }

        /// <summary>
        /// Safe to call repeatedly; each part is created only when missing, which lets Speak
        /// rebuild everything after a failed engine was torn down.
        /// </summary>
        public void Initialize()
        {
            global::Android.Content.Context context = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>()?.Activity?.ApplicationContext;

            if (_utteranceListener == null)
            {
                _utteranceListener = new MyUtteranceProgressListener(this);
            }

            if (_speaker == null)
            {
                // Context comes from the current top activity; if none is available this
                // dereference throws.
                _audioManger = (AudioManager)context.GetSystemService(Context.AudioService);

                _speaker = new TextToSpeech(context, this);
                _speaker.SetOnUtteranceProgressListener(_utteranceListener);

                _audioQueueSize = 0;
            }

            if (_mediaPlayer == null)
            {
                // The chime player is created once and reused; it is dropped along with the engine
                // after a speak failure.
                _mediaPlayer = MediaPlayer.Create(global::Android.App.Application.Context, Resource.Raw.triangle);
            }
        }

        public void SetLanguage(string language)
        {
            // Ensures the engine exists before the locale is applied; an empty language keeps the
            // previous one.
            Initialize();

            if (!string.IsNullOrEmpty(language))
            {
                _language = language;
                _speaker.SetLanguage(new Java.Util.Locale(_language));
            }
        }

        public string GetCurrentLanguage()
        {
            try
            {
                // Reports the device default locale as language-country, for example "en-US", not
                // the engine's language set above.
                return Locale.Default.Language + "-" + Locale.Default.Country;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Always returns true, even when focus is refused and nothing is spoken.
        /// </summary>
        public async Task<bool> Speak(bool playWarningSound, string text)
        {
            Initialize();

            // Request focus to prevent music (etc) from sounding simultaneously
            if (_audioManger.RequestAudioFocus(this, Stream.Music, AudioFocus.GainTransientMayDuck) == AudioFocusRequest.Granted)
            {

                // The chime plays only when nothing is being spoken, so a queued announcement is
                // not interrupted by it.
                if (playWarningSound && _speaker.IsSpeaking == false)
                {
                    await _playTriangle();
                };

                if (_speaker != null)
                {
                    // More than two queued utterances while speaking triggers a full stop and
                    // queue reset.
                    if (_speaker.IsSpeaking && _audioQueueSize > 2)
                    {
                        // Android's TTS engines are prone to dying and failing with errors if you
                        // send them too many speech requests in quick succession. Let's just clear out
                        // all the queued up speeches to avoid triggering such an engine failure - and of
                        // course stop the current audio.
                        _audioQueueSize = 0;
                        _speaker.Stop();
                    
                        // - now wait a bit to give the engine time to collapse the stop operation..
                        await Task.Delay(200);
                    }

                     OperationResult speakResult;
                   
                    if ((int)global::Android.OS.Build.VERSION.SdkInt >= 21)
                    {
                        // if you are building with API 21 or higher then use the API 21 method which provides a utteranceId
                        speakResult = _speaker.Speak(text, QueueMode.Add, null, Guid.NewGuid().ToString());
                        // Counted here and decremented by the progress listener on done or error,
                        // keeping the queue estimate in step with the engine.
                        _audioQueueSize++;
                    }
                    else
                    {
                        // otherwise use the old speak method that doesn't take an utteranceId
                        Dictionary<string, string> map = new Dictionary<string, string>();
                        speakResult = _speaker.Speak(text, QueueMode.Flush, map);
                        // The older call gives no utterance callbacks, so focus is released
                        // immediately.
                        AbandonAudioFocus();
                    }

                    // All three parts are released together so the next Initialize recreates a
                    // consistent set.
                    if (speakResult == OperationResult.Error || speakResult == OperationResult.Stopped)
                    {
                        // In this case the TTS engine died - clean it up to avoid attempts to then re use it..
                        _speaker?.Stop();
                        _speaker?.Shutdown();
                        _speaker?.Dispose();
                        _speaker = null;

                        _utteranceListener?.Dispose();
                        _utteranceListener = null;

                        _mediaPlayer?.Dispose();
                        _mediaPlayer = null;
                    }

                }

            }
            return true;
        }

        public bool IsSpeaking()
        {
            if (_speaker == null)
            {
                return false;
            }
            return _speaker.IsSpeaking;
        }

        /// <summary>
        /// Clamped at zero because Stop can reset the count while done or error callbacks are still
        /// pending.
        /// </summary>
        public void SpeechTerminated()
        {
            // - decrement the audio queue size
            _audioQueueSize--;
            if (_audioQueueSize < 0)
            {
                _audioQueueSize = 0;
            }
        }

        internal void RequestAudioFocus()
        {
            _audioManger.RequestAudioFocus(this, Stream.Music, AudioFocus.GainTransientMayDuck);
        }

        internal void AbandonAudioFocus()
        {
            // Abandon audio focus so that music can continue
            _audioManger.AbandonAudioFocus(this);
        }

        private async Task<bool> _playTriangle()
        {
            _mediaPlayer?.Start();
            // Waits a fixed second so the chime finishes before speech starts.
            await Task.Delay(1000);
            return true;
        }

        // As part of TextToSpeech.IOnInitListener
        public void OnInit(OperationResult status)
        {
            // A failed engine start clears the speaker so the next call rebuilds it.
            if (!status.Equals(OperationResult.Success))
            {
                _speaker = null;
            }
        }

        public void OnAudioFocusChange([GeneratedEnum] AudioFocus focusChange)
        {
            // No-op
        }


    }

    /// <summary>
    /// Bridges engine callbacks back to Text2Speech so focus is held only while an utterance plays.
    /// </summary>
    public class MyUtteranceProgressListener : UtteranceProgressListener
    {
        private Text2Speech _t2s;

        public MyUtteranceProgressListener(Text2Speech t2s)
        {
            _t2s = t2s;
        }

        public override void OnDone(string utteranceId)
        {
            _t2s?.AbandonAudioFocus();
            _t2s?.SpeechTerminated();
        }

        public override void OnError(string utteranceId)
        {
            _t2s?.AbandonAudioFocus();
            _t2s?.SpeechTerminated();
        }

        public override void OnStart(string utteranceId)
        {
            _t2s?.RequestAudioFocus();
        }
    }
}

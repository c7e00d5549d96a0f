// Stands in for the Android platform's IPlatformServices (Xamarin.Forms.Platform.Android): named font
// sizes, theme, threading and assembly list for pages built without a device. Members a page never
// calls here (timers, tickers, web streams, storage) throw NotSupportedException.
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Headless
{
    public class HeadlessPlatformServices : IPlatformServices
    {
        // Everything runs on the caller's thread, which stands for the main thread.
        public bool IsInvokeRequired => false;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action)
        {
            action();
        }

        public Assembly[] GetAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies();
        }

        /// <summary>
        /// The Android text sizes in device-independent units.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro:
                    return 10;
                case NamedSize.Small:
                case NamedSize.Caption:
                    return 12;
                case NamedSize.Medium:
                case NamedSize.Subtitle:
                    return 16;
                case NamedSize.Large:
                case NamedSize.Title:
                    return 22;
                case NamedSize.Header:
                    return 96;
                default:
                    return 14;
            }
        }

        public Color GetNamedColor(string name)
        {
            return Color.Default;
        }

        /// <summary>
        /// No native view measures anything here.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            return new SizeRequest(Size.Zero);
        }

        public Ticker CreateTicker() => throw NotHere(nameof(CreateTicker));

        public string GetHash(string input) => throw NotHere(nameof(GetHash));

        public string GetMD5Hash(string input) => throw NotHere(nameof(GetMD5Hash));

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw NotHere(nameof(GetStreamAsync));

        public IIsolatedStorageFile GetUserStoreForApplication() => throw NotHere(nameof(GetUserStoreForApplication));

        public void OpenUriAction(Uri uri) => throw NotHere(nameof(OpenUriAction));

        public void StartTimer(TimeSpan interval, Func<bool> callback) => throw NotHere(nameof(StartTimer));

        public void QuitApplication() => throw NotHere(nameof(QuitApplication));

        private static NotSupportedException NotHere(string member)
        {
            return new NotSupportedException(member + " is not part of the headless Xamarin.Forms stand-in.");
        }
    }
}

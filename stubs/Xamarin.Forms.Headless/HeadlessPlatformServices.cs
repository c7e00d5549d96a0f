// Stands in for the Android platform's IPlatformServices (Xamarin.Forms.Platform.Android): the default font
// size, theme, thread check and assembly list for pages built without a device. Members a page never
// calls here (platform name, main-thread dispatch, named colours, native sizes, timers, tickers, web streams,
// storage) throw NotSupportedException.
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

        public Assembly[] GetAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies();
        }

        /// <summary>
        /// The Android default text size in device-independent units: no page names another size.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            return 14;
        }

        public string RuntimePlatform => throw NotHere(nameof(RuntimePlatform));

        public void BeginInvokeOnMainThread(Action action) => throw NotHere(nameof(BeginInvokeOnMainThread));

        public Color GetNamedColor(string name) => throw NotHere(nameof(GetNamedColor));

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => throw NotHere(nameof(GetNativeSize));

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

// Stand-in for Mono.Android's Android.Webkit: a web view that browses this machine's servers (redirects followed one by one,
// each page reached reported to its client); hosts outside this machine are treated as unreachable.
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Android.Content;
using Android.Views;

namespace Android.Webkit
{
    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
        public bool SaveFormData { get; set; } = true;
        public bool SavePassword { get; set; } = true;
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual void OnPageFinished(WebView view, string url) { }
    }

    public class WebView : View
    {
        WebViewClient client = new WebViewClient();

        public WebView(Context context) : base(context) { }

        public WebSettings Settings { get; } = new WebSettings();

        public void SetWebViewClient(WebViewClient client) { this.client = client; }

        // Loads in the background, as a web view does.
        public void LoadUrl(string url) => Task.Run(() => Browse(url));

        async Task Browse(string url)
        {
            using var handler = new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = CookieManager.Instance.Cookies };
            using var http = new HttpClient(handler);
            Uri current = null;
            for (int hops = 0; hops < 20; hops++)
            {
                Uri target = new Uri(url);
                bool sameDocument = current != null && current.GetLeftPart(UriPartial.Query) == target.GetLeftPart(UriPartial.Query);
                if (sameDocument || (target.Scheme != Uri.UriSchemeHttp && target.Scheme != Uri.UriSchemeHttps) || !target.IsLoopback)
                    break;
                HttpResponseMessage response;
                try
                {
                    response = await http.GetAsync(target);
                }
                catch (HttpRequestException)
                {
                    break;
                }
                using (response)
                {
                    int status = (int)response.StatusCode;
                    if (status < 300 || status >= 400 || response.Headers.Location == null)
                        break;
                    current = target;
                    url = new Uri(target, response.Headers.Location).AbsoluteUri;
                }
            }
            // The client is called on a thread-pool thread here, while Android calls WebViewClient
            // methods on the UI thread.
            client.OnPageFinished(this, url);
        }
    }

    public class CookieManager : Java.Lang.Object
    {
        CookieManager() { }

        public static CookieManager Instance { get; } = new CookieManager();

        internal CookieContainer Cookies { get; private set; } = new CookieContainer();

        public void RemoveAllCookie() { Cookies = new CookieContainer(); }
    }

    public class CookieSyncManager : Java.Lang.Object
    {
        CookieSyncManager() { }

        /// <summary>
        /// Each call gives a new instance here, while Android's CreateInstance returns one shared
        /// instance.
        /// </summary>
        public static CookieSyncManager CreateInstance(Context context) => new CookieSyncManager();
    }
}

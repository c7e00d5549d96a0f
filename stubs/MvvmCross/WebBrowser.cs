// Stand-in for MvvmCross.Plugin.WebBrowser (not served here): the interface only; a platform registers the
// implementation. Own code, written from the callers.
namespace MvvmCross.Plugin.WebBrowser
{
    public interface IMvxWebBrowserTask
    {
        void ShowWebPage(string url);
    }
}

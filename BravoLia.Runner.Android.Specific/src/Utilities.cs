/*
 * Declares a static Utilities class and an empty UIApplication class.
 */
using Android.App;
using Android.Webkit;

namespace BravoLia.Runner.Android.Specific
{
    public static class Utilities
    {
        static bool OpenPageBrowser(string stringURI)
        {
            return true;
        }
    }
    class UIApplication
    {
        public UIApplication()
        {
        }
    }
}

// Stands in for the Android platform's ISystemResourcesProvider, which an Application asks for when it is
// created: the device styles, of which no page here uses any.
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Headless
{
    public class HeadlessSystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            return new ResourceDictionary();
        }
    }
}

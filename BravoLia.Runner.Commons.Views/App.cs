using BravoLia.Runner.Commons.Views.Resources;
using Xamarin.Forms;

namespace BravoLia.Runner.Commons
{
    /// <summary>
    /// The Forms application the hosts create before a Forms page: its resources are the common colours and
    /// styles that pages without their own (ShareFitnessActivity2View, the fallback lookups) read through
    /// Application.Current.Resources.
    /// </summary>
    public class App : Application
    {
        public App()
        {
            Resources = new CommonResources();
        }
    }
}

/*
 * Backs the About screen. It shows the app version from IDeviceInformation and has two commands
 * that open web pages in the browser. The addresses of those pages come from shared text
 * resources.
 */
using BravoLia.Runner.Commons.Abstractions;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Plugin.WebBrowser;

namespace BravoLia.Runner.Commons.ViewModels
{
    public class MainAboutViewModel : BaseViewModel
    {
        public MainAboutViewModel() : base("About.json") { }

        /// <summary>
        /// Resolves device information from the container on every read; nothing is cached.
        /// </summary>
        public string AppVersion => Mvx.IoCProvider.Resolve<IDeviceInformation>().CurrentApplicationVersion;

        public MvxCommand PrinovoWebCommand
        {
            get
            {
                return new MvxCommand(PrinovoWebCommandImplementation);
            }
        }
        public MvxCommand PrivacyPolicyCommand
        {
            get
            {
                return new MvxCommand(PrivacyPolicyCommandImplementation);
            }
        }
        private void PrivacyPolicyCommandImplementation()
        {
            Mvx.IoCProvider.Resolve<IMvxWebBrowserTask>().ShowWebPage(SharedTextSource.GetText("String_PrinovoPrivacyPolicyWebUrl"));
        }


        private void PrinovoWebCommandImplementation()
        {
            Mvx.IoCProvider.Resolve<IMvxWebBrowserTask>().ShowWebPage(SharedTextSource.GetText("String_PrinovoWebUrl"));
        }
    }
}

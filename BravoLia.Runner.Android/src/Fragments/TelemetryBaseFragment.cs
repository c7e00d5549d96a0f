/*
 * On every resume, sends the view model's type name (for example "MainAboutViewModel") to the
 * telemetry service resolved from MvvmCross IoC.
 */
using BravoLia.Runner.Commons.Abstractions;
using MvvmCross;
using MvvmCross.ViewModels;

namespace BravoLia.Runner.Android.Fragments
{
    public abstract class TelemetryBaseFragment<TViewModel>: BaseFragment<TViewModel>
								   where TViewModel : class, IMvxViewModel
	{
		public override void OnResume()
		{
            Mvx.IoCProvider.Resolve<ITelemetry>().SendView(ViewModel.GetType().Name);
            base.OnResume();
        }
	}
}

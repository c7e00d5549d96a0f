using BravoLia.Runner.Commons.Abstractions;
using MvvmCross;
using MvvmCross.ViewModels;

namespace BravoLia.Runner.Android.Activities
{
    public abstract class BaseFragmentActivityWithTelemetry<TViewModel> : BaseActivity<TViewModel>
        where TViewModel : class, IMvxViewModel
    {
        /// <summary>
        /// Reports a view of this screen, named after its view model type, every time it resumes,
        /// as the telemetry fragments do.
        /// </summary>
        protected override void OnResume()
        {
            Mvx.IoCProvider.Resolve<ITelemetry>().SendView(ViewModel.GetType().Name);
            base.OnResume();
        }
    }
}

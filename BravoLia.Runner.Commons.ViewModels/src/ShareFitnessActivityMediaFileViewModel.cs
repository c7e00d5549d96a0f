using MvvmCross.Navigation;

namespace BravoLia.Runner.Commons.ViewModels
{
    /// <summary>
    /// Shares the user's own photo with the activity card of ShareFitnessActivityCustomViewModel
    /// over it; the view draws both into the image it shares.
    /// </summary>
    public class ShareFitnessActivityMediaFileViewModel : ShareFitnessActivityCustomViewModel
    {
        public ShareFitnessActivityMediaFileViewModel(IMvxNavigationService navigationService)
            : base(navigationService)
        {
        }

        /// <summary>
        /// ShareFitnessActivityViewModelV2 passes the photo with the activity.
        /// </summary>
        public override void Prepare(ShareFitnessActivityViewModelParameters param)
        {
            base.Prepare(param);
            PhotoPath = (param as ShareFitnessActivityMediaFileViewModelParameters)?.PhotoPath;
        }

        public string PhotoPath { get; private set; }
    }
}

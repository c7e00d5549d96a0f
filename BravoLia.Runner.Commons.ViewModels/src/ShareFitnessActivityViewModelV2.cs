using System.IO;
using BravoLia.Runner.Commons.Abstractions;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using Xamarin.Essentials;

namespace BravoLia.Runner.Commons.ViewModels
{
    /// <summary>
    /// Share hub shown after a run: an inspirational image, the custom card, the user's own photo
    /// (camera or library) or an upload to another service. Each opens its own screen for the
    /// same activity.
    /// </summary>
    public class ShareFitnessActivityViewModelV2 : BaseViewModel<ShareFitnessActivityViewModelParameters>
    {
        private readonly IMvxNavigationService _navigationService;
        private ShareFitnessActivityViewModelParameters _parameters;

        public ShareFitnessActivityViewModelV2(IMvxNavigationService navigationService) : base("FitnessActivity.json")
        {
            _navigationService = navigationService;
        }

        public override void Prepare(ShareFitnessActivityViewModelParameters parameters)
        {
            _parameters = parameters;
        }

        /// <summary>
        /// Raised once a photo is taken or picked; the view then closes the camera/library popup.
        /// </summary>
        public delegate void ImageSelectedEventHandler();
        public event ImageSelectedEventHandler OnImageSelected;

        #region Commands

        public MvxCommand ShareInspirationalImageCommand => new MvxCommand(ShareInspirationalImageCommandImplementation);

        public MvxCommand ShareCustomImageCommand => new MvxCommand(ShareCustomImageCommandImplementation);

        public MvxCommand ShareOthersImageCommand => new MvxCommand(ShareOthersImageCommandImplementation);

        public MvxCommand TakeSelfieCommand => new MvxCommand(TakeSelfieCommandImplementation);

        public MvxCommand PickPhotoCommand => new MvxCommand(PickPhotoCommandImplementation);

        private void ShareInspirationalImageCommandImplementation()
        {
            _navigationService.Navigate<ShareFitnessActivityIspirationalImageViewModel, ShareFitnessActivityViewModelParameters>(_parameters);
        }

        private void ShareCustomImageCommandImplementation()
        {
            _navigationService.Navigate<ShareFitnessActivityCustomViewModel, ShareFitnessActivityViewModelParameters>(_parameters);
        }

        private void ShareOthersImageCommandImplementation()
        {
            _navigationService.Navigate<ShareFitnessActivityOthersViewModel, ShareFitnessActivityViewModelParameters>(_parameters);
        }

        /// <summary>
        /// The media manager tells whether a camera can be used; the photo itself is taken with
        /// the Essentials picker, which gives it as a file. Cancelling leaves the popup open.
        /// </summary>
        private async void TakeSelfieCommandImplementation()
        {
            var media = Mvx.IoCProvider.Resolve<IMediaManager>();
            await media.Initialize();
            if (!media.IsCameraAvailable || !media.IsTakePhotoSupported)
                return;

            var photo = await MediaPicker.CapturePhotoAsync();
            ShareMediaFile(photo?.FullPath);
        }

        /// <summary>
        /// The picked photo comes as a stream and is copied to a file named after the activity.
        /// </summary>
        private async void PickPhotoCommandImplementation()
        {
            var media = Mvx.IoCProvider.Resolve<IMediaManager>();
            await media.Initialize();
            if (!media.IsPickPhotoSupported)
                return;

            using (var stream = await media.PickPhotoAsync())
            {
                if (stream == null)
                    return;

                var path = Path.Combine(Path.GetTempPath(), $"{_parameters.ItemId}.jpg");
                using (var file = File.Create(path))
                {
                    await stream.CopyToAsync(file);
                }
                ShareMediaFile(path);
            }
        }

        #endregion

        private void ShareMediaFile(string photoPath)
        {
            if (string.IsNullOrEmpty(photoPath))
                return;

            OnImageSelected?.Invoke();
            _navigationService.Navigate<ShareFitnessActivityMediaFileViewModel, ShareFitnessActivityViewModelParameters>(new ShareFitnessActivityMediaFileViewModelParameters
            {
                ItemId = _parameters.ItemId,
                FromRecordedActivity = _parameters.FromRecordedActivity,
                PhotoPath = photoPath
            });
        }
    }
}

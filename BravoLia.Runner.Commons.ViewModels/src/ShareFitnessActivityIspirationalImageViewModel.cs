using System.Collections.Generic;
using System.Linq;
using BravoLia.Runner.Commons.Abstractions;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace BravoLia.Runner.Commons.ViewModels
{
    /// <summary>
    /// Shares one of the inspirational photos of the image repository with the activity card of
    /// ShareFitnessActivityCustomViewModel over it; the view draws both into the image it shares.
    /// </summary>
    public class ShareFitnessActivityIspirationalImageViewModel : ShareFitnessActivityCustomViewModel
    {
        /// <summary>
        /// Photos Inspirational/1.jpg to Inspirational/6.jpg of the image repository.
        /// </summary>
        private const int INSPIRATIONAL_IMAGES = 6;

        private string _selectedImage;

        public ShareFitnessActivityIspirationalImageViewModel(IMvxNavigationService navigationService)
            : base(navigationService)
        {
            var basePath = Mvx.IoCProvider.Resolve<IDeviceInformation>().ImageRepositoryBasePath;
            Images = Enumerable.Range(1, INSPIRATIONAL_IMAGES)
                               .Select(i => new GenericItem { Image1 = $"{basePath}/Inspirational/{i}.jpg" })
                               .ToList();
            _selectedImage = Images.First().Image1;
        }

        /// <summary>
        /// Takes no arguments; the view reads UnsplashCredits again.
        /// </summary>
        public delegate void ImageRefreshedEventHandler();
        public event ImageRefreshedEventHandler OnImageRefreshed;

        public List<GenericItem> Images { get; }

        public string SelectedImage
        {
            get => _selectedImage;
            set
            {
                SetProperty(ref _selectedImage, value);
                OnImageRefreshed?.Invoke();
            }
        }

        /// <summary>
        /// The credit line for the photos, as HTML with links.
        /// </summary>
        public string UnsplashCredits => TextSource.GetText("String_UnsplashCredits");

        public MvxCommand<GenericItem> SelectImageCommand => new MvxCommand<GenericItem>(item => SelectedImage = item.Image1);

        /// <summary>
        /// The view subscribes after the view model is prepared, so the credits are announced when
        /// it appears.
        /// </summary>
        public override void ViewAppearing()
        {
            OnImageRefreshed?.Invoke();
        }
    }
}

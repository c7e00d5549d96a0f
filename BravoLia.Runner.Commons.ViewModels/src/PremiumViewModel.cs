using System.Collections.Generic;
using System.Threading.Tasks;
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Runner.Commons.Models.Proxies;
using BravoLia.Runner.Commons.ViewModels.Utilities;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using Xamarin.Forms;

namespace BravoLia.Runner.Commons.ViewModels
{
    /// <summary>
    /// Premium presentation and purchase. The store purchase is sent to the server
    /// (Proxy.ExtendPremium), which verifies it; the page then shows the premium state of the
    /// user record the server returns, never one of its own.
    /// </summary>
    public class PremiumViewModel : BaseViewModel<string>
    {
        /// <summary>
        /// Parameter of MarketingViewModel: start the purchase as soon as the page opens.
        /// </summary>
        public const string FORCE_BUY = "ForceBuyCommand";

        private readonly IMvxNavigationService _navigationService;
        private readonly IDeviceInformation _deviceInformation = Mvx.IoCProvider.Resolve<IDeviceInformation>();
        private bool _isLoading;
        private string _billingInfo = string.Empty;
        private bool _forceBuy;

        public PremiumViewModel(IMvxNavigationService navigationService) : base("Premium.json")
        {
            _navigationService = navigationService;

            PagesCollection = new List<PremiumPageItem>
            {
                PageItem("LiveTracking", "String_PremiumLiveTracking"),
                PageItem("AdvancedStats", "String_PremiumAdvancedStats"),
                PageItem("HeartRate", "String_PremiumHeartRateAndPedometer"),
                PageItem("TrainingPlans", "String_PremiumTrainingPlans"),
                PageItem("AudioCues", "String_PremiumAudioCues")
            };
        }

        /// <summary>
        /// Called only when the page is opened with a parameter; the other callers open it without.
        /// </summary>
        public override void Prepare(string parameter)
        {
            _forceBuy = parameter == FORCE_BUY;
        }

        /// <summary>
        /// Runs after Prepare(parameter) whatever the order of the other steps, so the purchase
        /// asked for by the parameter follows the price query instead of overlapping it.
        /// </summary>
        public override async Task Initialize()
        {
            await base.Initialize();
            await LoadBillingInfo();
            if (_forceBuy)
                await Buy();
        }

        #region Bindings

        public List<PremiumPageItem> PagesCollection { get; }

        public bool IsPremium => UserManager.Instance.User.IsPremium;

        public string PremiumInformation => IsPremium && UserManager.Instance.User.PremiumDueDate.HasValue
            ? string.Format(SharedTextSource.GetText("String_PremiumUntil"), UserManager.Instance.User.PremiumDueDate.Value.ToString("d"))
            : string.Empty;

        /// <summary>
        /// The price of the yearly subscription as the store gives it.
        /// </summary>
        public string BillingInfo
        {
            get => _billingInfo;
            set => SetProperty(ref _billingInfo, value);
        }

        public bool IsLoading
        {
            get => _isLoading;
            set => SetProperty(ref _isLoading, value);
        }

        #endregion

        #region Commands

        public MvxCommand BuyCommand => new MvxCommand(BuyCommandImplementation);

        public MvxCommand NotNowCommand => new MvxCommand(NotNowCommandImplementation);

        private async void BuyCommandImplementation()
        {
            await Buy();
        }

        private void NotNowCommandImplementation()
        {
            _navigationService.Close(this);
        }

        #endregion

        #region Methods

        private async Task LoadBillingInfo()
        {
            var marketplace = Mvx.IoCProvider.Resolve<IMarketplace>();
            IsLoading = true;
            try
            {
                await marketplace.Connect();
                BillingInfo = string.Format(TextSource.GetText("String_BillingInfo"), await marketplace.GetProductPrice());
            }
            finally
            {
                await marketplace.Disconnect();
                IsLoading = false;
            }
        }

        /// <summary>
        /// The purchase needs a signed-in user: the store payload carries the user id and the
        /// server credits the subscription to the account. An empty token means the purchase was
        /// cancelled or failed, and nothing is sent.
        /// </summary>
        private async Task Buy()
        {
            if (IsLoading)
                return;

            if (!UserManager.Instance.IsAuthenticated)
            {
                await _navigationService.Close(this);
                await _navigationService.Navigate<AskCloudViewModel, SignInParameters>(new SignInParameters()
                {
                    ShowNotNow = false,
                    NextViewModelTypeName = typeof(PremiumViewModel).FullName
                });
                return;
            }

            var marketplace = Mvx.IoCProvider.Resolve<IMarketplace>();
            IsLoading = true;
            try
            {
                await marketplace.Connect();
                var token = await marketplace.Buy1Year(UserManager.Instance.User.UserName, UserManager.Instance.User.Id);
                if (string.IsNullOrEmpty(token))
                    return;

                var receipt = await marketplace.GetRecipt1Year();
                var result = await Proxy.ExtendPremium(receipt);
                if (result == Proxy.ExtendPremiumResult.Extended)
                {
                    // The store purchase is completed only once the server has accepted it.
                    await marketplace.Fulfill1Year(receipt);
                    await UserManager.Instance.RefreshUserInfo();
                }
                else
                {
                    await Mvx.IoCProvider.Resolve<IUserInteraction>().AlertAsync(TextSource.GetText("String_PurchaseNotCompleted"), TextSource.GetText("String_Premium"), "OK");
                }
            }
            finally
            {
                await marketplace.Disconnect();
                IsLoading = false;
                await RaisePropertyChanged(() => IsPremium);
                await RaisePropertyChanged(() => PremiumInformation);
            }
        }

        private PremiumPageItem PageItem(string image, string textKey)
        {
            return new PremiumPageItem
            {
                ImageSourceForms = ImageSource.FromFile($"{_deviceInformation.ImageRepositoryBasePath}/Premium/{image}.jpg"),
                Text = TextSource.GetText(textKey),
                Color = Color.White
            };
        }

        #endregion
    }
}

/*
 * Backs the premium marketing screen, passing "Premium.json" to its base view model and exposing
 * the user's premium flag. Its purchase command opens the premium view model with the string
 * parameter "ForceBuyCommand". IsPremium is read from the shared user on each access.
 */
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Runner.Commons.Models;
using BravoLia.Runner.Commons.Models.Proxies;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace BravoLia.Runner.Commons.ViewModels
{
    public class MarketingViewModel : BaseViewModel
    {
        private readonly IMvxNavigationService _navigationService;

        public bool IsPremium => UserManager.Instance.User.IsPremium;
        public MvxCommand PurchaseCommand => new MvxCommand(PurchaseCommandImplementation);

        private void PurchaseCommandImplementation()
        {
            _navigationService.Navigate<PremiumViewModel, string>("ForceBuyCommand");
        }

        public MarketingViewModel(IMvxNavigationService navigationService) : base("Premium.json")
        {
            _navigationService = navigationService;
        }
    }
}

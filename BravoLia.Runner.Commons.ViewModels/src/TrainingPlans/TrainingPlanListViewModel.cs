/*
 * Loads the list of training plans for the device language each time the view appears and maps
 * each plan to a TrainingPlanListItem. EmptyContentMessage shows the loading or failure state.
 * Selecting an item routes on sign-in and premium state. Signed-out users go to sign-in with this
 * list as the next screen. Premium plans chosen by non-premium users lead to the premium screen.
 * Every other choice closes the list and opens the start screen with the item as its parameter.
 */
using BravoLia.Commons.Models;
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Runner.Commons.Models;
using BravoLia.Runner.Commons.Models.Proxies;
using BravoLia.Runner.Commons.ViewModels.Utilities;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BravoLia.Runner.Commons.ViewModels.TrainingPlans
{
    /// <summary>
    /// Flat display copy of one TrainingPlan; VisibilityFree is the inverse of the plan's Premium
    /// flag.
    /// </summary>
    public class TrainingPlanListItem
    {
        #region Properties

        public bool VisibilityFree { get; set; }

        public string Badge { get; set; }

        public string Name { get; set; }

        public string ShortDescription { get; set; }

        public string Description { get; set; }

        public int TrainingPlanId { get; set; }

        #endregion Properties

        #region Other Methods
        /// <summary>
        /// Lets list controls that display ToString show the plan name.
        /// </summary>
        public override string ToString ()
        {
            return this.Name;
        }

        #endregion Other Methods
    }

    public class TrainingPlanListViewModel : BaseViewModel
    {
        private readonly IMvxNavigationService _navigationService;

        public TrainingPlanListViewModel (IMvxNavigationService navigationService) : base("Training.json")
        {
            this._navigationService = navigationService;
        }

        #region Events implementation

        /// <summary>
        /// The data is reloaded every time the view appears, and the load finishes before
        /// base.ViewAppeared runs.
        /// </summary>
        public override async void ViewAppeared ()
        {
            await ResumeCommandImplementation ();

            base.ViewAppeared ();
        }

        public MvxCommand<TrainingPlanListItem> TrainingPlanSelectedCommand
        {
            get
            {
                return new MvxCommand<TrainingPlanListItem> (item =>
                {
                    TrainingPlanSelectedCommandImplementation (item);
                });
            }
        }

        private void TrainingPlanSelectedCommandImplementation (TrainingPlanListItem item)
        {
            try
            {
                if (UserManager.Instance.IsAuthenticated)
                {
                    // Free plans open for any signed-in user, while premium plans also need
                    // User.IsPremium.
                    if (!item.VisibilityFree && !this.IsPrinovoUserPremium)
                    {
                        this._navigationService.Navigate<PremiumViewModel> ();
                    }
                    else
                    {
                        // Closes this list before opening the start screen, so the list is not
                        // left underneath it.
                        this._navigationService.Close (this);
                        this._navigationService.Navigate<TrainingPlanStartViewModel, TrainingPlanListItem> (item);
                    }
                }
                else
                {
                    // Signed-out users get the sign-in screen without a "not now" option, and this
                    // list's type name is passed as the next view model.
                    this._navigationService.Navigate<AskCloudViewModel, SignInParameters> (new SignInParameters () { ShowNotNow = false, NextViewModelTypeName = typeof (TrainingPlanListViewModel).FullName });
                }
            }
            catch
            {
                // Any exception while routing ends in the same unable-to-load alert.
                Mvx.IoCProvider.Resolve<IUserInteraction> ().Alert (TextSource.GetText ("TrainingPlan_UnableToLoad"));
            }
        }

        /// <summary>
        /// The optional delay defaults to zero, so ViewAppeared starts loading at once.
        /// </summary>
        private async Task ResumeCommandImplementation (int taskdelay = 0)
        {
            await Task.Delay (taskdelay);

            await this.LoadTrainingsDataAsync ();
        }
        #endregion Events implementation

        #region Properties

        public List<TrainingPlanListItem> Trainings { get; set; }

        private bool IsPrinovoUserPremium
        {
            get
            {
                return UserManager.Instance.IsAuthenticated && UserManager.Instance.User.IsPremium;
            }
        }

        public string EmptyContentMessage { get; set; }

        /// <summary>
        /// True for any message except the unable-to-load text, including the empty string set
        /// after a successful load.
        /// </summary>
        public bool LoadingData
        {
            get
            {
                return this.EmptyContentMessage != TextSource.GetText ("TrainingPlan_UnableToLoad");
            }
        }

        #endregion Properties

        #region Private methods

        /// <summary>
        /// Shows the loading text, fetches plans for the device language and resets Trainings to an
        /// empty list. It then sets either the failure text or one item per plan, and finally
        /// notifies the bindings.
        /// </summary>
        private async Task LoadTrainingsDataAsync ()
        {
            this.EmptyContentMessage = TextSource.GetText ("TrainingPlan_Loading");
            await RaisePropertyChanged (() => EmptyContentMessage);

            var response = await Proxy.GetTrainingPlans (Mvx.IoCProvider.Resolve<IDeviceInformation> ().DeviceLanguage);

            Trainings = new List<TrainingPlanListItem> ();

            // A null response and an empty one both count as failure, and in that case Trainings
            // stays an empty list rather than null.
            if (response == null || response.Count () == 0)
            {
                this.EmptyContentMessage = TextSource.GetText ("TrainingPlan_UnableToLoad");
                await RaisePropertyChanged (() => EmptyContentMessage);
                await RaisePropertyChanged (() => LoadingData);
            }
            else
            {
                this.EmptyContentMessage = "";

                foreach (TrainingPlan srow in response)
                {
                    TrainingPlanListItem row = new TrainingPlanListItem
                    {
                        VisibilityFree = !srow.Premium,
                        Badge = srow.Photo,
                        Name = srow.Name,
                        TrainingPlanId = srow.Id,
                        Description = srow.Description,
                        ShortDescription = String.Format (TextSource.GetText ("TrainingPlan_Workouts"), srow.TotalWorkouts, srow.TotalWeeks)
                    };

                    this.Trainings.Add (row);
                }
            }

            // Raised in both branches, so the failure path announces EmptyContentMessage twice.
            await RaisePropertyChanged (() => EmptyContentMessage);
            await RaisePropertyChanged (() => Trainings);
        }
        #endregion Private methods
    }
}

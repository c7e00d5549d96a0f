/*
 * Lets the user choose when a selected plan begins, then downloads that plan and makes it the
 * user's current plan. Prepare copies the chosen list item, and the view sets a date and whether
 * it marks the start or the end of the plan. The start command fetches the full plan and computes
 * its UserStartDate. It stores the plan in UserManager.CurrentTrainingPlan and then replaces this
 * screen with the calendar. SynchronizingData is true while that download runs.
 */
using BravoLia.Commons.Models;
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Runner.Commons.Models.Proxies;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.WebBrowser;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BravoLia.Runner.Commons.ViewModels.TrainingPlans
{
    public class TrainingPlanStartViewModel : BaseViewModel<TrainingPlanListItem>
    {
        #region Fields

        private readonly IMvxNavigationService _navigationService;
        private string _selectedStartOptions;
        private bool _synchronizingData;
        /// <summary>
        /// Starts as an empty item, so the properties that read it return nulls rather than
        /// throwing before Prepare runs.
        /// </summary>
        private TrainingPlanListItem _selectedItem = new TrainingPlanListItem ();


        #endregion Fields

        #region Constructors

        public TrainingPlanStartViewModel (IMvxNavigationService navigationService) : base("Training.json")
        {
            this._navigationService = navigationService;
            // The chosen date defaults to now, with the local offset.
            this.StartDate = DateTimeOffset.Now;
        }

        #endregion Constructors
        #region Methods

        /// <summary>
        /// Copies each field into the existing item instead of keeping the caller's instance.
        /// </summary>
        public override void Prepare (TrainingPlanListItem tpli)
        {
            this._selectedItem.Badge = tpli.Badge;
            this._selectedItem.Description = tpli.Description;
            this._selectedItem.Name = tpli.Name;
            this._selectedItem.ShortDescription = tpli.ShortDescription;
            this._selectedItem.TrainingPlanId = tpli.TrainingPlanId;
            this._selectedItem.VisibilityFree = tpli.VisibilityFree;
        }

        public override void Start ()
        {
            base.Start ();
        }

        #endregion Methods

        public MvxCommand StartTrainingPlanCommand
        {
            get
            {
                return new MvxCommand (() =>
                {
                    this.StartTrainingPlanCommandImplementation ();
                });
            }
        }

        public MvxCommand ShowDisclaimerCommand
        {
            get
            {
                return new MvxCommand (() =>
                {
                    ShowDisclaimerCommandImplementation ();
                });
            }
        }

        private void ShowDisclaimerCommandImplementation ()
        {
            // The disclaimer page address is read from the shared text source.
            Mvx.IoCProvider.Resolve<IMvxWebBrowserTask> ().ShowWebPage (SharedTextSource.GetText ("String_TrainingplanDisclaimer"));
        }

        /// <summary>
        /// The calendar opens only after the plan download finishes; an exception there skips the
        /// navigation and is caught here, since this is async void, so the user stays on this screen.
        /// </summary>
        private async void StartTrainingPlanCommandImplementation ()
        {
            try
            {
                await this.StartTrainingPlan ();
                await this._navigationService.Close (this);
                await this._navigationService.Navigate<TrainingPlanCalendarViewModel> ();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine (ex);
            }
        }

        #region Properties

        /// <summary>
        /// Read as either the first or the last workout date, depending on SelectedStartOptions.
        /// </summary>
        public DateTimeOffset StartDate { get; set; }

        public string Name
        {
            get
            {
                return this._selectedItem.Name;
            }
        }

        public string Description
        {
            get
            {
                return this._selectedItem.Description;
            }
        }

        public string ShortDescription
        {
            get
            {
                return this._selectedItem.ShortDescription;
            }
        }

        public bool TrainingPlanFree
        {
            get
            {
                return this._selectedItem.VisibilityFree;
            }
        }

        /// <summary>
        /// Built from localized text on every read, with the start-date entry first and the
        /// end-date entry second.
        /// </summary>
        public List<string> StartOptions
        {
            get
            {
                return new List<string> {
                    { TextSource.GetText ("TrainingPlan_StartDate") },
                    { TextSource.GetText ("TrainingPlan_EndDate") }
                };
            }
        }

        public string SelectedStartOptions
        {
            get
            {
                // With no selection made, the first option is used, so the date counts as the
                // start date.
                return this._selectedStartOptions ?? this.StartOptions.First ();
            }
            set
            {
                this._selectedStartOptions = value;
            }
        }

        public bool SynchronizingData
        {
            get
            {
                return this._synchronizingData;
            }
            set
            {
                // SetProperty stores the value and raises the change notification only when the
                // value differs.
                this.SetProperty (ref this._synchronizingData, value, "SynchronizingData");
            }
        }

        #endregion Properties
        #region Other Methods

        internal async Task StartTrainingPlan ()
        {
            try
            {
                this.SynchronizingData = true;

                var tp = await Proxy.GetTrainingPlan (this._selectedItem.TrainingPlanId, Mvx.IoCProvider.Resolve<IDeviceInformation>().DeviceLanguage, true);

                // A null plan leaves the current plan unchanged and returns normally, so the
                // command still opens the calendar.
                if (tp != null)
                {
                    // The option is identified by comparing its localized text, so the selection
                    // must come from StartOptions.
                    if (this.SelectedStartOptions == TextSource.GetText ("TrainingPlan_StartDate"))
                    {
                        // Rebuilds the offset from its total minutes around the same clock time,
                        // so the plan begins at the chosen moment.
                        tp.UserStartDate = new DateTimeOffset (this.StartDate.DateTime, TimeSpan.FromMinutes(this.StartDate.Offset.TotalMinutes));
                    }
                    else
                    {
                        // For an end date, steps back by the last workout's offset so that workout
                        // lands on the chosen day: with a last offset of 83, the start is 83 days
                        // before that day. This expects the final workout in the list to carry the
                        // largest offset, and an empty Workouts list throws here.
                        var startdate = this.StartDate.AddDays (0 - tp.Workouts.Last ().DaysOffset);
                        tp.UserStartDate = new DateTimeOffset(startdate.DateTime, TimeSpan.FromMinutes(startdate.Offset.TotalMinutes));
                    }

                    UserManager.Instance.CurrentTrainingPlan = tp;
                }
            }
            finally
            {
                // The flag is cleared even when the download throws, so the busy indicator never
                // stays on.
                this.SynchronizingData = false;
            }
        }


        #endregion Other Methods

    }
}

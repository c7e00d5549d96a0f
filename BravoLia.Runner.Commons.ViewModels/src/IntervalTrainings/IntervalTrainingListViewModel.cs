/*
 * Shows the stored interval trainings as rows and keeps deletions local until saved. Start loads
 * the list, seeding it with sample trainings when it is empty. Each row's delete action asks for
 * confirmation and drops only the row. Saving rebuilds MyInternvalTrainings from the remaining
 * rows in order and persists it, and both editing and adding save first before opening the edit
 * screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BravoLia.Commons.Models;
using BravoLia.Commons.Models.TypeLists;
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Runner.Commons.Models.Proxies;
using BravoLia.Runner.Commons.ViewModels.TrainingPlans;
using FluentDateTime;
using Humanizer;
using Humanizer.Localisation;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace BravoLia.Runner.Commons.ViewModels.IntervalTrainings
{
    public class IntervalTrainingListViewModel : BaseViewModel
    {
        readonly IMvxNavigationService _navigationService;

        public IntervalTrainingListViewModel(IMvxNavigationService navigationService)
                       : base("IntervalTrainings.json")
        {
            _navigationService = navigationService;
            // Created empty here and refilled in place by LoadIntervalTrainings.
            Intervals = new List<GenericItem>();
        }

        public override void Start()
        {
            base.Start();
            LoadIntervalTrainings();
        }

        public void LoadIntervalTrainings()
        {
            // An empty store is treated as first use: the sample trainings are stored and saved.
            if (UserManager.Instance.MyInternvalTrainings.Count() == 0)
            {
                UserManager.Instance.MyInternvalTrainings =
                        (List<Workout>)IntervalTrainingsDefaultsList.Samples;
                UserManager.Instance.SaveMyIntervalTrainings();
                UserManager.Instance.MyInternvalTrainings = null;  // save some memory
            }
            Intervals.Clear();
            foreach (Workout training in UserManager.Instance.MyInternvalTrainings)
            {
                var item = new GenericItem();
                // Integer1 carries the training Id that EditRowCommandImplementation passes to the
                // edit screen, and ObjectModel keeps the Workout itself for
                // SaveCommandImplementation.
                item.Integer1 = training.Id;
                item.String1 = training.Name;
                item.String2 = training.Description;
                item.ObjectModel = training;
                item.Action1 += Item_DeleteRow;
                Intervals.Add(item);
            }
        }


        /// <summary>
        /// Removing a row does not touch MyInternvalTrainings; the deletion reaches it only when
        /// SaveCommandImplementation rebuilds the list from Intervals.
        /// </summary>
        private async void Item_DeleteRow(object sender, EventArgs e)
        {
            bool answer = await Mvx.IoCProvider.Resolve<IUserInteraction>()
                    .ConfirmAsync(TextSource.GetText("String_DeleteIntervalTraining"), TextSource.GetText("String_Delete"), "OK", "Cancel");
            if (answer)
            {
                var item = (GenericItem)sender;
                Intervals.Remove(item);
            }
            // Intervals is a plain List, so the view learns of the removal only from these raises,
            // which fire whether or not the delete was confirmed.
            await RaisePropertyChanged(() => Intervals);
            await RaisePropertyChanged(() => NoIntervalTrainings);
        }

        // Properties
        public List<GenericItem> Intervals { get; set; }

        public bool NoIntervalTrainings => Intervals.Count() == 0;

        // Commands
        public MvxCommand SaveCommand =>
                        new MvxCommand(SaveCommandImplementation);

        public MvxCommand<GenericItem> EditRowCommand =>
                        new MvxCommand<GenericItem>(EditRowCommandImplementation);

        public MvxCommand AddActivityCommand =>
                        new MvxCommand(AddActivityCommandImplementation);


        // Commands implementations

        void SaveCommandImplementation()
        {
            // The stored list is rebuilt from the rows, so row order and deletions become the
            // stored order and contents.
            UserManager.Instance.MyInternvalTrainings.Clear();
            foreach (GenericItem item in Intervals)
            {
                UserManager.Instance.MyInternvalTrainings.Add((Workout)item.ObjectModel);
            }
            // When every row was deleted, the store is reset before saving rather than saved
            // empty.
            if (UserManager.Instance.MyInternvalTrainings.Count() == 0)
            {
                UserManager.Instance.MyInternvalTrainingsReset();
            }
            UserManager.Instance.SaveMyIntervalTrainings();
        }

        void EditRowCommandImplementation(GenericItem item)
        {
            // Saving first makes pending row deletions part of the store before the edit screen
            // looks the training up by Id.
            SaveCommandImplementation();
            _navigationService.Navigate<IntervalTrainingEditViewModel, int>(item.Integer1);
            RaisePropertyChanged(() => Intervals);
            RaisePropertyChanged(() => NoIntervalTrainings);
        }

        void AddActivityCommandImplementation()
        {
            SaveCommandImplementation();
            // -1 tells the edit screen to create a new training with the next free id.
            _navigationService.Navigate<IntervalTrainingEditViewModel, int>(-1);
        }
    }
}

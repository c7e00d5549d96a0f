/*
 * Drives the screen that creates or edits one interval training. Prepare either starts a fresh
 * workout with the next free id or copies a stored one into UserManager.Instance.EditingWorkout.
 * While copying, it turns warmup and cooldown segments into the YesWarmup and YesCoolDown flags.
 * Refresh then builds one row per remaining segment and wires each row's delete action. Adding and
 * editing segments open the segment editor, and saving writes the name, description and rows back
 * into MyInternvalTrainings, wrapping them in fresh warmup and cooldown segments as the flags ask.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using BravoLia.Commons.Models;
using BravoLia.Commons.Models.TypeLists;
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Runner.Commons.Models.Proxies;
using BravoLia.Runner.Commons.ViewModels.TrainingPlans;
using FluentDateTime;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace BravoLia.Runner.Commons.ViewModels.IntervalTrainings
{
    /// <summary>
    /// Edits the shared UserManager.Instance.EditingWorkout in place, so Name and Description edits
    /// reach it at once, while segments are kept as rows (a deleted row's segment leaves it at once too) and
    /// copied back only on save.
    /// </summary>
    public class IntervalTrainingEditViewModel : BaseViewModel<int>
    {
        /// <summary>
        /// Rows shown to the view, one per segment of EditingWorkout; it is rebuilt by Refresh and
        /// replaced by _refreshIntervalsList.
        /// </summary>
        ObservableCollection<TrainingPlanDayRow> _segments;
        int _currentIntervalTrainingId;
        readonly IMvxNavigationService _navigationService;

        /// <summary>
        /// Raised with true when a save is refused because the name is empty; the empty-segments
        /// refusal does not raise it.
        /// </summary>
        public EventHandler<bool> OnMissingTitle;
        public EventHandler<bool> OnSavedIntervalTraining;

        public IntervalTrainingEditViewModel(IMvxNavigationService navigationService)
                       : base("IntervalTrainings.json")
        {
            _navigationService = navigationService;

        }

        public override void Prepare(int id)
        {
            // An id of -1 means a new training; any other value is looked up as the Id of an entry
            // in MyInternvalTrainings.
            if (id == -1)
            {
                _currentIntervalTrainingId = _newIntervalTraining();
            }
            else
            {
                _currentIntervalTrainingId = id;
                _loadIntervalTraining();
            }
        }

        public override void Start()
        {

            base.Start();
        }

        /// <summary>
        /// Rows are built in the same order as EditingWorkout.Segments, so a row's index in
        /// Segments matches the position of its segment there. That index is what
        /// EditSegmentCommandImplementation passes on.
        /// </summary>
        public void Refresh()
        {
            _segments = new ObservableCollection<TrainingPlanDayRow>();
            foreach (WorkoutSegment interval in UserManager.Instance.EditingWorkout.Segments)
            {
                var item = new TrainingPlanDayRow(interval);
                item.Action1 += DeleteItem;
                _segments.Add(item);
            }

            // YesWarmup and YesCoolDown are plain auto-properties with no change notification, so
            // their updates reach the view only through these explicit raises.
            RaisePropertyChanged(() => Name);
            RaisePropertyChanged(() => Description);
            RaisePropertyChanged(() => YesWarmup);
            RaisePropertyChanged(() => YesCoolDown);
            RaisePropertyChanged(() => NoSegments);
            RaisePropertyChanged(() => Segments);
        }

        /// <summary>
        /// Copies the stored training into a new Workout so that edits do not touch the stored
        /// entry until save. The stored segment objects themselves are shared, not cloned.
        /// </summary>
        void _loadIntervalTraining()
        {
            var training = UserManager.Instance.MyInternvalTrainings.Where(a => a.Id == _currentIntervalTrainingId)
                    .FirstOrDefault();
            UserManager.Instance.EditingWorkout = new Workout();
            UserManager.Instance.EditingWorkout.Id = training.Id;
            UserManager.Instance.EditingWorkout.Name = training.Name;
            UserManager.Instance.EditingWorkout.Description = training.Description;
            UserManager.Instance.EditingWorkout.Segments = new List<WorkoutSegment>();
            // Warmup and cooldown segments are not kept as rows; only these flags remember them,
            // and save rebuilds them with NewWarmupSegment and NewCooldownSegment. For example,
            // stored [warmup, A, B, cooldown] gives rows A and B with both flags set.
            YesWarmup = false;
            YesCoolDown = false;
            foreach (var a in training.Segments)
            {
                if (a.Type == WorkoutSegment.TYPE_WARMUP)
                {
                    YesWarmup = true;
                    continue;
                }
                if (a.Type == WorkoutSegment.TYPE_COOLDOWN)
                {
                    YesCoolDown = true;
                    continue;
                }
                ((List<WorkoutSegment>)UserManager.Instance.EditingWorkout.Segments).Add(a);
            }
        }

        /// <summary>
        /// Row delete handler: the sending row is the row to delete, so it goes through the same
        /// confirmation path as the delete command.
        /// </summary>
        void DeleteItem(object sender, EventArgs e)
        {
            DeleteSegmentCommandImplementation((TrainingPlanDayRow)sender);
        }

        int _newIntervalTraining()
        {
            // The new id is one above the highest stored id, or 1 when the list is empty. For
            // example, stored ids 3 and 7 give 8.
            int id = UserManager.Instance.MyInternvalTrainings.Count() == 0 ? 0 :
                        UserManager.Instance.MyInternvalTrainings.Select(x => x.Id).Max();
            id++;
            UserManager.Instance.EditingWorkout = new Workout()
            {
                Id = id,
                Name = "",
                Description = "",
                Segments = new List<WorkoutSegment>()
            };
            _segments = new ObservableCollection<TrainingPlanDayRow>();
            YesWarmup = false;
            YesCoolDown = false;
            return id;
        }

        /// <summary>
        /// Swaps in a new collection holding the same rows. SetProperty then raises a change for
        /// Segments, so a bound view reloads the list.
        /// </summary>
        void _refreshIntervalsList()
        {
            var tmpIntervals = Segments;
            Segments = new ObservableCollection<TrainingPlanDayRow>();
            foreach (TrainingPlanDayRow interval in tmpIntervals)
            {
                Segments.Add(interval);
            }
        }

        // Properties
        public string Name
        {
            get { return UserManager.Instance.EditingWorkout.Name; }
            set { UserManager.Instance.EditingWorkout.Name = value; }
        }

        public string Description
        {
            get { return UserManager.Instance.EditingWorkout.Description; }
            set { UserManager.Instance.EditingWorkout.Description = value; }
        }

        /// <summary>
        /// Changes go through SetProperty, but Refresh assigns the field directly and raises the
        /// change itself.
        /// </summary>
        public ObservableCollection<TrainingPlanDayRow> Segments
        {
            get { return _segments; }
            set { SetProperty(ref _segments, value); }
        }

        public bool YesWarmup { get; set; }

        public bool YesCoolDown { get; set; }
        /// <summary>
        /// True when there are no rows; warmup and cooldown flags do not count as segments.
        /// </summary>
        public bool NoSegments => Segments.Count() == 0;

        public MvxCommand SaveIntervalTrainingCommand =>
                       new MvxCommand(SaveIntervalTrainingCommandImplementation);
        public MvxCommand AddSegmentCommand =>
                        new MvxCommand(AddSegmentCommandImplementation);

        public MvxCommand<TrainingPlanDayRow> DeleteSegmentCommand =>
                        new MvxCommand<TrainingPlanDayRow>(DeleteSegmentCommandImplementation);
        public MvxCommand<TrainingPlanDayRow> EditSegmentCommand =>
                        new MvxCommand<TrainingPlanDayRow>(EditSegmentCommandImplementation);

        //Command Implementations

        void SaveIntervalTrainingCommandImplementation()
        {
            // A name is required before anything is written back; the view is also told through
            // OnMissingTitle so it can mark the title field.
            if (Name.Length == 0)
            {
                Mvx.IoCProvider.Resolve<IUserInteraction>()
                              .Alert(TextSource.GetText("String_NameSegmentRequired"));
                OnMissingTitle?.Invoke(this, true);
                return;
            }

            // A training needs at least one row; the alert uses the same text as the missing-name
            // case.
            if (Segments.Count() == 0)
            {
                Mvx.IoCProvider.Resolve<IUserInteraction>()
                              .Alert(TextSource.GetText("String_NameSegmentRequired"));
                return;
            }

            // Matches the stored entry by Id. A new training has an id that no entry has yet, so
            // it is created here and inserted at the top of the list.
            var training = UserManager.Instance.MyInternvalTrainings.Where(a =>
                      a.Id == UserManager.Instance.EditingWorkout.Id).FirstOrDefault();
            if (training == null)
            {
                training = new Workout();
                UserManager.Instance.MyInternvalTrainings.Insert(0, training);
            }
            training.Id = UserManager.Instance.EditingWorkout.Id;
            training.Name = UserManager.Instance.EditingWorkout.Name;
            training.Description = UserManager.Instance.EditingWorkout.Description;
            // Segments are rebuilt in a fixed order: optional warmup, then the rows in view order,
            // then optional cooldown. For example, YesWarmup set with rows A and B gives [warmup,
            // A, B].
            training.Segments = new List<WorkoutSegment>();
            if (YesWarmup)
            {
                ((List<WorkoutSegment>)training.Segments).Add(WorkoutSegment.NewWarmupSegment());
            }
            foreach (TrainingPlanDayRow segment in Segments)
            {
                ((List<WorkoutSegment>)training.Segments).Add((WorkoutSegment)(segment.ObjectModel));
            }
            if (YesCoolDown)
            {

                ((List<WorkoutSegment>)training.Segments).Add(WorkoutSegment.NewCooldownSegment());
            }

            // The save changes only the in-memory list; the listener decides what follows.
            OnSavedIntervalTraining?.Invoke(this, true);
        }


        void AddSegmentCommandImplementation()
        {
            // An index of -1 is passed to the segment editor for a new segment.
            _navigationService.Navigate<IntervalTrainingEditSegmentViewModel, int>(-1);

        }

        void EditSegmentCommandImplementation(TrainingPlanDayRow item)
        {
            var index = Segments.IndexOf(item);
            _navigationService.Navigate<IntervalTrainingEditSegmentViewModel, int>(index);
        }


        /// <summary>
        /// The collection is swapped before the prompt. On confirmation the row leaves Segments,
        /// and its segment leaves EditingWorkout.Segments at once, without waiting for save.
        /// </summary>
        async void DeleteSegmentCommandImplementation(TrainingPlanDayRow item)
        {
            _refreshIntervalsList();
            bool answer = await Mvx.IoCProvider.Resolve<IUserInteraction>()
                    .ConfirmAsync(TextSource.GetText("String_DeleteSegment"), TextSource.GetText("String_Delete"), "OK", "Cancel");
            if (answer)
            {
                Segments.Remove(item);
                ((List<WorkoutSegment>)UserManager.Instance.EditingWorkout.Segments).Remove((WorkoutSegment)item.ObjectModel);
            }
            // Both changes are raised whether or not the delete was confirmed.
            await RaisePropertyChanged(() => Segments);
            await RaisePropertyChanged(() => NoSegments);
        }

    }
}

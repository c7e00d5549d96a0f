/*
 * Edits one segment of the workout held in UserManager.Instance.EditingWorkout, or adds a new
 * single segment or a repeated pair of segments to it. Prepare takes an index, where -1 means a
 * new segment. It then sets up the working segments _segment1 and _segment2. Bound property
 * setters write into those working segments and call Refresh, so every derived flag and selection
 * is raised again. BuildSequenceCommand switches a new segment into sequence mode.
 * SaveSegmentCommand validates the input, writes Clone results into the workout's Segments list
 * and closes the view.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using BravoLia.Commons.Models;

using MvvmCross;

using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using MvvmCross.Commands;
using Xamarin.Forms;

using BravoLia.Commons.Models.TypeLists;

using BravoLia.Runner.Commons.Abstractions;

using BravoLia.Runner.Commons.Models;
using BravoLia.Runner.Commons.Models.Proxies;
using BravoLia.Runner.Commons.ViewModels;
using BravoLia.Commons.ExternalProviders;
using System.Globalization;
using BravoLia.Commons.Models.Utilities;

namespace BravoLia.Runner.Commons.ViewModels.IntervalTrainings
{
    public class IntervalTrainingEditSegmentViewModel : BaseViewModel<int>
    {
        readonly IMvxNavigationService _navigationService;

        #region Variables

        /// <summary>
        /// Holds -1 for a new segment, otherwise the position in EditingWorkout.Segments; it drives
        /// IsNewSegment and decides whether save appends or replaces.
        /// </summary>
        int _segmentId;

        /// <summary>
        /// Working segment edited in every mode; for an existing segment it is a Clone of the
        /// stored entry and goes back into the list only on save.
        /// </summary>
        WorkoutSegment _segment1;
        /// <summary>
        /// Second half of a sequence; save reads it only while IsSequence is true.
        /// </summary>
        WorkoutSegment _segment2;

        /// <summary>
        /// Backing field for IsSequence: Prepare sets it to false and BuildSequenceCommand sets it
        /// to true.
        /// </summary>
        bool _isSequence;

        #endregion

        #region Constructor

        public IntervalTrainingEditSegmentViewModel(IMvxNavigationService navigationService) : base("IntervalTrainings.json")
        {
            _navigationService = navigationService;

            RepeatList = new List<Tuple<int, string>>();

            // Loop runs i = 2..9, giving eight repeat choices; index 2 holds the count 4, which
            // Prepare selects by default.
            for(int i = 2; i < 10; i++)
            {
                RepeatList.Add(new Tuple<int, string>(i, string.Format(TextSource.GetText("String_X_Times"), i))); 
            }

            // Wraps the first three entries of WorkoutSegment.TypesList; Integer1 carries the type
            // id that Type1 and Type2 match on, and exactly one of Bool1..Bool3 is true to mark
            // the item's position.
            Types = new List<GenericItem>();
            Types.Add(new GenericItem() { ObjectModel = WorkoutSegment.TypesList[0], Integer1 = WorkoutSegment.TypesList[0].Item1, String1 = WorkoutSegment.TypesList[0].Item2, Bool1 = true, Bool2 = false, Bool3 = false });
            Types.Add(new GenericItem() { ObjectModel = WorkoutSegment.TypesList[1], Integer1 = WorkoutSegment.TypesList[1].Item1, String1 = WorkoutSegment.TypesList[1].Item2, Bool1 = false, Bool2 = true, Bool3 = false });
            Types.Add(new GenericItem() { ObjectModel = WorkoutSegment.TypesList[2], Integer1 = WorkoutSegment.TypesList[2].Item1, String1 = WorkoutSegment.TypesList[2].Item2, Bool1 = false, Bool2 = false, Bool3 = true });
        }

        /// <summary>
        /// Re-raises every derived property, because visibility and selection depend on IsSequence,
        /// the modes and the types; TotalSeconds and the meter properties are not raised here.
        /// </summary>
        public void Refresh()
        {
            RaisePropertyChanged(() => IsNewSegment);
            RaisePropertyChanged(() => IsSequence);
            RaisePropertyChanged(() => ShowSaveButton);
            RaisePropertyChanged(() => ShowBuildASequence);
            RaisePropertyChanged(() => ShowRepeat);

            // Segment 1
            RaisePropertyChanged(() => Mode1);
            RaisePropertyChanged(() => Type1);
            RaisePropertyChanged(() => IsMode1Distance);

            // Segment 2
            RaisePropertyChanged(() => Mode2);
            RaisePropertyChanged(() => Type2);
            RaisePropertyChanged(() => IsMode2Distance);

            // Segment Repeat
            RaisePropertyChanged(() => Repeat);
        }

        /// <summary>
        /// Example: index 3 works on a Clone of Segments[3], while -1 starts from a new
        /// WorkoutSegment; both cases reset sequence mode and set the repeat count to 4.
        /// </summary>
        public override void Prepare(int index)
        {
            _segmentId = index;

            if (_segmentId == -1)
            {
                _segment1 = new WorkoutSegment();
            }
            else
            {
                // The cast throws InvalidCastException if Segments is not a List<WorkoutSegment>,
                // and an out-of-range index throws ArgumentOutOfRangeException.
                _segment1 = ((List<WorkoutSegment>)UserManager.Instance.EditingWorkout.Segments)[_segmentId].Clone();
            }

            IsSequence = false;
            Repeat = RepeatList[2];

            _segment2 = new WorkoutSegment();
            // The second segment of a new sequence starts with type TYPE_FAST from
            // WorkoutSegment.TypesList.
            _segment2.Type = WorkoutSegment.TYPE_FAST;

            // Raised again after _segment2 exists, so the Segment2 bindings read the new instance.
            Refresh();
        }

        #endregion

        #region Properties

        #region Segment1

        public Tuple<int,string> Mode1
        {
            get
            {
                // Looks up the mode id in ModesList; returns null when no entry has that id.
                return Modes.Where(a => a.Item1 == _segment1.Mode).FirstOrDefault();
            }

            set
            {
                // The value is dereferenced, so a null selection throws.
                _segment1.Mode = value.Item1;
                RaisePropertyChanged(() => Mode1);

                Refresh();
            }
        }

        public GenericItem Type1
        {
            get
            {
                // Returns null if the segment's type is not among the three wrapped entries.
                return Types.Where(a => a.Integer1 == _segment1.Type).FirstOrDefault();
            }

            set
            {
                _segment1.Type = value.Integer1;
                RaisePropertyChanged(() => Type1);

                Refresh();
            }
        }

        public double TotalSeconds1
        {
            get
            {
                return _segment1.TotalSeconds;
            }

            set
            {
                // The cast truncates toward zero, so 90.9 stores 90.
                _segment1.TotalSeconds = (int)value;
            }
        }

        public string TotalMeters1Converted
        {
            get
            {
                return Converters.Distance_ToUnits_ToString((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units, _segment1.TotalMeters);
            }

            set
            {
                try
                {
                    CultureInfo culture = new CultureInfo("en-us");
                    // Commas become dots and parsing uses en-US, so "1,5" and "1.5" both read 1.5.
                    // The number is converted from the user's units, and Math.Abs turns a negative
                    // entry positive. "1,234.5" becomes "1.234.5", fails to parse and falls to 0.
                    _segment1.TotalMeters = Math.Abs(Converters.Distance_FromUnits((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units, double.Parse(value.Replace(",", "."), culture)));
                }
                catch
                {
                    _segment1.TotalMeters = 0;
                }
            }
        }

        public bool IsMode1Distance
        {
            get
            {
                // A mode id of 1 is treated as a distance mode.
                return (_segment1.Mode == 1);
            }
        }

        #endregion

        #region Sequence

        public bool IsNewSegment
        {
            get
            {
                return (_segmentId == -1);
            }
        }

        public bool IsSequence
        {
            get
            {
                return _isSequence;
            }
            set
            {
                _isSequence = value;
                Refresh();
            }
        }

        public bool ShowSaveButton
        {
            get
            {
                // Reduces to !IsNewSegment || !IsSequence: the button shows when editing an
                // existing segment or creating a single one, and hides only in new-sequence mode.
                return ((!IsNewSegment) || (IsNewSegment) && (!IsSequence));
            }
         }

        public bool ShowBuildASequence
        {
            get
            {
                // Offered only for a new segment that is not yet a sequence, so an edit can never
                // become a sequence.
                return (IsNewSegment) && (!IsSequence);
            }
        }

        public bool ShowRepeat
        {
            get
            {
                // The repeat picker appears only after BuildSequenceCommand on a new segment.
                return (IsNewSegment) && (IsSequence);
            }
        }

        /// <summary>
        /// Raises no change by itself; Refresh raises it.
        /// </summary>
        public Tuple<int, string> Repeat { get; set; }

        #endregion

        #region Segment2

        public Tuple<int, string> Mode2
        {
            get
            {
                return Modes.Where(a => a.Item1 == _segment2.Mode).FirstOrDefault();
            }

            set
            {
                _segment2.Mode = value.Item1;
                RaisePropertyChanged(() => Mode1);
                Refresh();
            }
        }

        public GenericItem Type2
        {
            get
            {
                return Types.Where(a => a.Integer1 == _segment2.Type).FirstOrDefault();
            }

            set
            {
                _segment2.Type = value.Integer1;
                RaisePropertyChanged(() => Type2);
                Refresh();
            }
        }

        public double TotalSeconds2
        {
            get
            {
                return _segment2.TotalSeconds;
            }

            set
            {
                _segment2.TotalSeconds = (int)value;
            }
        }

        public bool IsMode2Distance
        {
            get
            {
                return (_segment2.Mode == 1);
            }
        }



        /// <summary>
        /// Raw meters with no unit conversion, unlike TotalMeters2Converted.
        /// </summary>
        public double TotalMeters2
        {
            get
            {
                return _segment2.TotalMeters;
            }

            set
            {
                _segment2.TotalMeters = value;
            }
        }

        public string TotalMeters2Converted
        {
            get
            {
                return Converters.Distance_ToUnits_ToString((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units, _segment2.TotalMeters);
            }

            set
            {
                try
                {
                    CultureInfo culture = new CultureInfo("en-us");
                    // Same parsing rules as TotalMeters1Converted; a failure stores 0.
                    _segment2.TotalMeters = Math.Abs(Converters.Distance_FromUnits((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units, double.Parse(value.Replace(",", "."), culture)));
                }
                catch
                {
                    _segment2.TotalMeters = 0;
                }
            }
        }

        #endregion
        #region Helpers

        public string DistanceUnit
        {
            get
            {
                // Unit label for the user's current unit setting, shown beside the converted
                // distances.
                return Converters.Unit_ToDistanceString((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units);
            }
        }


        public List<Tuple<int, string>> Modes
        {
            get
            {
                return WorkoutSegment.ModesList;
            }
        }

        public List<GenericItem> Types { get; set; }

        public List<Tuple<int, string>> RepeatList { get; set; }

        #endregion

        public string Text_hhmmss
        {
            get
            {
                // Falls back to an empty string when the text lookup returns null.
                return SharedTextSource.GetText("String_hhmmss") ?? "";
            }
        }

        #endregion

        #region Commands

        public MvxCommand SaveSegmentCommand
        {
            get
            {
                // A new command instance is built on each read of the property.
                return new MvxCommand(SaveSegmentCommandImplementation)
                {
                };
            }
        }

        /// <summary>
        /// As async void, any exception after an await reaches no caller.
        /// </summary>
        async void SaveSegmentCommandImplementation()
        {
            // Validation checks _segment2 only when a sequence is saved, since a single segment or
            // an edit saves only _segment1; Prepare creates _segment2 fresh each time with only
            // Type set.
            if ((_segment1.Lenght == 0) || (IsSequence && (_segment2.Lenght == 0)))
            {
                // On invalid input the view stays open and nothing is written.
                await Mvx.IoCProvider.Resolve<IUserInteraction>().AlertAsync(TextSource.GetText("String_EnterValidValue"), "", "OK");
                return;
            }

            // Example: a new sequence with Repeat 4 appends 8 entries alternating s1, s2, s1, s2
            // and so on; a new single segment appends one entry; an edit replaces the entry in
            // place.
            if (_segmentId == -1)
            {
                if (IsSequence)
                {
                    // Clone is called for every add, so each list entry is its own Clone result
                    // and not the working segment.
                    for (int i = 0; i < Repeat.Item1; i++)
                    {
                        ((List<WorkoutSegment>)UserManager.Instance.EditingWorkout.Segments).Add(_segment1.Clone());
                        ((List<WorkoutSegment>)UserManager.Instance.EditingWorkout.Segments).Add(_segment2.Clone());
                    }
                }
                else
                {
                    ((List<WorkoutSegment>)UserManager.Instance.EditingWorkout.Segments).Add(_segment1.Clone());
                }
            }
            else
            {
                ((List<WorkoutSegment>)UserManager.Instance.EditingWorkout.Segments)[_segmentId] = _segment1.Clone();
            }

            // Reached only after the list has been updated.
            await _navigationService.Close(this);
        }


        public MvxCommand BuildSequenceCommand
        {
            get
            {
                return new MvxCommand(BuildSequenceCommandImplementation)
                {
                };
            }
        }

        void BuildSequenceCommandImplementation()
        {
            // The IsSequence setter calls Refresh, which switches the visibility flags to sequence
            // mode.
            IsSequence = true;
        }

        #endregion
    }
}

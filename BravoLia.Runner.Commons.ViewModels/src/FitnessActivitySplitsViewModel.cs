/*
 * Builds the display data for an activity's splits screen from the activity currently held by the
 * ActivityDetailManager singleton. Per-unit splits become GenericItem rows for a chart. Times for
 * the fixed distances 3, 5, 7, 10, 21 and 42 become formatted strings. The same recalculation runs
 * on construction and again each time the manager raises its download-completed event, until
 * OnDestroy unsubscribes. Unit labels and the premium-only values follow the current user's
 * settings.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using BravoLia.Commons.Models;
using BravoLia.Commons.Models.TypeLists;
using BravoLia.Commons.Models.Utilities;
using BravoLia.Runner.Commons.Models.Detail;
using BravoLia.Runner.Commons.Models.Proxies;
using Xamarin.Forms.Internals;

namespace BravoLia.Runner.Commons.ViewModels
{
    public class FitnessActivitySplitsViewModel : BaseViewModel
    {
	    /// <summary>
	    /// Subscribes before the first calculation, then computes from whatever activity is already
	    /// loaded. If no activity or no points exist yet, the chart stays empty and every known
	    /// split shows "/" until the download event fires.
	    /// </summary>
	    public FitnessActivitySplitsViewModel () : base ("FitnessActivity.json")
	    {
		    ActivityDetailManager.Instance.OnDownloadAllActivityDataCompleted += OnDownloadAllActivityDataCompleted;

		    _calculateGraphData ();
		    _calculateKnownSplits ();

		    RaisePropertyChanged (() => AveragePace);
			
		}

        /// <summary>
        /// Ignores both sender and the bool argument and repeats the constructor's recalculation.
        /// </summary>
        private void OnDownloadAllActivityDataCompleted(object sender, bool e)
        {

	        _calculateGraphData();
	        _calculateKnownSplits();

	        RaisePropertyChanged(() => AveragePace);
		}


        public ObservableCollection<GenericItem> SplitsChartList => _splitsChartList;



        #region units

        public string Unit => Converters.Unit_ToDistanceString ((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units);
        public string ClimbUnits => Converters.Unit_ToClimbString ((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units);
        public string SpeedUnits => Converters.Unit_ToSpeedString ((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units);
        public string PaceUnits => Converters.Unit_ToPaceString ((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units);
        public string HeartRateUnits => TextSource.GetText ("String_Bpm");
        public string CadenceUnits => TextSource.GetText ("String_StepsMinute");

        public bool IsPremium => UserManager.Instance.User.IsPremium;

        #endregion


        #region activity data

        public string AveragePace
        {
	        get
	        {
		        // Total seconds divided by total distance, e.g. 1800 s over 5 gives 300 per
		        // distance unit. A null activity or zero distance yields 0 instead of dividing by
		        // zero.
		        double averagePace = activity != null && activity.TotalDistance != 0 ? activity.TotalSeconds / activity.TotalDistance : 0;
		        return Converters.Pace_ToUnits_ToString ((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units, averagePace);
	        }
        }

        public bool IsRun => activity.FitnessActivityTypeId == FitnessActivityType.TYPEID_RUNNING;


        private ObservableCollection<GenericItem> _splitsChartList = new ObservableCollection<GenericItem>();
        /// <summary>
        /// True only when the current list holds at least one split row.
        /// </summary>
        public bool HasSplitsChart => _splitsChartList != null && _splitsChartList.Count () > 0;

        private string _knownSplit_Km3;
        private string _knownSplit_Km5;
        private string _knownSplit_Km7;
        private string _knownSplit_Km10;
        private string _knownSplit_HalfMarathon;
        private string _knownSplit_Marathon;
        /// <summary>
        /// "/" is shown for any distance whose split has not been assigned by
        /// _calculateKnownSplits.
        /// </summary>
        public string KnownSplit_Km3 => _knownSplit_Km3 ?? "/";
        public string KnownSplit_Km5 => _knownSplit_Km5 ?? "/";
        public string KnownSplit_Km7 => _knownSplit_Km7 ?? "/";
        public string KnownSplit_Km10 => _knownSplit_Km10 ?? "/";
        public string KnownSplit_HalfMarathon => _knownSplit_HalfMarathon ?? "/";
        public string KnownSplit_Marathon => _knownSplit_Marathon ?? "/";


        /// <summary>
        /// Read on every access, so each property reflects whatever activity the manager holds at
        /// that moment.
        /// </summary>
        FitnessActivity activity  
	    { get
	      {
		      return ActivityDetailManager.Instance.activity;
	      }
        }


        void _calculateGraphData ()
        {
	        if (activity != null && activity.FitnessActivityPoints != null)
	        {
		        // The step size passed in depends on the user's units, so the split boundaries
		        // follow the chosen distance unit.
		        var splits = Split.SplitsFromActivity(activity, Converters.Unit_ToStepSize((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units));

		        // Builds a new collection instead of clearing the old one, so views only see it
		        // through the SplitsChartList notification below. When there is no activity or no
		        // points, the previous list is kept.
		        _splitsChartList = new ObservableCollection<GenericItem>();
		        foreach (Split split in splits)
		        {
			        GenericItem item = new GenericItem();
			        item.String1 = Unit + " " + split.split;
			        item.String2 = Converters.Pace_ToString(split.time);
			        // Converts seconds per split into splits per hour: 300 s gives 60 / 5 = 12.0.
			        // Non-premium users see "--".
			        item.String3 = UserManager.Instance.User.IsPremium ? (60.0 / (split.time / 60.0)).ToString("0.0") : "--";
			        item.Double1 = split.time;
			        item.Integer1 = split.split;
			        // Alternates 0 and 1 by split number, e.g. split 3 gives 1 and split 4 gives
			        // 0.
			        item.Integer2 = split.split % 2;
			        item.Bool1 = UserManager.Instance.User.IsPremium;

			        _splitsChartList.Add(item);
		        }
	        }

	        RaisePropertyChanged (() => SplitsChartList);
	        RaisePropertyChanged (() => HasSplitsChart);

        }



        void _calculateKnownSplits ()
        {
	        if (activity != null && activity.FitnessActivityPoints != null)
	        {
		        var instances = Split.KnownSplitsFromActivity(activity);

		        foreach (var instance in instances)
		        {

			        // Only whole distances 3, 5, 7, 10, 21 and 42 are mapped to fields; any other
			        // split value is ignored.
			        switch (instance.split)
			        {
				        case 3:
					        _knownSplit_Km3 = BravoLia.Commons.Models.Utilities.Converters.Time_ToString(instance.time);
					        RaisePropertyChanged(() => KnownSplit_Km3);
					        break;
				        case 5:
					        _knownSplit_Km5 = BravoLia.Commons.Models.Utilities.Converters.Time_ToString(instance.time);
					        RaisePropertyChanged(() => KnownSplit_Km5);
					        break;
				        case 7:
					        _knownSplit_Km7 = BravoLia.Commons.Models.Utilities.Converters.Time_ToString(instance.time);
					        RaisePropertyChanged(() => KnownSplit_Km7);
					        break;
				        case 10:
					        _knownSplit_Km10 = BravoLia.Commons.Models.Utilities.Converters.Time_ToString(instance.time);
					        RaisePropertyChanged(() => KnownSplit_Km10);
					        break;
				        case 21:
					        _knownSplit_HalfMarathon = BravoLia.Commons.Models.Utilities.Converters.Time_ToString(instance.time);
					        RaisePropertyChanged(() => KnownSplit_HalfMarathon);
					        break;
				        case 42:
					        _knownSplit_Marathon = BravoLia.Commons.Models.Utilities.Converters.Time_ToString(instance.time);
					        RaisePropertyChanged(() => KnownSplit_Marathon);
					        break;
			        }

		        }

		        // IsRun is notified only when the activity has points, not on the empty path.
		        RaisePropertyChanged (() => IsRun);
	        }
        }

        #endregion




        /// <summary>
        /// Removes the handler from the singleton's event. Until this is called, the singleton
        /// keeps this instance reachable and triggers its recalculation on every download.
        /// </summary>
        public void OnDestroy ()
        {
	        ActivityDetailManager.Instance.OnDownloadAllActivityDataCompleted -= OnDownloadAllActivityDataCompleted;
        }
    }
}

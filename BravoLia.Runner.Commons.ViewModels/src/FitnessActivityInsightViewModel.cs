/*
 * Feeds the insight screen for the activity currently held by ActivityDetailManager, supplying
 * chart series and summary figures. Init must be called first. It subscribes to the manager's
 * download-completed event and builds the series once; each later event rebuilds them and
 * refreshes the summary bindings, and OnDestroy removes the subscription. Speed and cadence come
 * from a sliding window over the GPS points, altitude is shifted so negative values start at zero,
 * and heart rate is copied as is. For non-premium users, every series except speed is replaced by
 * a single placeholder point.
 */
using BravoLia.Commons.Models;
using BravoLia.Commons.Models.TypeLists;
using BravoLia.Commons.Models.Utilities;
using BravoLia.Runner.Commons.Models;
using BravoLia.Runner.Commons.Models.Detail;
using BravoLia.Runner.Commons.Models.Proxies;
using BravoLia.Runner.Commons.Models.Utilities;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BravoLia.Runner.Commons.ViewModels
{
    public class FitnessActivityInsightViewModel : BaseViewModel
    {
        private readonly IMvxNavigationService _navigationService;

        /// <summary>
        /// Each series holds (timestamp, value) pairs for the charts.
        /// </summary>
        private List<Tuple<int, float>> _speedchartlist = new List<Tuple<int, float>>();
        private List<Tuple<int, float>> _cadencechartlist = new List<Tuple<int, float>>();
        private List<Tuple<int, float>> _heartchartlist = new List<Tuple<int, float>>();
        private List<Tuple<int, float>> _altitudechartlist = new List<Tuple<int, float>>();

        public FitnessActivityInsightViewModel(IMvxNavigationService navigationService)
            : base("FitnessActivity.json")
        {
            _navigationService = navigationService;
        }

        public void Init()
        {
            // Must be paired with OnDestroy, or the manager keeps calling this view model after
            // the screen is gone.
            ActivityDetailManager.Instance.OnDownloadAllActivityDataCompleted += OnDownloadAllActivityDataCompleted;

            _calculateGraphData();
            _refreshUI();
        }

        private void OnDownloadAllActivityDataCompleted(object sender, bool e)
        {
            _calculateGraphData();
            _refreshUI();
        }

        private void _refreshUI()
        {
            // Only these summary values are re-announced here; the chart lists are announced by
            // _calculateGraphData.
            RaisePropertyChanged(() => AverageSpeed);
            RaisePropertyChanged(() => TotalSteps);
            RaisePropertyChanged(() => Cadence);
            RaisePropertyChanged(() => HeartRateUnits);
            RaisePropertyChanged(() => AverageHeartRate);
            RaisePropertyChanged(() => TotalClimb);
        }

        private void _calculateGraphData()
        {
            // Without an activity or GPS points, the speed, cadence and altitude lists keep their
            // previous contents.
            if (ActivityDetailManager.Instance.activity != null && ActivityDetailManager.Instance.activity.FitnessActivityPoints != null)
            {
                // SPEED vs CADENCE
                _speedchartlist = new List<Tuple<int, float>>();
                _altitudechartlist = new List<Tuple<int, float>>();
                _cadencechartlist = new List<Tuple<int, float>>();

                float offset = 0;

                var minAltitude = ActivityDetailManager.Instance.activity.FitnessActivityPoints.Min(a => a.Altitude);
                // Only a negative minimum shifts the series. With a minimum of -12, a point at 5
                // is plotted as 17, so the lowest point sits at 0.
                if (minAltitude != null && minAltitude.Value < 0) offset = (float)minAltitude.Value;

                var speedLast5 = new List<FitnessActivityPoint>();

                foreach (var a in ActivityDetailManager.Instance.activity.FitnessActivityPoints)
                {
                    try
                    {
                        // Calculate speed and cadence
                        if (speedLast5.Count() > 0)
                        {
                            // The window holds the previous points, and speed is measured from its
                            // oldest one. With one point per second, the point at second 10 is
                            // compared with the one at second 4, over 6 seconds.
                            var seconds = (a.ActivityTimestamp - speedLast5.FirstOrDefault().ActivityTimestamp);
                            // Points with the same timestamp as the window's oldest add no speed
                            // or cadence sample.
                            if (seconds != 0)
                            {
                                var speed = (a.DistanceCovered - speedLast5.FirstOrDefault().DistanceCovered) / seconds; // m/s
                                // Steps per minute, e.g. 20 steps over 6 seconds gives 200.
                                var cadence = (a.StepCount - speedLast5.FirstOrDefault().StepCount) * 60f / seconds;

                                _speedchartlist.Add(new Tuple<int, float>((int)a.ActivityTimestamp, (float)Converters.Speed_ToUnits((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units, speed)));
                                // Cadence is truncated to a whole number before plotting.
                                _cadencechartlist.Add(new Tuple<int, float>((int)a.ActivityTimestamp, (float)(int)cadence));
                            }
                        }

                        // Altitude List
                        if (a.Altitude != null) _altitudechartlist.Add(new Tuple<int, float>((int)a.ActivityTimestamp, (-offset) + ((float)a.Altitude)));
                    }

                    catch (Exception e)
                    {
                        // A failing point is logged and skipped, but it still enters the window
                        // below.
                        PrinovoLogger<FitnessActivityInsightViewModel>.Trace(e.Message);
                    }

                    // The window is trimmed to at most six points, dropping the oldest first.
                    speedLast5.Add(a);
                    while (speedLast5.Count() > 6) speedLast5.RemoveAt(0);
                }
            }

            // Heart List
            if (ActivityDetailManager.Instance.activity != null && ActivityDetailManager.Instance.activity.HeartActivityPoints != null)
            {
                // Heart samples are plotted unchanged; without heart points, the previous list
                // stays.
                _heartchartlist = new List<Tuple<int, float>>();

                foreach (var a in ActivityDetailManager.Instance.activity.HeartActivityPoints)
                    _heartchartlist.Add(new Tuple<int, float>((int)a.ActivityTimestamp, (float)a.Value));
            }

            // update properties
            if (!UserManager.Instance.User.IsPremium)
            {
                // Non-premium users see a single dummy point in heart, altitude and cadence; the
                // speed series is left intact.
                _heartchartlist = new List<Tuple<int, float>>() { new Tuple<int, float>(1, 10) };
                _altitudechartlist = new List<Tuple<int, float>>() { new Tuple<int, float>(1, 10) };
                _cadencechartlist = new List<Tuple<int, float>>() { new Tuple<int, float>(1, 10) };
            }

            RaisePropertyChanged(() => SpeedChartList);
            RaisePropertyChanged(() => CadenceChartList);
            RaisePropertyChanged(() => AltitudeChartList);
            RaisePropertyChanged(() => HeartChartList);
        }

        /// <summary>
        /// Read from the manager on every access, so the summaries follow whichever activity it
        /// currently holds.
        /// </summary>
        private FitnessActivity activity => ActivityDetailManager.Instance.activity;

        public IEnumerable<Tuple<int, float>> SpeedChartList => _speedchartlist;

        public IEnumerable<Tuple<int, float>> CadenceChartList => _cadencechartlist;

        public IEnumerable<Tuple<int, float>> HeartChartList => _heartchartlist;

        public IEnumerable<Tuple<int, float>> AltitudeChartList => _altitudechartlist;

        public string TotalClimb => Converters.Elevation_ToUnits_ToString((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units, activity.TotalClimb) ?? "";

        public string AveragePace
        {
            get
            {
                // Seconds per stored distance unit, or 0 when there is no distance.
                var seconds = activity.TotalDistance != 0 ? activity.TotalSeconds / activity.TotalDistance : 0;
                return Converters.Pace_ToUnits_ToString((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units, seconds) ?? "";
            }
        }

        public string AverageSpeed
        {
            get
            {
                // Stored distance per second, or 0 when there is no duration.
                var seconds = activity.TotalSeconds != 0 ? activity.TotalDistance / activity.TotalSeconds : 0;
                return Converters.Speed_ToUnits_ToString((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units, seconds) ?? "";
            }
        }

        public string Cadence
        {
            // Steps per minute, e.g. 3000 steps over 1200 seconds gives 150; shows "-" without
            // steps or duration.
            get => activity.TotalSeconds > 0 && activity.TotalSteps > 0 ? string.Format("{0}", activity.TotalSteps * 60 / activity.TotalSeconds) : "-";
        }

        public string TotalSteps => activity.TotalSteps.ToString();

        /// <summary>
        /// Both null and zero are shown as "-".
        /// </summary>
        public string AverageHeartRate => activity.AverageHeartRate == null || activity.AverageHeartRate == 0 ? "-" : activity.AverageHeartRate.ToString();

        public string Unit => Converters.Unit_ToDistanceString((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units);

        public string ClimbUnits => Converters.Unit_ToClimbString((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units);

        public string SpeedUnits => Converters.Unit_ToSpeedString((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units);

        public string PaceUnits => Converters.Unit_ToPaceString((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units);

        public string HeartRateUnits => TextSource.GetText("String_Bpm");

        public string CadenceUnits => TextSource.GetText("String_StepsMinute");

        public bool IsPremium => UserManager.Instance.User.IsPremium;

        public MvxCommand OpenPremiumCommand
        {
            get { return new MvxCommand(OpenPremiumCommandImplementation); }
        }

        private void OpenPremiumCommandImplementation()
        {
            // The navigation result is not awaited.
            _navigationService.Navigate<PremiumViewModel>();
        }

        public void OnDestroy()
        {
            // Removes the handler added in Init so the manager stops calling this view model.
            ActivityDetailManager.Instance.OnDownloadAllActivityDataCompleted -= OnDownloadAllActivityDataCompleted;
        }
    }
}

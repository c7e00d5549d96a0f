/*
 * Builds two text dumps of live running state for debugging, plus two commands that step the
 * interval-training segment. The fast tick rebuilds DebugText from GPS and interval-plan values.
 * The slow tick rebuilds DebugSlowText from a freshly computed LiveStats. Subscription and removal
 * follow the same constructor and ViewDestroy pattern as the dashboard. Both commands move the
 * plan through RunningDataContext.SetInternalTrainingStartValue.
 */
using BravoLia.Commons.Abstractions;
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Runner.Commons.Models;
using BravoLia.Runner.Commons.Models.Reporting;
using BravoLia.Runner.Commons.Models.Running;
using MvvmCross;
using MvvmCross.Commands;
using System;
using System.Linq;

namespace BravoLia.Runner.Commons.ViewModels
{
    public class RunningDebugViewModel : BaseViewModel
    {
        /// <summary>
        /// Gates only the fast tick's notification; the slow tick always raises its property.
        /// </summary>
        private IBatteryManager batteryManager;

        #region Create

        /// <summary>
        /// Like the dashboard, it subscribes to the scheduler and unsubscribes in ViewDestroy.
        /// </summary>
        public RunningDebugViewModel() : base("Running.json")
        {
            batteryManager = Mvx.IoCProvider.Resolve<IBatteryManager>();

            RunningScheduler.Instance.OnUpdateUIFast += _updateUIFast;
            RunningScheduler.Instance.OnUpdateUISlow += _updateUISlow;
        }

        public override void ViewDestroy(bool viewFinishing = true)
        {
            if (viewFinishing)
            {
                RunningScheduler.Instance.OnUpdateUIFast -= _updateUIFast;
                RunningScheduler.Instance.OnUpdateUISlow -= _updateUISlow;
            }

            base.ViewDestroy(viewFinishing);
        }

        #endregion

        #region Implement

        private void _updateUIFast()
        {
            // The text is cleared and rebuilt on every tick even when not interactive; only the
            // notification is skipped. Each line ends with CRLF via _addDebugText.
            DebugText = "";
            _addDebugText($"TIME {DateTime.Now}");

            // Each missing link in the chain (context, position) yields "N/A" instead of a value.
            _addDebugText($"COORDS {RunningDataContext.Instance?.CurrentGpsPosition?.Latitude.ToString() ?? "N/A"} {RunningDataContext.Instance?.CurrentGpsPosition?.Longitude.ToString() ?? "N/A"}");

            _addDebugText($"ACCURACY: {RunningDataContext.Instance?.CurrentGpsPosition?.Accuracy.ToString() ?? "N/A"}");

            _addDebugText($"LASTTIME-INTERVAL: {RunningDataContext.Instance?.CurrentGpsDevice.GetLastTimeinterval().ToString() ?? "N/A"}");

            _addDebugText($"PLAN: {RunningDataContext.Instance?.CurrentIntervalTraining?.BaloonLeftText ?? "N/A"} -> {RunningDataContext.Instance?.CurrentIntervalTraining?.BaloonRightText ?? "N/A"}");

            _addDebugText($"PLAN: {RunningDataContext.Instance?.CurrentIntervalTraining?.CurrentValue.ToString() ?? "N/A"}");

            // Shows the current segment index next to the total segment count, for example
            // "segment 2 of 5".
            _addDebugText($"PLAN: segment {RunningDataContext.Instance?.CurrentIntervalTraining?.CurrentSegment.ToString() ?? "N/A"} of {RunningDataContext.Instance?.CurrentIntervalTraining?.Segments?.Count().ToString() ?? "N/A"} ");


            if (batteryManager.IsInteractive)
                RaisePropertyChanged(() => DebugText);
        }

        private void _updateUISlow()
        {
            DebugSlowText = "";
            _addDebugSlowText($"TIME {DateTime.Now}");

            LiveStats _liveStats;

            // A new LiveStats is built on each tick, independent of the dashboard's instance.
            // Exceptions from its recalculation are not caught here.
            _liveStats = new LiveStats();
            _liveStats.RecalculateSpeedData();

            foreach (var item in _liveStats.SpeedData)
            {
                _addDebugSlowText($"SpeedData {item}");
            }

            _liveStats.RecalculateHeartRateData();

            foreach (var item in _liveStats.HeartRateData)
            {
                _addDebugSlowText($"HRDara {item}");
            }

            // Raised on every slow tick regardless of IsInteractive.
            RaisePropertyChanged(() => DebugSlowText);
        }
        #endregion

        #region Properties

        public string DebugText { get; set; }

        public string DebugSlowText { get; set; }

        #endregion

        #region Commands

        /// <summary>
        /// Each read returns a new MvxCommand wrapping the same method.
        /// </summary>
        public MvxCommand DebugPrevCommand
        {
            get
            {
                return new MvxCommand(DebugPrevCommandImplementation);
            }
        }

        public MvxCommand DebugNextCommand
        {
            get
            {
                return new MvxCommand(DebugNextCommandImplementation);
            }
        }

        /// <summary>
        /// Does nothing when there is no training or CurrentSegment has reached the segment count.
        /// Otherwise it passes null rather than an index to SetInternalTrainingStartValue.
        /// </summary>
        private async void DebugNextCommandImplementation()
        {

            var CurrentIntervalTRaining = RunningDataContext.Instance.CurrentIntervalTraining;

            if (CurrentIntervalTRaining == null)
                return;

            if (CurrentIntervalTRaining.CurrentSegment >= CurrentIntervalTRaining.Segments.Count())
                return;


            await RunningDataContext.Instance.SetInternalTrainingStartValue(null);
        }

        /// <summary>
        /// Does nothing at segment 0 or below. Otherwise it restarts at the previous index, so
        /// segment 3 becomes 2.
        /// </summary>
        private async void DebugPrevCommandImplementation()
        {
            var CurrentIntervalTRaining = RunningDataContext.Instance.CurrentIntervalTraining;

            if (CurrentIntervalTRaining == null)
                return;

            if (CurrentIntervalTRaining.CurrentSegment <= 0)
                return;

            await RunningDataContext.Instance.SetInternalTrainingStartValue(CurrentIntervalTRaining.CurrentSegment - 1);
        }


        #endregion

        #region Aux

        /// <summary>
        /// Appends the text and then a CRLF, so the dump holds one entry per line.
        /// </summary>
        private void _addDebugText(string text)
        {
            DebugText += text;
            DebugText += "\r\n";
        }

        private void _addDebugSlowText(string text)
        {
            DebugSlowText += text;
            DebugSlowText += "\r\n";
        }
        #endregion

    }
}

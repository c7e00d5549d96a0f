/*
 * Drives a running dashboard by exposing formatted cell strings, heart-rate zone flags,
 * interval-training values and chart arrays. Every getter computes its value on read from
 * RunningDataContext.Instance, UserManager.Instance and LocalSettings.Instance, so the view model
 * keeps no copies apart from the LiveStats chart buffers. The constructor hooks two
 * RunningScheduler events. The fast handler raises PropertyChanged so bindings re-read the cells,
 * interval fields and zone flags. The slow handler recalculates LiveStats, raises the chart
 * properties and then fires a plain event. ViewDestroy with viewFinishing true must run to detach
 * both handlers from the shared scheduler.
 */
using BravoLia.Commons.Models;
using BravoLia.Commons.Models.TypeLists;
using BravoLia.Commons.Models.Utilities;
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Runner.Commons.Models;
using BravoLia.Runner.Commons.Models.Proxies;
using BravoLia.Runner.Commons.Models.Reporting;
using BravoLia.Runner.Commons.Models.Running;
using BravoLia.Runner.Commons.ViewModels.Utilities;
using MvvmCross;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace BravoLia.Runner.Commons.ViewModels
{
    public class RunningDashboardViewModel : BaseViewModel
    {
        /// <summary>
        /// Resolved from the MvvmCross container. Its IsInteractive flag decides whether either
        /// scheduler handler does any work.
        /// </summary>
        private readonly IBatteryManager batteryManager;

        #region Control data

        #region Control data / Private members

        /// <summary>
        /// Holds the chart arrays. It is refreshed only by the slow handler, and the chart
        /// properties return its arrays as they stand.
        /// </summary>
        private LiveStats _liveStats;

        #endregion

        #region Properties

        /// <summary>
        /// Reads and writes LocalSettings.Instance directly and raises no PropertyChanged, so any
        /// other reader of that setting sees the same value.
        /// </summary>
        public bool ShowPace
        {
            get => LocalSettings.Instance.Running_ShowPace;
            set => LocalSettings.Instance.Running_ShowPace = value;
        }

        /// <summary>
        /// Same pass-through to LocalSettings as ShowPace, with no change notification on set.
        /// </summary>
        public int ShowPanel
        {
            get => LocalSettings.Instance.Running_ShowPanel;
            set => LocalSettings.Instance.Running_ShowPanel = value;
        }

        #endregion

        #endregion

        #region Create

        /// <summary>
        /// Subscribes to the process-wide scheduler; the handlers are removed in ViewDestroy when the
        /// view finishes.
        /// </summary>
        public RunningDashboardViewModel() : base("Running.json")
        {
            // Created before the handlers are attached, so the slow handler never finds it null.
            this._liveStats = new LiveStats();

            // Must be resolved before subscribing, because both handlers dereference it on every
            // tick.
            batteryManager = Mvx.IoCProvider.Resolve<IBatteryManager>();

            RunningScheduler.Instance.OnUpdateUIFast += _runningScheduler_Dashboard_UpdateUIFast;
            RunningScheduler.Instance.OnUpdateUISlow += _runningScheduler_Dashboard_UpdateUISlow;
        }

        public override void ViewDestroy(bool viewFinishing = true)
        {
            // When viewFinishing is false the handlers stay attached, so the dashboard keeps
            // receiving ticks.
            if (viewFinishing)
            {
                RunningScheduler.Instance.OnUpdateUIFast -= _runningScheduler_Dashboard_UpdateUIFast;
                RunningScheduler.Instance.OnUpdateUISlow -= _runningScheduler_Dashboard_UpdateUISlow;
            }

            base.ViewDestroy(viewFinishing);
        }

        #endregion

        #region Aux

        /// <summary>
        /// Only raises notifications; the getters do the work when bindings re-read them. A new
        /// live property must be listed here or it will show only its first value. Properties not
        /// raised here, such as Cell_Pace_Footer, Interval_CurrentSegment and Interval_AllData, are
        /// read only when the binding first asks for them.
        /// </summary>
        private void _runningScheduler_Dashboard_UpdateUIFast()
        {
            // When not interactive the whole tick is skipped, and bound views keep their last
            // values until an interactive tick arrives.
            if (batteryManager.IsInteractive)
            {
                RaisePropertyChanged(() => Cell_Time_Body);
                RaisePropertyChanged(() => Cell_TimeShort_Body);
                RaisePropertyChanged(() => Cell_Time_Footer);

                RaisePropertyChanged(() => Cell_Distance_Body);
                RaisePropertyChanged(() => Cell_Distance_Footer);

                RaisePropertyChanged(() => Cell_Calories_Body);

                RaisePropertyChanged(() => Cell_Heart_Body);
                RaisePropertyChanged(() => Cell_HeartZone_Footer);

                RaisePropertyChanged(() => Cell_Altitude_Body);
                RaisePropertyChanged(() => Cell_Altitude_Footer);

                RaisePropertyChanged(() => Cell_TotalClimb_Body);
                RaisePropertyChanged(() => Cell_TotalClimb_Footer);

                RaisePropertyChanged(() => Cell_Cadence_Body);
                RaisePropertyChanged(() => Cell_Cadence_Footer);

                RaisePropertyChanged(() => Cell_AvgPace_Body);
                RaisePropertyChanged(() => Cell_AvgPace_Footer);

                RaisePropertyChanged(() => Cell_AvgSpeed_Body);
                RaisePropertyChanged(() => Cell_AvgSpeed_Footer);

                RaisePropertyChanged(() => Cell_Speed_Body);
                RaisePropertyChanged(() => Cell_Speed_Footer);

                RaisePropertyChanged(() => Cell_Pace_Body);

                RaisePropertyChanged(() => Cell_TotalSteps_Body);

                RaisePropertyChanged(() => Interval_Left);
                RaisePropertyChanged(() => Interval_Right);
                RaisePropertyChanged(() => Interval_Value);
                RaisePropertyChanged(() => Interval_Color);

                RaisePropertyChanged(() => ShowIntervalMessage);

                // Each IsHRZone getter calls _getHRZone separately, so one tick performs five zone
                // lookups plus the one for the footer.
                RaisePropertyChanged(() => HeartRateDetected);
                RaisePropertyChanged(() => IsHRZone1);
                RaisePropertyChanged(() => IsHRZone2);
                RaisePropertyChanged(() => IsHRZone3);
                RaisePropertyChanged(() => IsHRZone4);
                RaisePropertyChanged(() => IsHRZone5);
            }
        }

        /// <summary>
        /// Signature for listeners that refresh themselves on the slow tick instead of through
        /// bindings.
        /// </summary>
        public delegate void UpdateUIWithourBinding();

        /// <summary>
        /// Fired at the end of each interactive slow tick, after the chart arrays are recalculated
        /// and their properties raised.
        /// </summary>
        public event UpdateUIWithourBinding OnUpdateUIWithoutBindingSlow;

        private void _runningScheduler_Dashboard_UpdateUISlow()
        {
            if (batteryManager.IsInteractive)
            {
                // If heart-rate recalculation throws InvalidOperationException, the speed
                // recalculation is skipped. LiveStats then keeps whatever it held, and the
                // notifications below still fire.
                try
                {
                    _liveStats.RecalculateHeartRateData();
                    _liveStats.RecalculateSpeedData();
                }
                catch (InvalidOperationException)
                {
                }

                RaisePropertyChanged(() => HeartRateData);
                RaisePropertyChanged(() => HeartRateDataMax);

                RaisePropertyChanged(() => SpeedData);
                RaisePropertyChanged(() => SpeedDataMax);

                // The null-conditional call lets the tick run with no subscribers.
                OnUpdateUIWithoutBindingSlow?.Invoke();
            }
        }

        /// <summary>
        /// Classifies the current heart rate against the user's three zone thresholds and maximum
        /// heart rate. CurrentHeartRate is nullable, and every caller treats a null zone as no
        /// zone.
        /// </summary>
        private HeartRateZone _getHRZone()
        {
            return HeartRateZonesList.GetZone(RunningDataContext.Instance.CurrentHeartRate, UserManager.Instance.User.HRZone_Threshold1, UserManager.Instance.User.HRZone_Threshold2, UserManager.Instance.User.HRZone_Threshold3, UserManager.Instance.User.MaxHeartRate);
        }

        #endregion

        #region Top Cells

        #region Cells / Cell TimeShort

        public string Cell_TimeShort_Body => Converters.Time_ToString_Short(RunningDataContext.Instance.CurrentDuration);

        #endregion

        #region Cells / Cell Time

        public string Cell_Time_Body => Converters.Time_ToString(RunningDataContext.Instance.CurrentDuration);
        /// <summary>
        /// Wall-clock time in 24-hour form, for example 14:05. It advances only because the fast
        /// handler re-raises it on each tick.
        /// </summary>
        public string Cell_Time_Footer => DateTime.Now.ToString("HH:mm");

        #endregion

        #region Cells / Cell Distance

        /// <summary>
        /// The user's Units integer is cast to UnitsTypeEnum, and that choice picks the conversion.
        /// The footer supplies the matching unit label.
        /// </summary>
        public string Cell_Distance_Body => Converters.Distance_ToUnits_ToString((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units, RunningDataContext.Instance.FitnessActivity.TotalDistance);
        public string Cell_Distance_Footer => Converters.Unit_ToDistanceString((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units);

        #endregion

        #region Cells / Cell Calories

        /// <summary>
        /// Total calories are interpolated as-is, with no unit conversion or placeholder for zero.
        /// </summary>
        public string Cell_Calories_Body => $"{RunningDataContext.Instance.FitnessActivity.TotalCalories}";

        #endregion

        #region Cells / Cell Heart

        /// <summary>
        /// Shows "-" when no heart-rate value is present.
        /// </summary>
        public string Cell_Heart_Body => RunningDataContext.Instance.CurrentHeartRate?.ToString() ?? "-";

        public string Cell_HeartZone_Footer => _getHRZone()?.DisplayName ?? "-";


        /// <summary>
        /// At most one of these flags is true. All five are false when the zone is null or its ID
        /// falls outside 1 to 5.
        /// </summary>
        public bool IsHRZone1 => _getHRZone()?.ID == 1;
        public bool IsHRZone2 => _getHRZone()?.ID == 2;
        public bool IsHRZone3 => _getHRZone()?.ID == 3;
        public bool IsHRZone4 => _getHRZone()?.ID == 4;
        public bool IsHRZone5 => _getHRZone()?.ID == 5;

        #endregion

        #region Cells / Cell Altitude

        /// <summary>
        /// With no GPS position the altitude falls back to 0 and is converted like a real reading.
        /// "-" appears only when the converter returns null.
        /// </summary>
        public string Cell_Altitude_Body => Converters.Elevation_ToUnits_ToString((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units, RunningDataContext.Instance.CurrentGpsPosition != null ? RunningDataContext.Instance.CurrentGpsPosition.Altitude : 0) ?? "-";
        public string Cell_Altitude_Footer => Converters.Unit_ToClimbString((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units);

        #endregion

        #region Cells / Cell TotalClimb

        public string Cell_TotalClimb_Body => Converters.Elevation_ToUnits_ToString((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units, RunningDataContext.Instance.FitnessActivity.TotalClimb);
        public string Cell_TotalClimb_Footer => Converters.Unit_ToClimbString((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units);

        #endregion

        #region Cells / Cell Cadence

        public string Cell_Cadence_Body => Converters.Cadence_ToString(RunningDataContext.Instance.CurrentCadence) ?? "-";
        /// <summary>
        /// The cadence footer shows the raw total step count.
        /// </summary>
        public string Cell_Cadence_Footer => $"{RunningDataContext.Instance.TotalSteps}";

        #endregion

        #region Cells / Cell AvgPace

        public string Cell_AvgPace_Body => Converters.Pace_ToUnits_ToString((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units, RunningDataContext.Instance.AveragePace);
        public string Cell_AvgPace_Footer => Converters.Unit_ToPaceString((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units);

        #endregion

        #region Cells / Cell AvgSpeed

        public string Cell_AvgSpeed_Body => Converters.Speed_ToUnits_ToString((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units, RunningDataContext.Instance.AverageSpeed);
        public string Cell_AvgSpeed_Footer => Converters.Unit_ToSpeedString((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units);

        #endregion

        #region Cells / Cell Speed

        public string Cell_Speed_Body => Converters.Speed_ToUnits_ToString((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units, RunningDataContext.Instance.CurrentSpeed);
        public string Cell_Speed_Footer => Converters.Unit_ToSpeedString((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units);

        #endregion

        #region Cells / Cell Pace

        public string Cell_Pace_Body => Converters.Pace_ToUnits_ToString((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units, RunningDataContext.Instance.CurrentPace);
        public string Cell_Pace_Footer => Converters.Unit_ToPaceString((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units);

        #endregion

        #region Cells / Cell TotalSteps

        /// <summary>
        /// Compares the formatted text to "0", so 0 steps shows "-" and 1234 steps shows "1234".
        /// </summary>
        public string Cell_TotalSteps_Body
        {
            get
            {
                string Value = $"{RunningDataContext.Instance.TotalSteps}";

                return Value == "0" ? "-" : Value;
            }
        }

        #endregion

        #endregion

        #region Interval

        /// <summary>
        /// This and the next two properties are null when no interval training is active.
        /// </summary>
        public string Interval_Left => RunningDataContext.Instance.CurrentIntervalTraining?.BaloonLeftText;

        public string Interval_Right => RunningDataContext.Instance.CurrentIntervalTraining?.BaloonRightText;

        public string Interval_Value => RunningDataContext.Instance.CurrentIntervalTraining?.CurrentValue.ToString();

        public bool ShowIntervalMessage
        {
            get
            {
                // Workout type 0 never shows the message. Types 1 to 5 show it only while interval
                // training exists, and any other value hides it.
                switch (LocalSettings.Instance.NewActivity_WorkoutType)
                {
                    case 0:
                        return false;

                    case 1:
                    case 2:
                    case 3:
                    case 4:
                    case 5:
                        return RunningDataContext.Instance.CurrentIntervalTraining != null;
                }

                return false;
            }
        }

        public Color Interval_Color
        {
            get
            {
                // The segment type is null when there is no training or no current segment data;
                // the converter decides the colour for that case.
                return Converters.WorkoutSegment_ToColor(RunningDataContext.Instance.CurrentIntervalTraining?.CurrentSegmentData?.Type);
            }
        }

        /// <summary>
        /// Falls back to 0 when no interval training is active.
        /// </summary>
        public int Interval_CurrentSegment => RunningDataContext.Instance.CurrentIntervalTraining?.CurrentSegment ?? 0;

        /// <summary>
        /// Builds a new list with a new WorkoutSegmentViewModel per segment on every read. The list
        /// is empty when no training is active.
        /// </summary>
        public List<WorkoutSegmentViewModel> Interval_AllData
        {
            get
            {
                List<WorkoutSegmentViewModel> Result = new List<WorkoutSegmentViewModel>();

                if (RunningDataContext.Instance.CurrentIntervalTraining != null)
                {
                    foreach (var Item in RunningDataContext.Instance.CurrentIntervalTraining.Segments)
                    {
                        Result.Add(new WorkoutSegmentViewModel(Item));
                    }
                }

                return Result;
            }
        }

        #endregion

        #region Charts data

        public bool HeartRateDetected => RunningDataContext.Instance.CurrentHeartRate != null;

        /// <summary>
        /// Returns the LiveStats array itself, so its contents reflect the last successful slow
        /// recalculation.
        /// </summary>
        public int[] HeartRateData => _liveStats.HeartRateData;

        public int HeartRateDataMax => _liveStats.HeartRateDataMax;

        public float[] SpeedData => _liveStats.SpeedData;

        public float SpeedDataMax => _liveStats.SpeedDataMax;

        #endregion

    }
}

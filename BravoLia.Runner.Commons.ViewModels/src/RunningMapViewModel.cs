/*
 * Feeds the map screen during a run: the polyline of recorded points, debug accuracy circles,
 * distance and bearing back to the start point, and the time, distance and calorie cells. Each
 * OnUpdateUIFast tick from RunningScheduler copies the current GPS position, fires
 * OnUpdateUIWithoutBinding for view code that draws outside bindings, and re-raises the cell
 * properties, all only while the device is interactive. Path keeps a cached list that only grows,
 * while both debug lists are rebuilt on every read. The style and center commands only raise
 * events for the view to handle.
 */
using BravoLia.Commons.Models.TypeLists;
using BravoLia.Commons.Models.Utilities;
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Runner.Commons.Models;
using BravoLia.Runner.Commons.Models.Database;
using BravoLia.Runner.Commons.Models.Proxies;
using BravoLia.Runner.Commons.Models.Running;
using Humanizer;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Plugin.WebBrowser;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace BravoLia.Runner.Commons.ViewModels
{
    public class RunningMapViewModel : BaseViewModel
    {
        #region Members

        IBatteryManager batteryManager;
        /// <summary>
        /// Both debug fields are replaced on every read of their property, so nothing carries over
        /// between reads.
        /// </summary>
        List<GenericItem> _debugCircles;
        List<GenericItem> _debugCircles2;

        public event EventHandler OnUpdateUIWithoutBinding;
        public event EventHandler OnMapChangeStyle;
        public event EventHandler OnMapSetCenter;

        /// <summary>
        /// Lives as long as the view model; entries are appended and never removed.
        /// </summary>
        private List<GenericItem> _path = new List<GenericItem>();

        #endregion


        #region Constructor

        public RunningMapViewModel() : base("Running.json")
        {
            // A plain auto-property with no change notification, so only its value at bind time
            // reaches the view.
            this.MapAllGesturesEnabled = false;
            this.batteryManager = Mvx.IoCProvider.Resolve<IBatteryManager>();
            // Same pattern as the keyboard screen: subscribed to the singleton scheduler; the
            // handler is removed in ViewDestroy when the view finishes.
            RunningScheduler.Instance.OnUpdateUIFast += RunningMap_OnUpdateUIFast;
        }

        public override void ViewDestroy(bool viewFinishing = true)
        {
            if (viewFinishing)
            {
                RunningScheduler.Instance.OnUpdateUIFast -= RunningMap_OnUpdateUIFast;
            }

            base.ViewDestroy(viewFinishing);
        }

        /// <summary>
        /// currentPosition is set before OnUpdateUIWithoutBinding fires so handlers read the new
        /// position; Path, the debug lists and the start-point values are not re-raised here.
        /// </summary>
        private void RunningMap_OnUpdateUIFast()
        {
            if (this.batteryManager.IsInteractive)
            {
                this.currentPosition = RunningDataContext.Instance.CurrentGpsPosition;
                OnUpdateUIWithoutBinding?.Invoke(this, null);
                RaisePropertyChanged(() => this.Cell_Time_Body);
                RaisePropertyChanged(() => this.Cell_Time_Footer);
                RaisePropertyChanged(() => this.Cell_Distance_Body);
                RaisePropertyChanged(() => this.Cell_Distance_Footer);
                RaisePropertyChanged(() => this.Cell_Calories_Body);
            }
        }

        #endregion

        #region Properties

        public bool MapAllGesturesEnabled { get; set; }

        public GpsPosition currentPosition { get; set; }

        public LocalFitnessActivityPoint StartPosition
        {
            get
            {
                return RunningDataContext.Instance.StartingLocalFitnessActivityPoint;
            }
        }

        public string DistanceFromStart
        {
            get
            {
                // The distance is formatted in the user's unit system, followed by a space and
                // that system's distance label.
                return Converters.Distance_ToUnits_ToString((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units, RunningDataContext.Instance.DistanceFromStartPoint) + " " + Converters.Unit_ToDistanceString((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units);
            }
        }

        public double BearingFromStart
        {
            get
            {
                return RunningDataContext.Instance.BearingFromStartPoint;
            }
        }

        /// <summary>
        /// Needs both the TakeMeHome setting and a premium account.
        /// </summary>
        public bool ShowTakeMeHomeInfo => LocalSettings.Instance.TakeMeHome && UserManager.Instance.User.IsPremium;

        public List<GenericItem> Path
        {
            get
            {
                // Each point is matched against _path by Id with a linear search, so a read costs
                // roughly points times cached items. Points lacking latitude or longitude are
                // never cached and get checked again on every read.
                foreach (LocalFitnessActivityPoint point in RunningDataContext.Instance.LocalFitnessActivityPoints)
                {
                    var existing = _path.Where(a => a.ItemKey == point.Id).FirstOrDefault();

                    if(existing == null)
                    {
                        if(point.Longitude != null && point.Latitude != null)
                        {
                            // Bool1 marks PointType 4 and Bool2 PointType 3; Bool3 is true for
                            // every entry.
                            _path.Add(new GenericItem
                            {
                                Double1 = (double)point.Latitude,
                                Double2 = (double)point.Longitude,
                                Bool1 = point.PointType == 4,
                                Bool2 = point.PointType == 3,
                                Bool3 = true,
                                ItemKey = point.Id,
                            });
                        }
                    }
                }

                return _path;
            }
        }

        /// <summary>
        /// Empty unless DebugMode is on; otherwise one circle per device GPS location, with its
        /// accuracy as Double3.
        /// </summary>
        public List<GenericItem> DebugCircles
        {
            get
            {
                _debugCircles = new List<GenericItem>();

                if (LocalSettings.Instance.DebugMode)
                {
                    foreach (var item in RunningDataContext.Instance.CurrentGpsDevice.GpsLocations)
                    {
                        var temp2 = new GenericItem
                        {
                            Double1 = item.Latitude,
                            Double2 = item.Longitude,
                            Double3 = item.Accuracy
                        };

                        _debugCircles.Add(temp2);
                    }
                }

                return _debugCircles;
            }
        }

        public List<GenericItem> DebugCircles2
        {
            get
            {
                _debugCircles2 = new List<GenericItem>();

                if (LocalSettings.Instance.DebugMode)
                {
                    var nroPoints = RunningDataContext.Instance.LocalFitnessActivityPoints.Count();

                    // Covers the last 50 points: 120 points gives start 70 and indexes 70 to 119.
                    // With fewer than 50 the loop starts at 1, so 30 points gives indexes 1 to 29.
                    var start = (nroPoints - 50) >= 0 ? nroPoints - 50 : 1;

                    for (int i = start; i < nroPoints; i++)
                    {
                        var point = RunningDataContext.Instance.LocalFitnessActivityPoints[i];

                        // A point is drawn only when accuracy, latitude and longitude are all
                        // present.
                        if (point.Accuracy != null && point.Latitude != null && point.Longitude != null)
                        {
                            var temp2 = new GenericItem
                            {
                                Double1 = (double)point.Latitude,
                                Double2 = (double)point.Longitude,
                                Double3 = (double)point.Accuracy
                            };

                            _debugCircles2.Add(temp2);
                        }
                    }
                }

                return _debugCircles2;
            }
        }

        public string Cell_Time_Body => Converters.Time_ToString(RunningDataContext.Instance.CurrentDuration);

        /// <summary>
        /// Shows the wall-clock time, not the run's duration.
        /// </summary>
        public string Cell_Time_Footer => DateTime.Now.ToString("HH:mm");

        /// <summary>
        /// Only the number goes here; the unit label is in Cell_Distance_Footer.
        /// </summary>
        public string Cell_Distance_Body => Converters.Distance_ToUnits_ToString((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units, RunningDataContext.Instance.FitnessActivity.TotalDistance);

        public string Cell_Distance_Footer => Converters.Unit_ToDistanceString((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units);

        public string Cell_Calories_Body => RunningDataContext.Instance.FitnessActivity.TotalCalories.ToString();

        public string Cell_Calories_Footer => "kcal";

        #endregion



        #region Commands

        public MvxCommand ChangeStyleCommand
        {
            get { return new MvxCommand(new Action(ChangeStyleCommandImplementation)); }
        }

        public MvxCommand CenterMapCommand
        {
            get { return new MvxCommand(new Action(CenterMapCommandImplementation)); }
        }

        #endregion


        #region Implementation Commands

        /// <summary>
        /// Raised with null event args; nothing happens when the view has not subscribed.
        /// </summary>
        private void ChangeStyleCommandImplementation()
        {
            OnMapChangeStyle?.Invoke(this, null);
        }

        private void CenterMapCommandImplementation()
        {
            OnMapSetCenter?.Invoke(this, null);
        }

        #endregion
    }
}

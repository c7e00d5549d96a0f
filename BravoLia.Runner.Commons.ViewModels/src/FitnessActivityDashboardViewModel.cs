/*
 * Exposes the activity held by ActivityDetailManager.Instance as display strings in the user's
 * units and as a list of map points. It rebuilds both whenever the manager reports that all
 * activity data has downloaded. The constructor subscribes to that event, builds the map list once
 * and raises change notifications. Getters read the manager and the current user on every access
 * instead of caching. OnDestroy removes the handler; until it runs, the manager's event keeps a
 * reference to this view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BravoLia.Commons.Models.TypeLists;
using BravoLia.Commons.Models.Utilities;
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Runner.Commons.Models.Detail;
using BravoLia.Runner.Commons.Models.Proxies;
using BravoLia.Runner.Commons.ViewModels.Utilities;
using MvvmCross;
using MvvmCross.Commands;


namespace BravoLia.Runner.Commons.ViewModels
{
    public class FitnessActivityDashboardViewModel : BaseViewModel
    {
        /// <summary>
        /// Resolved from the IoC container when the instance is created, so IDeviceInformation must
        /// be registered before this view model is constructed.
        /// </summary>
        private readonly IDeviceInformation deviceInformation = Mvx.IoCProvider.Resolve<IDeviceInformation>();

        public FitnessActivityDashboardViewModel() : base("FitnessActivity.json")
        {
            MapList = new List<GenericItem>();
            BravoLia.Runner.Commons.Models.Detail.ActivityDetailManager.Instance.OnDownloadAllActivityDataCompleted += OnDownloadAllActivityDataCompleted;
            _calculateMapsList();
            _refreshUI();
        }

        /// <summary>
        /// The bool argument is ignored; every completion recomputes the map list and re-raises the
        /// bound properties.
        /// </summary>
        void OnDownloadAllActivityDataCompleted(object sender, bool e)
        {
            _calculateMapsList();
            _refreshUI();
        }

        /// <summary>
        /// Most getters dereference this without a null check, so they assume the manager already
        /// holds an activity; _calculateMapsList is the only member that tests it for null.
        /// </summary>
        BravoLia.Commons.Models.FitnessActivity activity => BravoLia.Runner.Commons.Models.Detail.ActivityDetailManager.Instance.activity;

        public bool IsLoading
        {
            get
            {
                return BravoLia.Runner.Commons.Models.Detail.ActivityDetailManager.Instance.SynchronizingData;
            }
        }

        public bool NoMapAvailable
        {
            get
            {
                // True only when no sync is running and the list is empty, so the view can tell
                // "still loading" from "no GPS points".
                return !BravoLia.Runner.Commons.Models.Detail.ActivityDetailManager.Instance.SynchronizingData && MapList.Count() == 0;
            }
        }


        public string ActivityType => FitnessActivityType.GetTypeById(activity.FitnessActivityTypeId).TraslatedName;

        public string ActivityTypeImage => $"{deviceInformation.ImageRepositoryBasePath}/Activities/{activity.FitnessActivityTypeId}.png";

        public string ActivityTypeOtherName => activity.FitnessActivityTypeOtherName;

        public string Equipment
        {
            get
            {
                // A null or 0 equipment id gives an empty name, whereas EquipmentImage falls back
                // to id 0 and still builds a path.
                if (activity.FitnessEquipmentTypeId == null || activity.FitnessEquipmentTypeId.Value == 0)
                {
                    return string.Empty;
                }
                else
                {
                    return EquipmentType.GetEquipmentTypeById(activity.FitnessEquipmentTypeId.Value).TraslatedName;
                }
            }
        }

        public string EquipmentImage => $"{deviceInformation.ImageRepositoryBasePath}/Equipments/{EquipmentType.GetEquipmentTypeById(activity.FitnessEquipmentTypeId ?? 0).InternalName}.png";


        public string StartDate => activity.StartDate.ToString("d");

        public string StartTime => activity.StartDate.ToString("HH:mm");

        public string Duration => BravoLia.Commons.Models.Utilities.Converters.Time_ToString(activity.TotalSeconds);

        /// <summary>
        /// Casts the user's stored Units value to the enum, converts, formats with two decimals and
        /// appends the label from Unit.
        /// </summary>
        public string Distance => BravoLia.Commons.Models.Utilities.Converters.Distance_ToUnits((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units, activity.TotalDistance).ToString("F2") + " " + Unit;

        public string TotalCalories => activity.TotalCalories.ToString();

        public string TotalSteps => activity.TotalSteps.ToString();

        public string AverageHeartRate
        {
            get
            {
                // A missing heart rate shows "-"; otherwise the value is followed by the localized
                // bpm label.
                if (activity.AverageHeartRate == null) return "-";
                return activity.AverageHeartRate.Value + " " + HeartRateUnits;
            }
        }

        public string Notes => activity.Notes ?? "-";

        public List<GenericItem> MapList { get; set; }

        public string Unit => BravoLia.Commons.Models.Utilities.Converters.Unit_ToDistanceString((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units);

        public string ClimbUnits => BravoLia.Commons.Models.Utilities.Converters.Unit_ToClimbString((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units);

        public string SpeedUnits => BravoLia.Commons.Models.Utilities.Converters.Unit_ToSpeedString((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units);

        public string PaceUnits => BravoLia.Commons.Models.Utilities.Converters.Unit_ToPaceString((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units);

        public string HeartRateUnits => TextSource.GetText("String_Bpm");

        public string CadenceUnits => TextSource.GetText("String_StepsMinute");

        /// <summary>
        /// Replaces MapList only when the activity has points; otherwise the previous list stays,
        /// which is empty on the first call. Integer1 counts only the points that are kept: for
        /// points A without coordinates, then B and C, the items get 0 and 1.
        /// </summary>
        private void _calculateMapsList()
        {
            if (activity != null && activity.TotalFitnessActivityPoints > 0 && activity.FitnessActivityPoints != null)
            {
                int index = 0;
                MapList = new List<GenericItem>();
                foreach (var point in activity.FitnessActivityPoints.Where(p => p.Longitude != null && p.Latitude != null))
                {
                    var genericItem = new GenericItem();
                    genericItem.Integer1 = index++;
                    genericItem.Integer2 = point.PointType;
                    genericItem.Double1 = point.ActivityTimestamp;
                    genericItem.Double2 = point.Latitude.Value;
                    genericItem.Double3 = point.Longitude.Value;
                    MapList.Add(genericItem);
                }
            }
            // These are raised even when the list was not rebuilt, so IsLoading and NoMapAvailable
            // update after a sync that yields no points.
            RaisePropertyChanged(() => MapList);
            RaisePropertyChanged(() => IsLoading);
            RaisePropertyChanged(() => NoMapAvailable);
        }

        /// <summary>
        /// TotalSteps and the unit-label properties are not raised here.
        /// </summary>
        private void _refreshUI()
        {
            RaisePropertyChanged(() => ActivityType);
            RaisePropertyChanged(() => ActivityTypeImage);
            RaisePropertyChanged(() => ActivityTypeOtherName);
            RaisePropertyChanged(() => Equipment);
            RaisePropertyChanged(() => EquipmentImage);
            RaisePropertyChanged(() => StartDate);
            RaisePropertyChanged(() => StartTime);
            RaisePropertyChanged(() => Duration);
            RaisePropertyChanged(() => Distance);
            RaisePropertyChanged(() => TotalCalories);
            RaisePropertyChanged(() => AverageHeartRate);
            RaisePropertyChanged(() => Notes);
        }

        public MvxCommand ChangeStyleCommand => new MvxCommand(ChangeStyleCommandImplementation);

        public event EventHandler OnMapChangeStyle;
        private void ChangeStyleCommandImplementation()
        {
            // Raised with null event args; the view model keeps no map-style state of its own.
            OnMapChangeStyle?.Invoke(this, null);
        }

        /// <summary>
        /// Must be called when the screen is torn down; nothing else removes the constructor's
        /// subscription.
        /// </summary>
        public void OnDestroy()
        {
            BravoLia.Runner.Commons.Models.Detail.ActivityDetailManager.Instance.OnDownloadAllActivityDataCompleted -= OnDownloadAllActivityDataCompleted;
        }

    }
}

/*
 * Lists the workout types the app offers, with localized names and a flag marking those limited to
 * premium use. The list is built on the first read of instance, after the TypeLists text is
 * loaded, and then cached.
 */
using System.Collections.Generic;

namespace BravoLia.Commons.Models.TypeLists
{
    /// <summary>
    /// One selectable workout type; ToString returns DisplayName, so converting an entry to a
    /// string gives its localized name.
    /// </summary>
    public class WorkoutType
    {
        public int Id { get; set; }
        public string DisplayName { get; set; }
        public bool PremiumOnly { get; set; }

        public override string ToString()
        {
            return DisplayName;
        }
    }

    public class WorkoutTypeList : List<WorkoutType>
    {
        /// <summary>
        /// Ids 0 to 7 are added in ascending order below, so each constant is also the index of its
        /// entry in the list.
        /// </summary>
        public const int WORKOUTTYPE_FREE = 0;
        public const int WORKOUTTYPE_INTERVAL = 1;
        public const int WORKOUTTYPE_PLAN = 2;
        public const int WORKOUTTYPE_TARGET_DISTANCE = 3;
        public const int WORKOUTTYPE_TARGET_TIME = 4;
        public const int WORKOUTTYPE_TARGET_CALORIES = 5;
        public const int WORKOUTTYPE_TARGET_PACE = 6;
        public const int WORKOUTTYPE_TARGET_SPEED = 7;

        private static WorkoutTypeList _instance;

        /// <summary>
        /// The null check means the entries and their texts are created once. Adding a type means
        /// adding a constant and an entry in matching order, which keeps each id equal to its
        /// index.
        /// </summary>
        public static WorkoutTypeList instance
        {
            get
            {
                if (_instance == null)
                {
                    TextLoader.Instance.LoadJsonFromResource("TypeLists.json", "TypeLists");
                    MvvmCross.Localization.MvxLanguageBinder local = new MvvmCross.Localization.MvxLanguageBinder("BravoLia.Commons.Resources", "TypeLists");

                    _instance = new WorkoutTypeList();
                    _instance.Add(new WorkoutType() { Id = WORKOUTTYPE_FREE, DisplayName = local.GetText("String_FreeWorkout"), PremiumOnly = false });
                    _instance.Add(new WorkoutType() { Id = WORKOUTTYPE_INTERVAL, DisplayName = local.GetText("String_IntervalTraining"), PremiumOnly = false });
                    _instance.Add(new WorkoutType() { Id = WORKOUTTYPE_PLAN, DisplayName = local.GetText("String_TrainingPlan"), PremiumOnly = false });
                    _instance.Add(new WorkoutType() { Id = WORKOUTTYPE_TARGET_DISTANCE, DisplayName = local.GetText("String_TargetDistance"), PremiumOnly = false});
                    // From here on, the time, calories, pace and speed targets have PremiumOnly
                    // true, so ids 4 to 7 are premium-only and ids 0 to 3 are not.
                    _instance.Add(new WorkoutType() { Id = WORKOUTTYPE_TARGET_TIME, DisplayName = local.GetText("String_TargetTime"), PremiumOnly = true });
                    _instance.Add(new WorkoutType() { Id = WORKOUTTYPE_TARGET_CALORIES, DisplayName = local.GetText("String_TargetCalories"), PremiumOnly = true });
                    _instance.Add(new WorkoutType() { Id = WORKOUTTYPE_TARGET_PACE, DisplayName = local.GetText("String_TargetPace"), PremiumOnly = true });
                    _instance.Add(new WorkoutType() { Id = WORKOUTTYPE_TARGET_SPEED, DisplayName = local.GetText("String_TargetSpeed"), PremiumOnly = true });
                }

                return _instance;
            }
        }
    }
}

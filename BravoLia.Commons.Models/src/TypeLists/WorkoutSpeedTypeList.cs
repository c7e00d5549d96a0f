/*
 * Maps speed type keys to localized labels using the TRAINING_SPEED_ texts: 0 slow, 1 steady, 2
 * fast, 3 warmup and 4 cooldown. The dictionary is built on the first read of instance and then
 * cached.
 */
using System.Collections.Generic;

namespace BravoLia.Commons.Models.TypeLists
{
    public class WorkoutSpeedTypeList : Dictionary<int, string> 
    {
        private static WorkoutSpeedTypeList _instance;

        public static WorkoutSpeedTypeList instance
        {
            get
            {
                if (_instance == null)
                {
                    TextLoader.Instance.LoadJsonFromResource("TypeLists.json", "TypeLists");
                    MvvmCross.Localization.MvxLanguageBinder local = new MvvmCross.Localization.MvxLanguageBinder("BravoLia.Commons.Resources", "TypeLists");


                    _instance = new WorkoutSpeedTypeList();
                    // Entries are added warmup first and cooldown last; lookups by key do not
                    // depend on this order.
                    _instance.Add(3, local.GetText("TRAINING_SPEED_WARMUP"));
                    _instance.Add(0, local.GetText("TRAINING_SPEED_SLOW"));
                    _instance.Add(1, local.GetText("TRAINING_SPEED_STEADY"));
                    _instance.Add(2, local.GetText("TRAINING_SPEED_FAST"));
                    _instance.Add(4, local.GetText("TRAINING_SPEED_COOLDOWN"));
                }

                return _instance;
            }
        }
    }
}

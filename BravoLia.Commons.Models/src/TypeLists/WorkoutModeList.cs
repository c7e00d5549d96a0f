/*
 * Maps workout mode keys to localized labels, 1 to String_Distance and 2 to String_Time. The
 * dictionary is built on the first read of Instance, and that same object is returned afterwards.
 * Texts are fetched once, in the language active at that time.
 */
using System.Collections.Generic;

namespace BravoLia.Commons.Models.TypeLists
{
    public class WorkoutModeList : Dictionary<int, string>
    {
        private static WorkoutModeList _instance;

        public static WorkoutModeList Instance
        {
            get
            {
                if (_instance == null)
                {
                    TextLoader.Instance.LoadJsonFromResource("TypeLists.json", "TypeLists");
                    MvvmCross.Localization.MvxLanguageBinder local = new MvvmCross.Localization.MvxLanguageBinder("BravoLia.Commons.Resources", "TypeLists");

                    _instance = new WorkoutModeList();
                    _instance.Add(1, local.GetText("String_Distance"));
                    _instance.Add(2, local.GetText("String_Time"));
                }
                return _instance;
            }
        }
    }
}

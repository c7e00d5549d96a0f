/*
 * Defines five heart-rate zones with localized display names and maps a heart-rate reading to one
 * of them. HeartRateZonesList.Instance builds the list once, after loading the TypeLists resource.
 * GetZone compares the reading against three thresholds and a maximum to pick a zone id, then
 * searches Instance for that zone.
 */
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Localization;

namespace BravoLia.Commons.Models.TypeLists
{
    public class HeartRateZone
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
    }


    public class HeartRateZonesList : List<HeartRateZone>
    {
        public const int ZONE1_WARMUP = 1;
        public const int ZONE2_BURNINGFAT = 2;
        public const int ZONE3_AEROBIC = 3;
        public const int ZONE4_ANAEROBIC = 4;
        public const int ZONE5_MAXIMUM = 5;
        private static HeartRateZonesList _instance;

        /// <summary>
        /// Built on first read and cached. Unlike FitnessActivityType.Types it has no setter, so
        /// the cached list is never rebuilt and its display names stay as first fetched.
        /// </summary>
        public static HeartRateZonesList Instance
        {
            get
            {
                if (_instance == null)
                {
                    TextLoader.Instance.LoadJsonFromResource("TypeLists.json", "TypeLists");
                    MvxLanguageBinder TypeLists = new MvxLanguageBinder("BravoLia.Commons.Resources", "TypeLists");
                    _instance = new HeartRateZonesList();
                    _instance.Add(new HeartRateZone
                    {
                        ID = ZONE1_WARMUP, Name = "zone 1 warmup",
                        DisplayName = TypeLists.GetText("String_Zone1")
                    });
                    _instance.Add(new HeartRateZone
                    {
                        ID = ZONE2_BURNINGFAT, Name = "zone 2 fat",
                        DisplayName = TypeLists.GetText("String_Zone2")
                    });
                    _instance.Add(new HeartRateZone
                        {ID = ZONE3_AEROBIC, Name = "zone 3 aerobic", DisplayName = TypeLists.GetText("String_Zone3")});
                    _instance.Add(new HeartRateZone
                    {
                        ID = ZONE4_ANAEROBIC, Name = "zone 4 anaerobic",
                        DisplayName = TypeLists.GetText("String_Zone4")
                    });
                    _instance.Add(new HeartRateZone
                    {
                        ID = ZONE5_MAXIMUM, Name = "zone 5 max", DisplayName = TypeLists.GetText("String_Zone5")
                    });
                }

                return _instance;
            }
        }

        /// <summary>
        /// Each zone's upper bound is inclusive. With thresholds 120, 140 and 160 and a max of 180,
        /// a reading of 120 gives zone 1, 121 gives zone 2, 160 gives zone 3, 180 gives zone 4, and
        /// anything above 180 gives zone 5. A null reading returns null. Branches are tried in
        /// order, so if the thresholds are not ascending, the first satisfied test wins.
        /// </summary>
        public static HeartRateZone GetZone(int? current, int HRZone_Threshold1, int HRZone_Threshold2,
            int HRZone_Threshold3, int HRmax)
        {
            if (current != null)
            {
                if (current <= HRZone_Threshold1)
                {
                    return Instance.Where(a => a.ID == ZONE1_WARMUP).FirstOrDefault();
                }
                else if (current > HRZone_Threshold1 && current <= HRZone_Threshold2)
                {
                    return Instance.Where(a => a.ID == ZONE2_BURNINGFAT).FirstOrDefault();
                }
                else if (current > HRZone_Threshold2 && current <= HRZone_Threshold3)
                {
                    return Instance.Where(a => a.ID == ZONE3_AEROBIC).FirstOrDefault();
                }
                else if (current > HRZone_Threshold3 && current <= HRmax)
                {
                    return Instance.Where(a => a.ID == ZONE4_ANAEROBIC).FirstOrDefault();
                }
                // Reached for readings above HRmax, or when out-of-order thresholds leave a
                // reading unclaimed by the earlier tests.
                return Instance.Where(a => a.ID == ZONE5_MAXIMUM).FirstOrDefault();
            }
            return null;
        }
    }
}

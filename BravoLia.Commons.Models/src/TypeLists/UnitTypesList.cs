/*
 * Defines a distance unit system, European or US, with a default taken from the culture, and one
 * shared list of both choices with localized descriptions. The list is built once when the type is
 * initialized. It loads the TypeLists text, then adds the European entry followed by the US entry,
 * each with distance text from Utilities.Converters.
 */
using System.Collections.Generic;
using System.Globalization;

namespace BravoLia.Commons.Models.TypeLists
{
    public class UnitType
    {
        public enum UnitsTypeEnum
        {
            UNIT_EUROPE = 1,
            UNIT_US = 2
        }

        public int id { get; set; }
        public string Description { get; set; }
        public string DistanceUnitText { get; set; }

        public override string ToString()
        {
            return Description;
        }

        /// <summary>
        /// Uses the same four culture names as UnitTypeWeight.GetDefaultUnitWeight, so the two
        /// defaults agree. For example, en-GB gives UNIT_US and pounds, and de-DE gives UNIT_EUROPE
        /// and kilograms. A failure also falls back to UNIT_US.
        /// </summary>
        public static UnitsTypeEnum GetDefaultUnit()
        {
            try
            {
                var region = CultureInfo.CurrentCulture.Name;
                switch (region)
                {
                    case "en-US":
                    case "en-CA":
                    case "en-GB":
                    case "en-BZ":
                        return UnitsTypeEnum.UNIT_US;

                    default:
                        return UnitsTypeEnum.UNIT_EUROPE;
                }
            }
            catch
            {
                return UnitsTypeEnum.UNIT_US;
            }
        }
    }

    public class UnitTypesList : List<UnitType>
    {
        /// <summary>
        /// Private, so Instance is the only list; each id holds its enum value cast to int, 1 for
        /// European and 2 for US.
        /// </summary>
        private UnitTypesList()
        {
            TextLoader.Instance.LoadJsonFromResource("TypeLists.json", "TypeLists");
            MvvmCross.Localization.MvxLanguageBinder local = new MvvmCross.Localization.MvxLanguageBinder("BravoLia.Commons.Resources", "TypeLists");

            this.Add(new UnitType() { id = (int)UnitType.UnitsTypeEnum.UNIT_EUROPE, Description = local.GetText("String_European"), DistanceUnitText = Utilities.Converters.Unit_ToDistanceString(UnitType.UnitsTypeEnum.UNIT_EUROPE) });
            this.Add(new UnitType() { id = (int)UnitType.UnitsTypeEnum.UNIT_US, Description = local.GetText("String_US"), DistanceUnitText = Utilities.Converters.Unit_ToDistanceString(UnitType.UnitsTypeEnum.UNIT_US) });
        }

        /// <summary>
        /// Built by the static initializer at type initialization, not behind a null check on first
        /// read as the other lists here are.
        /// </summary>
        public static UnitTypesList Instance { get; } = new UnitTypesList();
    }
}

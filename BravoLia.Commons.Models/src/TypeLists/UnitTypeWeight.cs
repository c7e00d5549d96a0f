/*
 * Describes a weight unit choice of kilograms or pounds and picks a default from the current
 * culture name.
 */
using System.Globalization;

namespace BravoLia.Commons.Models.TypeLists
{
    public class UnitTypeWeight
    {
        public enum UnitWeightTypeEnum
        {
            UNITS_KG = 1,
            UNITS_LB = 2
        }
        public const string WEIGHTUNITS_KG = "Kg";
        public const string WEIGHTUNITS_LB = "lb";

        public UnitWeightTypeEnum Type { get; set; }
        public string Description { get; set; }
        public string WeightUnitText { get; set; }

        public override string ToString()
        {
            return Description;
        }

        /// <summary>
        /// Matches CultureInfo.CurrentCulture.Name exactly, so en-US, en-CA, en-GB and en-BZ give
        /// UNITS_LB. Any other name, for example fr-FR, en-AU or the neutral "en", gives UNITS_KG.
        /// An exception while reading the culture also gives UNITS_LB.
        /// </summary>
        public static UnitWeightTypeEnum GetDefaultUnitWeight()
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
                        return UnitWeightTypeEnum.UNITS_LB;

                    default:
                        return UnitWeightTypeEnum.UNITS_KG;
                }
            }
            catch
            {
                return UnitWeightTypeEnum.UNITS_LB;
            }
        }
    }
}

/*
 * Holds the one fixed list of weight units, kilograms then pounds. It is built once at type
 * initialization from constant text with no resource lookup, so each entry's Description and
 * WeightUnitText are the same string.
 */
using System.Collections.Generic;

namespace BravoLia.Commons.Models.TypeLists
{
    public class UnitWeightTypesList : List<UnitTypeWeight>
    {

        private UnitWeightTypesList()
        {
            this.Add(new UnitTypeWeight() { Type = UnitTypeWeight.UnitWeightTypeEnum.UNITS_KG, Description = UnitTypeWeight.WEIGHTUNITS_KG, WeightUnitText = UnitTypeWeight.WEIGHTUNITS_KG});
            this.Add(new UnitTypeWeight() { Type = UnitTypeWeight.UnitWeightTypeEnum.UNITS_LB, Description = UnitTypeWeight.WEIGHTUNITS_LB, WeightUnitText = UnitTypeWeight.WEIGHTUNITS_LB });
        }

        public static UnitWeightTypesList Instance { get; } = new UnitWeightTypesList();
    }
}

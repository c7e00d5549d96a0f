/*
 * Supplies a fixed list of five fitness equipment kinds, each with a numeric id, an internal name
 * and a display text. The list is built lazily on first read of Equipments: localized texts are
 * loaded from a JSON resource and looked up by key through an MvvmCross language binder. The two
 * lookup methods search this shared list and fall back to its first entry when nothing matches.
 */
using MvvmCross.Localization;
using System.Linq;

namespace BravoLia.Commons.Models.TypeLists
{
    public class EquipmentType
    {
        public short Id { get; set; }

        public string InternalName { get; set; }

        /// <summary>
        /// Filled from the text key named like the matching constant (for example
        /// "EQUIPMENT_TREADMILL"); ToString returns it, so bound lists show this text.
        /// </summary>
        public string TraslatedName { get; set; }

        public const string EQUIPMENT_NONE = "None";
        public const string EQUIPMENT_TREADMILL = "Treadmill";
        public const string EQUIPMENT_STATIONARYBIKE = "Stationary Bike";
        public const string EQUIPMENT_ELLIPTICAL = "Elliptical";
        public const string EQUIPMENT_ROWMACHINE = "Row Machine";

        /// <summary>
        /// These are ints but are assigned to the short Id; the compiler accepts this because each
        /// constant fits in a short.
        /// </summary>
        public const int EQUIPMENTID_NONE = 0;
        public const int EQUIPMENTID_TREADMILL = 1;
        public const int EQUIPMENTID_STATIONARYBIKE = 2;
        public const int EQUIPMENTID_ELLIPTICAL = 3;
        public const int EQUIPMENTID_ROWMACHINE = 4;

        private static EquipmentType[] _equipments;

        public override string ToString()
        {
            return TraslatedName;
        }

        public static EquipmentType[] Equipments
        {
            get
            {
                // Built only on the first read; assigning null through the setter makes the next
                // read build it again.
                if (_equipments == null)
                {
                    // The FitnessActivityTypes texts are loaded before the binder is asked for any
                    // key.
                    TextLoader.Instance.LoadJsonFromResource("FitnessActivityTypes.json", "FitnessActivityTypes");
                    var _lb = new MvxLanguageBinder("BravoLia.Commons.Resources", "FitnessActivityTypes");

                    _equipments = new EquipmentType[]
                    {
                        new EquipmentType() { Id = EQUIPMENTID_NONE, InternalName = EQUIPMENT_NONE, TraslatedName = _lb.GetText("EQUIPMENT_NONE") },
                        new EquipmentType() { Id = EQUIPMENTID_TREADMILL, InternalName = EQUIPMENT_TREADMILL, TraslatedName = _lb.GetText("EQUIPMENT_TREADMILL") },
                        new EquipmentType() { Id = EQUIPMENTID_STATIONARYBIKE, InternalName = EQUIPMENT_STATIONARYBIKE, TraslatedName = _lb.GetText("EQUIPMENT_STATIONARYBIKE") },
                        new EquipmentType() { Id = EQUIPMENTID_ELLIPTICAL, InternalName = EQUIPMENT_ELLIPTICAL, TraslatedName = _lb.GetText("EQUIPMENT_ELLIPTICAL") },
                        new EquipmentType() { Id = EQUIPMENTID_ROWMACHINE, InternalName = EQUIPMENT_ROWMACHINE, TraslatedName = _lb.GetText("EQUIPMENT_ROWMACHINE") },
                    };
                }

                return _equipments;
            }
            // Replaces the shared list; the lookups then search the new array and fall back to its
            // first element, so an empty array makes them throw.
            set { _equipments = value; }
        }

        public static EquipmentType GetEquipmentTypeByInternalName(string internalName)
        {
            // Comparison is exact and case-sensitive; an unknown or null name falls back to
            // element 0, which in the built list is None.
            var eq = Equipments.Where(a => a.InternalName == internalName).FirstOrDefault();
            if (eq != null)
                return eq;
            return Equipments[0];
        }

        public static EquipmentType GetEquipmentTypeById(int id)
        {
            // For example, id 9 matches nothing and returns element 0, the None entry in the built
            // list.
            var eq = Equipments.Where(a => a.Id == id).FirstOrDefault();
            if (eq != null)
                return eq;
            return Equipments[0];
        }
    }
}

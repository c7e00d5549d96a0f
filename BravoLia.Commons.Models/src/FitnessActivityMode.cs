/*
 * Provides the two activity modes, outdoor and indoor, as a lazily built static array whose
 * display names come from the localized FitnessActivityTypes texts. Lookups by internal name, by
 * id or by an outdoor flag search that array. When nothing matches, they fall back to its first
 * element.
 */
using MvvmCross.Localization;
using System.Linq;

namespace BravoLia.Commons.Models
{
    public class FitnessActivityMode
    {
        /// <summary>
        /// Cached array. It stays null until Instance is first read, and assigning null through the
        /// setter makes the next read rebuild it.
        /// </summary>
        private static FitnessActivityMode[] _instance;

        public const string MODE_INDOOR = "Indoor";
        public const string MODE_OUTDOOR = "Outdoor";

        public const int MODE_INDOOR_ID = 1;
        public const int MODE_OUTDOOR_ID = 0;

        public short Id { get; set; }


        public string InternalName { get; set; }

        public string TraslatedName { get; set; }

        public override string ToString()
        {
            return TraslatedName;
        }

        /// <summary>
        /// Equality is decided by Id alone, so two modes with different names but the same Id
        /// compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is FitnessActivityMode && ((FitnessActivityMode)obj).Id == this.Id)
                return true;
            return false;
        }

        public static FitnessActivityMode[] Instance
        {

            get
            {
                if (_instance == null)
                {
                    // The text resource must be loaded before the binder below reads texts from
                    // it.
                    TextLoader.Instance.LoadJsonFromResource("FitnessActivityTypes.json", "FitnessActivityTypes");
                    var myText = new MvxLanguageBinder("BravoLia.Commons.Resources", "FitnessActivityTypes");

                    // Outdoor is placed first, so it is the Instance[0] fallback returned by the
                    // lookups below.
                    _instance = new FitnessActivityMode[]
                    {
                        new FitnessActivityMode(){Id = MODE_OUTDOOR_ID,InternalName=MODE_OUTDOOR,TraslatedName=myText.GetText("Mode_Outdoor")},
                        new FitnessActivityMode(){Id = MODE_INDOOR_ID,InternalName=MODE_INDOOR,TraslatedName=myText.GetText("Mode_Indoor")}
                    };
                }

                return _instance;
            }

            set
            {
                _instance = value;
            }

        }

        public static FitnessActivityMode GetByInternalName(string internalName)
        {
            return Instance.Where(a => a.InternalName == internalName).FirstOrDefault() ?? Instance[0];
        }

        public static FitnessActivityMode GetById(int id)
        {
            return  Instance.Where(a => a.Id == id).FirstOrDefault() ?? Instance[0];
        }

        public static FitnessActivityMode GetByIsOutdoor(bool isOutdoor)
        {
            if (isOutdoor)
                return GetByInternalName(MODE_OUTDOOR);
            return GetByInternalName(MODE_INDOOR);
        }

    }
}

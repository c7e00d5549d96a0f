/*
 * Builds and caches a fixed table of fitness activity kinds. Each kind pairs a numeric Id and an
 * English InternalName with a flag for whether distance is tracked, a motion figure (pace, speed
 * or none), and two localized display strings. The static Types getter fills the table on first
 * read: it loads a localization resource and pulls each entry's texts through an
 * MvxLanguageBinder, then returns the same array on later reads. GetTypeByInternalName and
 * GetTypeById search that array and fall back to its first entry when nothing matches, so while
 * the table is non-empty a caller gets an object back rather than null. The public constants are
 * the names and Ids the table is built from.
 */
using System.Linq;
using MvvmCross.Localization;

namespace BravoLia.Commons.Models.TypeLists
{
    /// <summary>
    /// Each instance is a plain mutable record. The only shared state is the static cached array,
    /// so editing a property on an entry taken from Types changes it for every caller holding that
    /// array.
    /// </summary>
    public class FitnessActivityType
    {
        /// <summary>
        /// Returns the localized name captured when Types was built, not InternalName. For an
        /// instance created directly without setting TraslatedName, it returns null.
        /// </summary>
        public override string ToString()
        {
            return TraslatedName;
        }

        /// <summary>
        /// Stored as short while the TYPEID_ constants are int. The object initializers compile
        /// only because each constant fits the short range (-32768 to 32767), and GetTypeById
        /// widens Id back to int to compare.
        /// </summary>
        public short Id { get; set; }

        /// <summary>
        /// Lazily built shared table that the setter replaces wholesale. Assigning null makes the
        /// next read rebuild the built-in list and fetch its texts again. Assigning an empty array
        /// makes both lookup fallbacks throw on Types[0].
        /// </summary>
        public static FitnessActivityType[] Types
        {
            get
            {
                // Only the first read, or the first read after Types was set to null, pays for
                // loading the resource and fetching 62 strings (two per entry for 31 entries).
                // Later reads return the cached array untouched.
                if (_types == null)
                {
                    // Runs before the binder is created and before any GetText call, so the texts
                    // are requested only after the loader has been asked to read
                    // FitnessActivityTypes.json. The same "FitnessActivityTypes" name is passed
                    // here and as the binder's type key.
                    TextLoader.Instance.LoadJsonFromResource("FitnessActivityTypes.json", "FitnessActivityTypes");
                    // The binder looks up texts under the "BravoLia.Commons.Resources" namespace
                    // and "FitnessActivityTypes" type key, and it lives only for this build. Each
                    // entry keeps the strings it got at that moment, so a later language change
                    // does not reach the cached entries until Types is reset to null.
                    MvxLanguageBinder FitnessActivityTypes = new MvxLanguageBinder("BravoLia.Commons.Resources", "FitnessActivityTypes");

                    // Array order matters because index 0 (running) is the fallback for both
                    // lookups. From yoga onward, index and Id differ: Types[13] is yoga with Id 31
                    // and Types[14] is pilates with Id 13. Code must therefore look entries up by
                    // Id, not by index. The Ids in use are 0 to 28, 30 and 31.
                    _types = new FitnessActivityType[]
                    {
                        new FitnessActivityType
                        {
                            // Translation keys follow the constant's identifier, not its value:
                            // the boxing entry has InternalName "Boxing / MMA" but reads the keys
                            // "TYPE_BOXING" and "TYPE_BOXING_SOCIAL". The first eleven entries,
                            // running to wheelchair, set DistanceMeasure true; running, walking,
                            // hiking and both skiing kinds use pace, and the other six use speed.
                            // Every later entry sets DistanceMeasure false with
                            // MOTION_MEASURE_NONE.
                            Id = TYPEID_RUNNING, InternalName = TYPE_RUNNING, DistanceMeasure = true,
                            MotionMeasure = PreferredMotionMeasureType.MOTION_MEASURE_PACE,
                            TraslatedName = FitnessActivityTypes.GetText("TYPE_RUNNING"),
                            SocialDisplayName = FitnessActivityTypes.GetText("TYPE_RUNNING_SOCIAL")
                        },
                        new FitnessActivityType
                        {
                            Id = TYPEID_CYCLING, InternalName = TYPE_CYCLING, DistanceMeasure = true,
                            MotionMeasure = PreferredMotionMeasureType.MOTION_MEASURE_SPEED,
                            TraslatedName = FitnessActivityTypes.GetText("TYPE_CYCLING"),
                            SocialDisplayName = FitnessActivityTypes.GetText("TYPE_CYCLING_SOCIAL")
                        },
                        new FitnessActivityType
                        {
                            Id = TYPEID_MOUNTAIN_BIKING, DistanceMeasure = true,
                            MotionMeasure = PreferredMotionMeasureType.MOTION_MEASURE_SPEED,
                            InternalName = TYPE_MOUNTAIN_BIKING,
                            TraslatedName = FitnessActivityTypes.GetText("TYPE_MOUNTAIN_BIKING"),
                            SocialDisplayName = FitnessActivityTypes.GetText("TYPE_MOUNTAIN_BIKING_SOCIAL")
                        },
                        new FitnessActivityType
                        {
                            Id = TYPEID_WALKING, DistanceMeasure = true,
                            MotionMeasure = PreferredMotionMeasureType.MOTION_MEASURE_PACE, InternalName = TYPE_WALKING,
                            TraslatedName = FitnessActivityTypes.GetText("TYPE_WALKING"),
                            SocialDisplayName = FitnessActivityTypes.GetText("TYPE_WALKING_SOCIAL")
                        },
                        new FitnessActivityType
                        {
                            Id = TYPEID_HIKING, DistanceMeasure = true,
                            MotionMeasure = PreferredMotionMeasureType.MOTION_MEASURE_PACE, InternalName = TYPE_HIKING,
                            TraslatedName = FitnessActivityTypes.GetText("TYPE_HIKING"),
                            SocialDisplayName = FitnessActivityTypes.GetText("TYPE_HIKING_SOCIAL")
                        },
                        new FitnessActivityType
                        {
                            Id = TYPEID_DOWNHILL_SKIING, DistanceMeasure = true,
                            MotionMeasure = PreferredMotionMeasureType.MOTION_MEASURE_PACE,
                            InternalName = TYPE_DOWNHILL_SKIING,
                            TraslatedName = FitnessActivityTypes.GetText("TYPE_DOWNHILL_SKIING"),
                            SocialDisplayName = FitnessActivityTypes.GetText("TYPE_DOWNHILL_SKIING_SOCIAL")
                        },
                        new FitnessActivityType
                        {
                            Id = TYPEID_CROSSCOUNTRH_SKIING, DistanceMeasure = true,
                            MotionMeasure = PreferredMotionMeasureType.MOTION_MEASURE_PACE,
                            InternalName = TYPE_CROSSCOUNTRH_SKIING,
                            TraslatedName = FitnessActivityTypes.GetText("TYPE_CROSSCOUNTRH_SKIING"),
                            SocialDisplayName = FitnessActivityTypes.GetText("TYPE_CROSSCOUNTRH_SKIING_SOCIAL")
                        },
                        new FitnessActivityType
                        {
                            Id = TYPEID_SNOWBOARDING, DistanceMeasure = true,
                            MotionMeasure = PreferredMotionMeasureType.MOTION_MEASURE_SPEED,
                            InternalName = TYPE_SNOWBOARDING,
                            TraslatedName = FitnessActivityTypes.GetText("TYPE_SNOWBOARDING"),
                            SocialDisplayName = FitnessActivityTypes.GetText("TYPE_SNOWBOARDING_SOCIAL")
                        },
                        new FitnessActivityType
                        {
                            Id = TYPEID_SKATING, DistanceMeasure = true,
                            MotionMeasure = PreferredMotionMeasureType.MOTION_MEASURE_SPEED, InternalName = TYPE_SKATING,
                            TraslatedName = FitnessActivityTypes.GetText("TYPE_SKATING"),
                            SocialDisplayName = FitnessActivityTypes.GetText("TYPE_SKATING_SOCIAL")
                        },
                        new FitnessActivityType
                        {
                            Id = TYPEID_SMIMMING, DistanceMeasure = true,
                            MotionMeasure = PreferredMotionMeasureType.MOTION_MEASURE_SPEED, InternalName = TYPE_SMIMMING,
                            TraslatedName = FitnessActivityTypes.GetText("TYPE_SMIMMING"),
                            SocialDisplayName = FitnessActivityTypes.GetText("TYPE_SMIMMING_SOCIAL")
                        },
                        new FitnessActivityType
                        {
                            Id = TYPEID_WHEELCHAIR, DistanceMeasure = true,
                            MotionMeasure = PreferredMotionMeasureType.MOTION_MEASURE_SPEED,
                            InternalName = TYPE_WHEELCHAIR,
                            TraslatedName = FitnessActivityTypes.GetText("TYPE_WHEELCHAIR"),
                            SocialDisplayName = FitnessActivityTypes.GetText("TYPE_WHEELCHAIR_SOCIAL")
                        },
                        new FitnessActivityType
                        {
                            Id = TYPEID_ROWING, DistanceMeasure = false,
                            MotionMeasure = PreferredMotionMeasureType.MOTION_MEASURE_NONE, InternalName = TYPE_ROWING,
                            TraslatedName = FitnessActivityTypes.GetText("TYPE_ROWING"),
                            SocialDisplayName = FitnessActivityTypes.GetText("TYPE_ROWING_SOCIAL")
                        },
                        new FitnessActivityType
                        {
                            Id = TYPEID_ELLIPTICAL, DistanceMeasure = false,
                            MotionMeasure = PreferredMotionMeasureType.MOTION_MEASURE_NONE, InternalName = TYPE_ELLIPTICAL,
                            TraslatedName = FitnessActivityTypes.GetText("TYPE_ELLIPTICAL"),
                            SocialDisplayName = FitnessActivityTypes.GetText("TYPE_ELLIPTICAL_SOCIAL")
                        },
                        new FitnessActivityType
                        {
                            Id = TYPEID_YOGA, DistanceMeasure = false,
                            MotionMeasure = PreferredMotionMeasureType.MOTION_MEASURE_NONE, InternalName = TYPE_YOGA,
                            TraslatedName = FitnessActivityTypes.GetText("TYPE_YOGA"),
                            SocialDisplayName = FitnessActivityTypes.GetText("TYPE_YOGA_SOCIAL")
                        },
                        new FitnessActivityType
                        {
                            Id = TYPEID_PILATES, DistanceMeasure = false,
                            MotionMeasure = PreferredMotionMeasureType.MOTION_MEASURE_NONE, InternalName = TYPE_PILATES,
                            TraslatedName = FitnessActivityTypes.GetText("TYPE_PILATES"),
                            SocialDisplayName = FitnessActivityTypes.GetText("TYPE_PILATES_SOCIAL")
                        },
                        new FitnessActivityType
                        {
                            Id = TYPEID_CROSSFIT, DistanceMeasure = false,
                            MotionMeasure = PreferredMotionMeasureType.MOTION_MEASURE_NONE, InternalName = TYPE_CROSSFIT,
                            TraslatedName = FitnessActivityTypes.GetText("TYPE_CROSSFIT"),
                            SocialDisplayName = FitnessActivityTypes.GetText("TYPE_CROSSFIT_SOCIAL")
                        },
                        new FitnessActivityType
                        {
                            Id = TYPEID_SPINNING, DistanceMeasure = false,
                            MotionMeasure = PreferredMotionMeasureType.MOTION_MEASURE_NONE, InternalName = TYPE_SPINNING,
                            TraslatedName = FitnessActivityTypes.GetText("TYPE_SPINNING"),
                            SocialDisplayName = FitnessActivityTypes.GetText("TYPE_SPINNING_SOCIAL")
                        },
                        new FitnessActivityType
                        {
                            Id = TYPEID_ZUMBA, DistanceMeasure = false,
                            MotionMeasure = PreferredMotionMeasureType.MOTION_MEASURE_NONE, InternalName = TYPE_ZUMBA,
                            TraslatedName = FitnessActivityTypes.GetText("TYPE_ZUMBA"),
                            SocialDisplayName = FitnessActivityTypes.GetText("TYPE_ZUMBA_SOCIAL")
                        },
                        new FitnessActivityType
                        {
                            Id = TYPEID_BARRE, DistanceMeasure = false,
                            MotionMeasure = PreferredMotionMeasureType.MOTION_MEASURE_NONE, InternalName = TYPE_BARRE,
                            TraslatedName = FitnessActivityTypes.GetText("TYPE_BARRE"),
                            SocialDisplayName = FitnessActivityTypes.GetText("TYPE_BARRE_SOCIAL")
                        },
                        new FitnessActivityType
                        {
                            Id = TYPEID_GROUP_WORKKOUT, DistanceMeasure = false,
                            MotionMeasure = PreferredMotionMeasureType.MOTION_MEASURE_NONE,
                            InternalName = TYPE_GROUP_WORKKOUT,
                            TraslatedName = FitnessActivityTypes.GetText("TYPE_GROUP_WORKKOUT"),
                            SocialDisplayName = FitnessActivityTypes.GetText("TYPE_GROUP_WORKKOUT_SOCIAL")
                        },
                        new FitnessActivityType
                        {
                            Id = TYPEID_DANCE, DistanceMeasure = false,
                            MotionMeasure = PreferredMotionMeasureType.MOTION_MEASURE_NONE, InternalName = TYPE_DANCE,
                            TraslatedName = FitnessActivityTypes.GetText("TYPE_DANCE"),
                            SocialDisplayName = FitnessActivityTypes.GetText("TYPE_DANCE_SOCIAL")
                        },
                        new FitnessActivityType
                        {
                            Id = TYPEID_BOOTCAMP, DistanceMeasure = false,
                            MotionMeasure = PreferredMotionMeasureType.MOTION_MEASURE_NONE, InternalName = TYPE_BOOTCAMP,
                            TraslatedName = FitnessActivityTypes.GetText("TYPE_BOOTCAMP"),
                            SocialDisplayName = FitnessActivityTypes.GetText("TYPE_BOOTCAMP_SOCIAL")
                        },
                        new FitnessActivityType
                        {
                            Id = TYPEID_BOXING, DistanceMeasure = false,
                            MotionMeasure = PreferredMotionMeasureType.MOTION_MEASURE_NONE, InternalName = TYPE_BOXING,
                            TraslatedName = FitnessActivityTypes.GetText("TYPE_BOXING"),
                            SocialDisplayName = FitnessActivityTypes.GetText("TYPE_BOXING_SOCIAL")
                        },
                        new FitnessActivityType
                        {
                            Id = TYPEID_MEDITATION, DistanceMeasure = false,
                            MotionMeasure = PreferredMotionMeasureType.MOTION_MEASURE_NONE, InternalName = TYPE_MEDITATION,
                            TraslatedName = FitnessActivityTypes.GetText("TYPE_MEDITATION"),
                            SocialDisplayName = FitnessActivityTypes.GetText("TYPE_MEDITATION_SOCIAL")
                        },
                        new FitnessActivityType
                        {
                            Id = TYPEID_STRENGTH_TRAINING, DistanceMeasure = false,
                            MotionMeasure = PreferredMotionMeasureType.MOTION_MEASURE_NONE,
                            InternalName = TYPE_STRENGTH_TRAINING,
                            TraslatedName = FitnessActivityTypes.GetText("TYPE_STRENGTH_TRAINING"),
                            SocialDisplayName = FitnessActivityTypes.GetText("TYPE_STRENGTH_TRAINING_SOCIAL")
                        },
                        new FitnessActivityType
                        {
                            Id = TYPEID_CIRCUIT_TRAINING, DistanceMeasure = false,
                            MotionMeasure = PreferredMotionMeasureType.MOTION_MEASURE_NONE,
                            InternalName = TYPE_CIRCUIT_TRAINING,
                            TraslatedName = FitnessActivityTypes.GetText("TYPE_CIRCUIT_TRAINING"),
                            SocialDisplayName = FitnessActivityTypes.GetText("TYPE_CIRCUIT_TRAINING_SOCIAL")
                        },
                        new FitnessActivityType
                        {
                            Id = TYPEID_CORE_STRENGTHENING, DistanceMeasure = false,
                            MotionMeasure = PreferredMotionMeasureType.MOTION_MEASURE_NONE,
                            InternalName = TYPE_CORE_STRENGTHENING,
                            TraslatedName = FitnessActivityTypes.GetText("TYPE_CORE_STRENGTHENING"),
                            SocialDisplayName = FitnessActivityTypes.GetText("TYPE_CORE_STRENGTHENING_SOCIAL")
                        },
                        new FitnessActivityType
                        {
                            Id = TYPEID_ARC_TRAINER, DistanceMeasure = false,
                            MotionMeasure = PreferredMotionMeasureType.MOTION_MEASURE_NONE,
                            InternalName = TYPE_ARC_TRAINER,
                            TraslatedName = FitnessActivityTypes.GetText("TYPE_ARC_TRAINER"),
                            SocialDisplayName = FitnessActivityTypes.GetText("TYPE_ARC_TRAINER_SOCIAL")
                        },
                        new FitnessActivityType
                        {
                            Id = TYPEID_STAIRMASTER, DistanceMeasure = false,
                            MotionMeasure = PreferredMotionMeasureType.MOTION_MEASURE_NONE,
                            InternalName = TYPE_STAIRMASTER,
                            TraslatedName = FitnessActivityTypes.GetText("TYPE_STAIRMASTER"),
                            SocialDisplayName = FitnessActivityTypes.GetText("TYPE_STAIRMASTER_SOCIAL")
                        },
                        new FitnessActivityType
                        {
                            Id = TYPEID_SPORTS, DistanceMeasure = false,
                            MotionMeasure = PreferredMotionMeasureType.MOTION_MEASURE_NONE, InternalName = TYPE_SPORTS,
                            TraslatedName = FitnessActivityTypes.GetText("TYPE_SPORTS"),
                            SocialDisplayName = FitnessActivityTypes.GetText("TYPE_SPORTS_SOCIAL")
                        },
                        new FitnessActivityType
                        {
                            Id = TYPEID_OTHER, DistanceMeasure = false,
                            MotionMeasure = PreferredMotionMeasureType.MOTION_MEASURE_NONE, InternalName = TYPE_OTHER,
                            TraslatedName = FitnessActivityTypes.GetText("TYPE_OTHER"),
                            SocialDisplayName = FitnessActivityTypes.GetText("TYPE_OTHER_SOCIAL")
                        }
                    };
                }
                // Returns the shared array itself, not a copy, so a caller writing into an element
                // slot changes what both lookups see.
                return _types;
            }
            set { _types = value; }
        }

        /// <summary>
        /// Searches linearly using exact, case-sensitive string equality on InternalName and
        /// returns the first match in array order. For example, "Running" finds index 0, while
        /// "running", a translated name or null finds nothing and falls back to Types[0].
        /// </summary>
        public static FitnessActivityType GetTypeByInternalName(string name)
        {
            // Reading Types here can trigger the one-time table build, including its resource
            // load.
            FitnessActivityType result = Types.Where(a => a.InternalName == name).FirstOrDefault();
            if (result != null)
            {
                return result;
            }
            else
            {
                // Unknown names are not reported and silently map to the first entry, which is
                // running in the built-in table. A caller can only tell a miss from a real running
                // match by comparing InternalName afterwards.
                return Types[0];
            }
        }

        /// <summary>
        /// Uses the same linear search and fallback, keyed on Id. The short Id is widened to int
        /// for the comparison, so an id outside short range such as 40000 never matches and yields
        /// Types[0]. Example: GetTypeById(31) returns yoga at index 13.
        /// </summary>
        public static FitnessActivityType GetTypeById(int id)
        {
            FitnessActivityType result = Types.Where(a => a.Id == id).FirstOrDefault();
            if (result != null)
            {
                return result;
            }
            else
            {
                // The fallback returns whatever element sits at index 0, not the entry with Id 0.
                // If Types has been replaced with an array in another order, the fallback follows
                // that order.
                return Types[0];
            }
        }

        /// <summary>
        /// Second localized text per entry, read from the key with the _SOCIAL suffix when the
        /// table is built.
        /// </summary>
        public string SocialDisplayName { get; set; }
        /// <summary>
        /// In the built-in table, this is true only for the eleven entries from running to
        /// wheelchair.
        /// </summary>
        public bool DistanceMeasure { get; set; }
        /// <summary>
        /// Pace, speed or none per entry. In the built-in table, every entry with DistanceMeasure
        /// false has MOTION_MEASURE_NONE.
        /// </summary>
        public PreferredMotionMeasureType MotionMeasure { get; set; }
        /// <summary>
        /// Backing store for Types. Null means the table is not built yet, which is exactly what
        /// the getter tests.
        /// </summary>
        private static FitnessActivityType[] _types = null;

        /// <summary>
        /// Fixed, untranslated name taken from the TYPE_ constants. It is the only key
        /// GetTypeByInternalName matches against.
        /// </summary>
        public string InternalName { get; set; }

        /// <summary>
        /// As const, these strings are copied into any assembly that references them at compile
        /// time, so changing one requires rebuilding those assemblies. Changing a value also
        /// changes which strings GetTypeByInternalName accepts.
        /// </summary>
        public const string TYPE_RUNNING = "Running";

        public const string TYPE_CYCLING = "Cycling";

        public const string TYPE_MOUNTAIN_BIKING = "Mountain Biking";

        public const string TYPE_WALKING = "Walking";

        public const string TYPE_HIKING = "Hiking";

        public const string TYPE_DOWNHILL_SKIING = "Downhill Skiing";

        public const string TYPE_CROSSCOUNTRH_SKIING = "Cross-Country Skiing";

        public const string TYPE_SNOWBOARDING = "Snowboarding";

        public const string TYPE_SKATING = "Skating";

        public const string TYPE_SMIMMING = "Swimming";

        public const string TYPE_WHEELCHAIR = "Wheelchair";

        public const string TYPE_ROWING = "Rowing";

        public const string TYPE_ELLIPTICAL = "Elliptical";

        public const string TYPE_YOGA = "Yoga";

        public const string TYPE_PILATES = "Pilates";

        public const string TYPE_CROSSFIT = "CrossFit";

        public const string TYPE_SPINNING = "Spinning";

        public const string TYPE_ZUMBA = "Zumba";

        public const string TYPE_BARRE = "Barre";

        public const string TYPE_GROUP_WORKKOUT = "Group Workout";

        public const string TYPE_DANCE = "Dance";

        public const string TYPE_BOOTCAMP = "Bootcamp";

        public const string TYPE_BOXING = "Boxing / MMA";

        public const string TYPE_MEDITATION = "Meditation";

        public const string TYPE_STRENGTH_TRAINING = "Strength Training";

        public const string TYPE_CIRCUIT_TRAINING = "Circuit Training";

        public const string TYPE_CORE_STRENGTHENING = "Core Strengthening";

        public const string TYPE_ARC_TRAINER = "Arc Trainer";

        public const string TYPE_STAIRMASTER = "Stairmaster / Stepwell";

        public const string TYPE_SPORTS = "Sports";

        public const string TYPE_NORDIC_WALKING = "Nordic Walking";

        public const string TYPE_OTHER = "Other";

        /// <summary>
        /// As const ints, these Id constants are likewise baked into referencing code. They must
        /// fit in short because Id is short, and they need not follow table order.
        /// </summary>
        public const int TYPEID_RUNNING = 0;

        public const int TYPEID_CYCLING = 1;

        public const int TYPEID_MOUNTAIN_BIKING = 2;

        public const int TYPEID_WALKING = 3;

        public const int TYPEID_HIKING = 4;

        public const int TYPEID_DOWNHILL_SKIING = 5;

        public const int TYPEID_CROSSCOUNTRH_SKIING = 6;

        public const int TYPEID_SNOWBOARDING = 7;

        public const int TYPEID_SKATING = 8;

        public const int TYPEID_SMIMMING = 9;

        public const int TYPEID_WHEELCHAIR = 10;

        public const int TYPEID_ROWING = 11;

        public const int TYPEID_ELLIPTICAL = 12;

        /// <summary>
        /// Out of sequence: yoga's Id is 31 while its neighbours in the table are 12 and 13, so Id
        /// order and array order differ from this entry on.
        /// </summary>
        public const int TYPEID_YOGA = 31;

        public const int TYPEID_PILATES = 13;

        public const int TYPEID_CROSSFIT = 14;

        public const int TYPEID_SPINNING = 15;

        public const int TYPEID_ZUMBA = 16;

        public const int TYPEID_BARRE = 17;

        public const int TYPEID_GROUP_WORKKOUT = 18;

        public const int TYPEID_DANCE = 19;

        public const int TYPEID_BOOTCAMP = 20;

        public const int TYPEID_BOXING = 21;

        public const int TYPEID_MEDITATION = 22;

        public const int TYPEID_STRENGTH_TRAINING = 23;

        public const int TYPEID_CIRCUIT_TRAINING = 24;

        public const int TYPEID_CORE_STRENGTHENING = 25;

        public const int TYPEID_ARC_TRAINER = 26;

        public const int TYPEID_STAIRMASTER = 27;

        public const int TYPEID_SPORTS = 28;

        public const int TYPEID_NORDIC_WALKING = 29;

        public const int TYPEID_OTHER = 30;

        /// <summary>
        /// Set from the plain TYPE_ key (no suffix) when the table is built; ToString returns it.
        /// </summary>
        public string TraslatedName { get; set; }

    }
}

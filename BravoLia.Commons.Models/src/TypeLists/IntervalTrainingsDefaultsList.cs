/*
 * Builds five sample interval workouts when they are first requested and keeps them in a static
 * field for every later caller. Each workout gets localized name, description and author text from
 * the TypeLists resource. Each also gets an ordered list of segments that begins with a warmup
 * segment and ends with a cooldown segment. Between those, time-based workouts use segments with
 * Mode 2 and TotalSeconds, and distance-based ones use Mode 1 and TotalMeters. Texts are read
 * once, when the list is built, so they keep the language that was active at that moment.
 */
using System;
using System.Collections.Generic;

namespace BravoLia.Commons.Models.TypeLists
{
    /// <summary>
    /// A list of Workout objects; the Samples property below holds the one preset instance, while
    /// the public constructor makes an ordinary empty list.
    /// </summary>
    public class IntervalTrainingsDefaultsList : List<Workout>
    {
        /// <summary>
        /// Cached result of Samples; it is null until the first read and then stays the same list
        /// object, since nothing in this class resets it.
        /// </summary>
        private static IntervalTrainingsDefaultsList _samples;

        /// <summary>
        /// Creates an empty list with no workouts; Samples uses it and then adds the five presets
        /// itself.
        /// </summary>
        public IntervalTrainingsDefaultsList()
        {
        }

        /// <summary>
        /// Returns the shared preset list and builds it only while _samples is still null. The
        /// result holds workouts with Id 0 to 4 in that order, so each workout's Id equals its
        /// index. Because it is a List, any change a caller makes to it is seen by every later
        /// caller.
        /// </summary>
        public static IntervalTrainingsDefaultsList Samples
        {
            get
            {
                if (_samples == null)
                {
                    // Loads the TypeLists JSON resource before the binder below is created and
                    // queried, the same order every list in this folder follows.
                    TextLoader.Instance.LoadJsonFromResource("TypeLists.json", "TypeLists");
                    // Binder over the TypeLists text set; each GetText call below turns a key into
                    // its localized string.
                    MvvmCross.Localization.MvxLanguageBinder local = new MvvmCross.Localization.MvxLanguageBinder("BravoLia.Commons.Resources", "TypeLists");

                    // Reused for each workout in turn; a new list is created each time, so no two
                    // workouts are given the same segment list object.
                    List<WorkoutSegment> segments;

                    _samples = new IntervalTrainingsDefaultsList();
                    // Workout 0 has one Type 1 segment of 960 seconds and one Type 2 segment of 60
                    // seconds between warmup and cooldown, 1020 seconds in all. The braces that
                    // follow are a plain statement block that groups the segment setup; they are
                    // not part of the object initializer.
                    Workout workout = new Workout() { Id = 0, Name = local.GetText("TRAINING_DAILYMILE_NAME"), Description = local.GetText("TRAINING_DAILYMILE_DESCRIPTION"), Author = local.GetText("TRAINING_DAILYMILE_AUTHOR") };
                    {
                        segments = new List<WorkoutSegment>();
                        workout.Segments = segments;
                        segments.Add(WorkoutSegment.NewWarmupSegment());
                        // Mode 2 segments set TotalSeconds; 1 and 2 are also the keys that
                        // WorkoutModeList labels with String_Distance and String_Time.
                        segments.Add(new WorkoutSegment { Mode = 2, TotalSeconds = 960, Type = 1 });
                        // The Type values 0, 1 and 2 used in these segments are keys that
                        // WorkoutSpeedTypeList labels with TRAINING_SPEED_SLOW,
                        // TRAINING_SPEED_STEADY and TRAINING_SPEED_FAST.
                        segments.Add(new WorkoutSegment { Mode = 2, TotalSeconds = 60, Type = 2 });
                        segments.Add(WorkoutSegment.NewCooldownSegment());
                    }

                    // Workout 1 has thirteen repeats of 120 seconds Type 1 followed by 60 seconds
                    // Type 2. That gives 13 × 180 = 2340 seconds (39 minutes) and 26 segments
                    // between warmup and cooldown, 28 segments in all.
                    Workout workout1 = new Workout() { Id = 1, Name = local.GetText("TRAINING_INTENSE_NAME"), Description = local.GetText("TRAINING_INTENSE_DESCRIPTION"), Author = local.GetText("TRAINING_INTENSE_AUTHOR") };
                    {
                        segments = new List<WorkoutSegment>();
                        workout1.Segments = segments;
                        segments.Add(WorkoutSegment.NewWarmupSegment());
                        segments.Add(new WorkoutSegment { Mode = 2, TotalSeconds = 120, Type = 1 });
                        segments.Add(new WorkoutSegment { Mode = 2, TotalSeconds = 60, Type = 2 });

                        segments.Add(new WorkoutSegment { Mode = 2, TotalSeconds = 120, Type = 1 });
                        segments.Add(new WorkoutSegment { Mode = 2, TotalSeconds = 60, Type = 2 });

                        segments.Add(new WorkoutSegment { Mode = 2, TotalSeconds = 120, Type = 1 });
                        segments.Add(new WorkoutSegment { Mode = 2, TotalSeconds = 60, Type = 2 });

                        segments.Add(new WorkoutSegment { Mode = 2, TotalSeconds = 120, Type = 1 });
                        segments.Add(new WorkoutSegment { Mode = 2, TotalSeconds = 60, Type = 2 });

                        segments.Add(new WorkoutSegment { Mode = 2, TotalSeconds = 120, Type = 1 });
                        segments.Add(new WorkoutSegment { Mode = 2, TotalSeconds = 60, Type = 2 });

                        segments.Add(new WorkoutSegment { Mode = 2, TotalSeconds = 120, Type = 1 });
                        segments.Add(new WorkoutSegment { Mode = 2, TotalSeconds = 60, Type = 2 });

                        segments.Add(new WorkoutSegment { Mode = 2, TotalSeconds = 120, Type = 1 });
                        segments.Add(new WorkoutSegment { Mode = 2, TotalSeconds = 60, Type = 2 });

                        segments.Add(new WorkoutSegment { Mode = 2, TotalSeconds = 120, Type = 1 });
                        segments.Add(new WorkoutSegment { Mode = 2, TotalSeconds = 60, Type = 2 });

                        segments.Add(new WorkoutSegment { Mode = 2, TotalSeconds = 120, Type = 1 });
                        segments.Add(new WorkoutSegment { Mode = 2, TotalSeconds = 60, Type = 2 });

                        segments.Add(new WorkoutSegment { Mode = 2, TotalSeconds = 120, Type = 1 });
                        segments.Add(new WorkoutSegment { Mode = 2, TotalSeconds = 60, Type = 2 });

                        segments.Add(new WorkoutSegment { Mode = 2, TotalSeconds = 120, Type = 1 });
                        segments.Add(new WorkoutSegment { Mode = 2, TotalSeconds = 60, Type = 2 });

                        segments.Add(new WorkoutSegment { Mode = 2, TotalSeconds = 120, Type = 1 });
                        segments.Add(new WorkoutSegment { Mode = 2, TotalSeconds = 60, Type = 2 });

                        segments.Add(new WorkoutSegment { Mode = 2, TotalSeconds = 120, Type = 1 });
                        segments.Add(new WorkoutSegment { Mode = 2, TotalSeconds = 60, Type = 2 });

                        segments.Add(WorkoutSegment.NewCooldownSegment());
                    }

                    // Workout 2 is distance-based: five repeats of an 800 m segment followed by a
                    // 200 m Type 2 segment, so 5 × 1000 = 5000 m between warmup and cooldown.
                    Workout workout2 = new Workout() { Id = 2, Name = local.GetText("TRAINING_5K_NAME"), Description = local.GetText("TRAINING_5K_DESCRIPTION"), Author = local.GetText("TRAINING_5K_AUTHOR") };
                    {
                        segments = new List<WorkoutSegment>();
                        workout2.Segments = segments;
                        segments.Add(WorkoutSegment.NewWarmupSegment());

                        // Mode 1 segments set TotalMeters instead of TotalSeconds; the 800 m
                        // segments here use Type 1 and Type 0 in turn, starting and ending with
                        // Type 1.
                        segments.Add(new WorkoutSegment { Mode = 1, TotalMeters = 800.0, Type = 1 });
                        segments.Add(new WorkoutSegment { Mode = 1, TotalMeters = 200, Type = 2 });

                        segments.Add(new WorkoutSegment { Mode = 1, TotalMeters = 800.0, Type = 0 });
                        segments.Add(new WorkoutSegment { Mode = 1, TotalMeters = 200, Type = 2 });

                        segments.Add(new WorkoutSegment { Mode = 1, TotalMeters = 800.0, Type = 1 });
                        segments.Add(new WorkoutSegment { Mode = 1, TotalMeters = 200, Type = 2 });

                        segments.Add(new WorkoutSegment { Mode = 1, TotalMeters = 800.0, Type = 0 });
                        segments.Add(new WorkoutSegment { Mode = 1, TotalMeters = 200, Type = 2 });

                        segments.Add(new WorkoutSegment { Mode = 1, TotalMeters = 800.0, Type = 1 });
                        segments.Add(new WorkoutSegment { Mode = 1, TotalMeters = 200, Type = 2 });

                        segments.Add(WorkoutSegment.NewCooldownSegment());
                    }

                    // Workout 3 has ten repeats of 800 m plus a 200 m Type 2 segment, so 10 × 1000
                    // = 10000 m and 20 segments between warmup and cooldown.
                    Workout workout3 = new Workout() { Id = 3, Name = local.GetText("TRAINING_10K_NAME"), Description = local.GetText("TRAINING_10K_DESCRIPTION"), Author = local.GetText("TRAINING_10K_AUTHOR") };
                    {
                        segments = new List<WorkoutSegment>();
                        workout3.Segments = segments;
                        segments.Add(WorkoutSegment.NewWarmupSegment());

                        segments.Add(new WorkoutSegment { Mode = 1, TotalMeters = 800.0, Type = 1 });
                        segments.Add(new WorkoutSegment { Mode = 1, TotalMeters = 200, Type = 2 });

                        segments.Add(new WorkoutSegment { Mode = 1, TotalMeters = 800.0, Type = 0 });
                        segments.Add(new WorkoutSegment { Mode = 1, TotalMeters = 200, Type = 2 });

                        segments.Add(new WorkoutSegment { Mode = 1, TotalMeters = 800.0, Type = 1 });
                        segments.Add(new WorkoutSegment { Mode = 1, TotalMeters = 200, Type = 2 });

                        segments.Add(new WorkoutSegment { Mode = 1, TotalMeters = 800.0, Type = 0 });
                        segments.Add(new WorkoutSegment { Mode = 1, TotalMeters = 200, Type = 2 });

                        segments.Add(new WorkoutSegment { Mode = 1, TotalMeters = 800.0, Type = 1 });
                        segments.Add(new WorkoutSegment { Mode = 1, TotalMeters = 200, Type = 2 });

                        segments.Add(new WorkoutSegment { Mode = 1, TotalMeters = 800.0, Type = 1 });
                        segments.Add(new WorkoutSegment { Mode = 1, TotalMeters = 200, Type = 2 });

                        segments.Add(new WorkoutSegment { Mode = 1, TotalMeters = 800.0, Type = 0 });
                        segments.Add(new WorkoutSegment { Mode = 1, TotalMeters = 200, Type = 2 });

                        segments.Add(new WorkoutSegment { Mode = 1, TotalMeters = 800.0, Type = 1 });
                        segments.Add(new WorkoutSegment { Mode = 1, TotalMeters = 200, Type = 2 });

                        segments.Add(new WorkoutSegment { Mode = 1, TotalMeters = 800.0, Type = 0 });
                        segments.Add(new WorkoutSegment { Mode = 1, TotalMeters = 200, Type = 2 });

                        segments.Add(new WorkoutSegment { Mode = 1, TotalMeters = 800.0, Type = 1 });
                        segments.Add(new WorkoutSegment { Mode = 1, TotalMeters = 200, Type = 2 });

                        segments.Add(WorkoutSegment.NewCooldownSegment());
                    }

                    // Workout 4 has three blocks of 240 s Type 1 plus 60 s Type 2 (900 s), then
                    // twelve blocks of 120 s plus 60 s (2160 s), then one block of 180 s plus 120
                    // s (300 s). That totals 3360 seconds, or 56 minutes, and 32 segments between
                    // warmup and cooldown.
                    Workout workout4 = new Workout() { Id = 4, Name = local.GetText("TRAINING_INTENSE60_NAME"), Description = local.GetText("TRAINING_INTENSE60_DESCRIPTION"), Author = local.GetText("TRAINING_INTENSE60_AUTHOR") };
                    {
                        segments = new List<WorkoutSegment>();
                        workout4.Segments = segments;
                        segments.Add(WorkoutSegment.NewWarmupSegment());
                        segments.Add(new WorkoutSegment { Mode = 2, TotalSeconds = 240, Type = 1 });
                        segments.Add(new WorkoutSegment { Mode = 2, TotalSeconds = 60, Type = 2 });

                        segments.Add(new WorkoutSegment { Mode = 2, TotalSeconds = 240, Type = 1 });
                        segments.Add(new WorkoutSegment { Mode = 2, TotalSeconds = 60, Type = 2 });

                        segments.Add(new WorkoutSegment { Mode = 2, TotalSeconds = 240, Type = 1 });
                        segments.Add(new WorkoutSegment { Mode = 2, TotalSeconds = 60, Type = 2 });

                        // From here the Type 1 segment drops from 240 to 120 seconds, while each
                        // Type 2 segment stays at 60 seconds.
                        segments.Add(new WorkoutSegment { Mode = 2, TotalSeconds = 120, Type = 1 });
                        segments.Add(new WorkoutSegment { Mode = 2, TotalSeconds = 60, Type = 2 });

                        segments.Add(new WorkoutSegment { Mode = 2, TotalSeconds = 120, Type = 1 });
                        segments.Add(new WorkoutSegment { Mode = 2, TotalSeconds = 60, Type = 2 });

                        segments.Add(new WorkoutSegment { Mode = 2, TotalSeconds = 120, Type = 1 });
                        segments.Add(new WorkoutSegment { Mode = 2, TotalSeconds = 60, Type = 2 });

                        segments.Add(new WorkoutSegment { Mode = 2, TotalSeconds = 120, Type = 1 });
                        segments.Add(new WorkoutSegment { Mode = 2, TotalSeconds = 60, Type = 2 });

                        segments.Add(new WorkoutSegment { Mode = 2, TotalSeconds = 120, Type = 1 });
                        segments.Add(new WorkoutSegment { Mode = 2, TotalSeconds = 60, Type = 2 });

                        segments.Add(new WorkoutSegment { Mode = 2, TotalSeconds = 120, Type = 1 });
                        segments.Add(new WorkoutSegment { Mode = 2, TotalSeconds = 60, Type = 2 });

                        segments.Add(new WorkoutSegment { Mode = 2, TotalSeconds = 120, Type = 1 });
                        segments.Add(new WorkoutSegment { Mode = 2, TotalSeconds = 60, Type = 2 });

                        segments.Add(new WorkoutSegment { Mode = 2, TotalSeconds = 120, Type = 1 });
                        segments.Add(new WorkoutSegment { Mode = 2, TotalSeconds = 60, Type = 2 });

                        segments.Add(new WorkoutSegment { Mode = 2, TotalSeconds = 120, Type = 1 });
                        segments.Add(new WorkoutSegment { Mode = 2, TotalSeconds = 60, Type = 2 });

                        segments.Add(new WorkoutSegment { Mode = 2, TotalSeconds = 120, Type = 1 });
                        segments.Add(new WorkoutSegment { Mode = 2, TotalSeconds = 60, Type = 2 });

                        segments.Add(new WorkoutSegment { Mode = 2, TotalSeconds = 120, Type = 1 });
                        segments.Add(new WorkoutSegment { Mode = 2, TotalSeconds = 60, Type = 2 });

                        segments.Add(new WorkoutSegment { Mode = 2, TotalSeconds = 120, Type = 1 });
                        segments.Add(new WorkoutSegment { Mode = 2, TotalSeconds = 60, Type = 2 });

                        // The final block is longer on both sides, 180 seconds Type 1 and 120
                        // seconds Type 2, before the cooldown.
                        segments.Add(new WorkoutSegment { Mode = 2, TotalSeconds = 180, Type = 1 });
                        segments.Add(new WorkoutSegment { Mode = 2, TotalSeconds = 120, Type = 2 });

                        segments.Add(WorkoutSegment.NewCooldownSegment());
                    }


                    // Adding in Id order keeps each Id equal to its list index, from workout at
                    // index 0 to workout4 at index 4.
                    _samples.Add(workout);
                    _samples.Add(workout1);
                    _samples.Add(workout2);
                    _samples.Add(workout3);
                    _samples.Add(workout4);
                }

                // Every later read returns the cached list without reloading text or rebuilding
                // segments.
                return _samples;
            }
        }
    }
}

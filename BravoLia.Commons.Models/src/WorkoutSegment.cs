/*
 * Describes one workout segment, whose length is measured in seconds, meters or calories according
 * to its Mode; Type gives its pace or a warmup/cooldown role. Factory methods build three-minute
 * warmup and cooldown segments, and Clone copies a segment. TypesList and ModesList build
 * localized id/label pairs on first access through TextLoader and keep them in static fields.
 */
using System.Collections.Generic;
using MvvmCross.Localization;
using System;

namespace BravoLia.Commons.Models
{
    /// <summary>
    /// WS.
    /// </summary>
    public class WorkoutSegment
    {
        #region constants
        /// <summary>
        /// Identifier for slow
        /// </summary>
        public const int TYPE_SLOW = 0;
        /// <summary>
        /// Identifier for average
        /// </summary>
        public const int TYPE_AVERAGE = 1;
        /// <summary>
        /// Identifier for fast
        /// </summary>
        public const int TYPE_FAST = 2;
        /// <summary>
        /// Identifier for warmup
        /// </summary>
        public const int TYPE_WARMUP = 3;
        /// <summary>
        /// Identifier for cooldown
        /// </summary>
        public const int TYPE_COOLDOWN = 4;

        /// <summary>
        /// The MODE_DISTANCE
        /// </summary>
        public const int MODE_DISTANCE = 1;
        /// <summary>
        /// The MODE_TIME
        /// </summary>
        public const int MODE_TIME = 2;
        /// <summary>
        /// The MODE_CALORIES
        /// </summary>
        public const int MODE_CALORIES = 3;
        #endregion

        /// <summary>
        /// Both lists are built once and then reused, so their labels keep the language that was
        /// active when they were first read.
        /// </summary>
        private static List<Tuple<int, string>> _types;
        private static List<Tuple<int, string>> _modes;


        /// <summary>
        /// WS Mode.
        /// </summary>
        public int Mode { get; set; }
        /// <summary>
        /// WS type
        /// </summary>
        public int Type { get; set; }
        /// <summary>
        /// WS time duration
        /// </summary>
        public int TotalSeconds { get; set; }
        /// <summary>
        /// WS distance run
        /// </summary>
        public double TotalMeters { get; set; }
        /// <summary>
        /// WS calories
        /// </summary>
        /// <value>The total calories.</value>
        public double TotalCalories { get; set; }

        /// <summary>
        /// Defaults to a 60 second steady segment measured by time; TotalMeters also starts at 500
        /// and TotalCalories at 0.
        /// </summary>
        public WorkoutSegment()
        {
            Mode = MODE_TIME;
            Type = TYPE_AVERAGE;
            TotalSeconds = 60;
            TotalMeters = 500;
        }
        /// <summary>
        /// Gets the WS lenght.
        /// </summary>
        /// <value>The lenght.</value>
        public double Lenght
        {
            get
            {
                double _return = 0;
                // Returns only the field that matches Mode. For example, MODE_DISTANCE with
                // TotalMeters 500 gives 500 regardless of TotalSeconds. Any other Mode value gives
                // 0.
                switch (Mode)
                {
                    case MODE_TIME:
                        _return = this.TotalSeconds;
                        break;
                    case MODE_DISTANCE:
                        _return = this.TotalMeters;
                        break;
                    case MODE_CALORIES:
                        _return = this.TotalCalories;
                        break;
                    default:
                        break;
                }
                return _return;
            }
        }

        public WorkoutSegment Clone()
        {
            // TotalCalories is not copied, so the copy holds 0 calories.
            return new WorkoutSegment
            {

                Mode = this.Mode,
                TotalMeters = this.TotalMeters,
                TotalSeconds = this.TotalSeconds,
                Type = this.Type

            };
        }

        /// <summary>
        /// Creates a new warmup segment
        /// </summary>
        /// <returns>The warmup segment.</returns>
        public static WorkoutSegment NewWarmupSegment()
        {
            // The initializer runs after the constructor, so TotalMeters stays 500 on this
            // segment.
            return new WorkoutSegment { Type = TYPE_WARMUP, TotalSeconds = 180, Mode = WorkoutSegment.MODE_TIME };
        }

        /// <summary>
        /// Creates a new cooldown segment
        /// </summary>
        /// <returns>Tthe cooldown segment.</returns>
        public static WorkoutSegment NewCooldownSegment()
        {
            // Identical to the warmup segment except for Type.
            return new WorkoutSegment { Type = TYPE_COOLDOWN, TotalSeconds = 180, Mode = WorkoutSegment.MODE_TIME };
        }


        public static List<Tuple<int, string>> TypesList
        {

            get
            {
                if (_types == null)
                {
                    // Loads the localized TypeLists texts before the binder reads them.
                    TextLoader.Instance.LoadJsonFromResource("TypeLists.json", "TypeLists");
                    var myText = new MvxLanguageBinder("BravoLia.Commons.Resources", "TypeLists");

                    _types = new List<Tuple<int, string>>();
                    // Only slow, average and fast are listed; warmup and cooldown segments come
                    // from the factory methods instead.
                    _types.Add(new Tuple<int, string>(TYPE_SLOW, myText.GetText("TRAINING_SPEED_SLOW")));
                    _types.Add(new Tuple<int, string>(TYPE_AVERAGE, myText.GetText("TRAINING_SPEED_STEADY")));
                    _types.Add(new Tuple<int, string>(TYPE_FAST, myText.GetText("TRAINING_SPEED_FAST")));
                }

                return _types;

            }

        }

        public static List<Tuple<int, string>> ModesList
        {

            get
            {
                if (_modes == null)
                {
                    // Uses the same resource and key as TypesList, so building both lists loads
                    // the file twice.
                    TextLoader.Instance.LoadJsonFromResource("TypeLists.json", "TypeLists");
                    var myText = new MvxLanguageBinder("BravoLia.Commons.Resources", "TypeLists");

                    _modes = new List<Tuple<int, string>>();
                    // Time is listed before distance; MODE_CALORIES has no entry.
                    _modes.Add(new Tuple<int, string>(MODE_TIME, myText.GetText("String_Time")));
                    _modes.Add(new Tuple<int, string>(MODE_DISTANCE, myText.GetText("String_Distance")));
                }

                return _modes;
            }

        }


    }
}

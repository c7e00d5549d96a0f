/*
 * Builds the selectable audio cue intervals, five by time in minutes and five by distance in the
 * caller's units, with descriptions from the localized TypeLists resource. Each entry keeps the
 * number shown to the user in DisplayValue and a converted number in InternalValue. WhereTypeValue
 * finds an entry again from a type and a display value.
 */
using MvvmCross.Localization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BravoLia.Commons.Models.TypeLists
{
    public class AudioCueFrequencyType
    {
        public enum AudioCueType
        {
            TIME = 0,
            DISTANCE =1 
        }

        MvxLanguageBinder TextSource;

        /// <summary>
        /// Every instance loads the TypeLists JSON resource and creates its own binder, including
        /// each one made by the list. The typed constructor needs this binder for the minutes text.
        /// </summary>
        public AudioCueFrequencyType()
        {
            TextLoader.Instance.LoadJsonFromResource("TypeLists.json", "TypeLists");
            TextSource = new MvxLanguageBinder("BravoLia.Commons.Resources", "TypeLists");
        }

        public AudioCueFrequencyType(AudioCueType type, double value, string distanceUnits="") : this()
        {
            Type = type;

            // Distance values are kept as given, so InternalValue equals DisplayValue. With an
            // empty distanceUnits the description ends in a space.
            if (type == AudioCueType.DISTANCE)
            {
                InternalValue = value;
                DisplayValue = value;
                Description = value.ToString() + " " + distanceUnits;
            }
            else
            {
                DisplayValue = value;
                // Time values arrive in minutes and are stored internally in seconds. For example,
                // 5 gives DisplayValue 5, InternalValue 300 and "5 " followed by the minutes text.
                InternalValue = 60 * value;
                Description = value.ToString() + " "+TextSource.GetText("String_Minutes");               
            }
        }

        public AudioCueType Type { get; set; }
        public double InternalValue { get; set; }
        public double DisplayValue { get; set; }
        public string Description { get; set; }

        public override string ToString() => Description;
    }

    public class AudioCueFrequencyTypeList : List<AudioCueFrequencyType>
    {
        MvxLanguageBinder TextSource;
        public AudioCueFrequencyTypeList(string distanceUnits):base()
        {
            TextLoader.Instance.LoadJsonFromResource("TypeLists.json", "TypeLists");
            TextSource = new MvxLanguageBinder("BravoLia.Commons.Resources", "TypeLists");
            Add(new AudioCueFrequencyType(AudioCueFrequencyType.AudioCueType.TIME, 1,""));
            // The one-minute entry replaces its generated description with a singular text.
            this.Last().Description = TextSource.GetText("String_1Minute");
            Add(new AudioCueFrequencyType(AudioCueFrequencyType.AudioCueType.TIME, 2,""));
            Add(new AudioCueFrequencyType(AudioCueFrequencyType.AudioCueType.TIME, 3,""));
            Add(new AudioCueFrequencyType(AudioCueFrequencyType.AudioCueType.TIME, 5,""));
            Add(new AudioCueFrequencyType(AudioCueFrequencyType.AudioCueType.TIME, 10,""));
            Add(new AudioCueFrequencyType(AudioCueFrequencyType.AudioCueType.DISTANCE, 0.5,distanceUnits));
            Add(new AudioCueFrequencyType(AudioCueFrequencyType.AudioCueType.DISTANCE, 1,distanceUnits));
            Add(new AudioCueFrequencyType(AudioCueFrequencyType.AudioCueType.DISTANCE, 2, distanceUnits));
            Add(new AudioCueFrequencyType(AudioCueFrequencyType.AudioCueType.DISTANCE, 3, distanceUnits));
            Add(new AudioCueFrequencyType(AudioCueFrequencyType.AudioCueType.DISTANCE, 5, distanceUnits));
        }

        public AudioCueFrequencyType WhereTypeValue(AudioCueFrequencyType.AudioCueType type,double displayValue)
        {
            // Matches by exact double equality on DisplayValue, so the value must be one of the
            // listed numbers: 1, 2, 3, 5 or 10 for time and 0.5, 1, 2, 3 or 5 for distance.
            // Returns null when nothing matches.
            return this.Where(a => a.Type == type && a.DisplayValue == displayValue).FirstOrDefault();
        }
    }
}

/*
 * Offers countdown lengths from 0 to 60 seconds in steps of ten as one shared list, with
 * descriptions from the localized TypeLists resource.
 */
using MvvmCross.Localization;
using System.Collections.Generic;

namespace BravoLia.Commons.Models.TypeLists
{
    public class CountDownType
    {
        public int Seconds { get; set; }
        public string Description { get; set; }
        public override string ToString() => Description;
    }

    public class CountDownTypeList : List<CountDownType>
    {
        /// <summary>
        /// Built once by the static initializer when the type is first used. The private
        /// constructor keeps other code from making further lists.
        /// </summary>
        static public CountDownTypeList Instance { get; } = new CountDownTypeList();

        private CountDownTypeList()
        {
            TextLoader.Instance.LoadJsonFromResource("TypeLists.json", "TypeLists");
            var textSource = new MvxLanguageBinder("BravoLia.Commons.Resources", "TypeLists");

            // Seconds 0 is the entry for no countdown, so it gets its own text instead of "0
            // seconds".
            Add(new CountDownType { Seconds = 0, Description = textSource.GetText("String_countdowndisabled") });
            Add(new CountDownType { Seconds = 10, Description = $"{10} {textSource.GetText("String_seconds")}" });
            Add(new CountDownType { Seconds = 20, Description = $"{20} {textSource.GetText("String_seconds")}" });
            Add(new CountDownType { Seconds = 30, Description = $"{30} {textSource.GetText("String_seconds")}" });
            Add(new CountDownType { Seconds = 40, Description = $"{40} {textSource.GetText("String_seconds")}" });
            Add(new CountDownType { Seconds = 50, Description = $"{50} {textSource.GetText("String_seconds")}" });
            Add(new CountDownType { Seconds= 60, Description = $"{60} {textSource.GetText("String_seconds")}" });
        }
    }


}

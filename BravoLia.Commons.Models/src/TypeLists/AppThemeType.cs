/*
 * Supplies the app theme choices, light and dark with IDs 1 and 2, as one lazily built shared list
 * whose descriptions come from the localized TypeLists text resource.
 */
using MvvmCross.Localization;
using System.Collections.Generic;

namespace BravoLia.Commons.Models.TypeLists
{
    public class AppThemeType
    {
        public int ID { get; set; }
        public string Description { get; set; }
        public override string ToString() => Description;
    }

    public class AppThemeTypeList : List<AppThemeType>
    {
        /// <summary>
        /// Stays null until Instance is first read; from then on the same list is returned on every
        /// read.
        /// </summary>
        static AppThemeTypeList _instance;

        public static AppThemeTypeList Instance
        {
            get
            {
                // The JSON resource is loaded before the binder reads it. The descriptions are
                // resolved once here, so they keep the text current at first access.
                if (_instance == null)
                {
                    //Load json
                    TextLoader.Instance.LoadJsonFromResource("TypeLists.json", "TypeLists");
                    var textSource = new MvxLanguageBinder("BravoLia.Commons.Resources", "TypeLists");

                    _instance = new AppThemeTypeList();
                    _instance.Add(new AppThemeType
                    {
                        ID = 1,
                        Description = textSource.GetText("String_AppThemeLight")
                    });
                    _instance.Add(new AppThemeType
                    {
                        ID = 2,
                        Description = textSource.GetText("String_AppThemeDark")
                    });
                }
                return _instance;
            }
        }
    }
}

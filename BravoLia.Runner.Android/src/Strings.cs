using BravoLia.Runner.Commons.ViewModels.Utilities;

namespace BravoLia.Runner.Android
{
    /// <summary>
    /// Text keys the views name with nameof(Strings.X); each value is read from the text file of
    /// the view model that holds the key.
    /// </summary>
    public static class Strings
    {
        public static string String_Diary => new ResourceHelper("MainPage.json")[nameof(String_Diary)];

        public static string String_TakeMeHome => new ResourceHelper("Running.json")[nameof(String_TakeMeHome)];
    }
}

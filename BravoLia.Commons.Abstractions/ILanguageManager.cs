using System;

namespace BravoLia.Commons.Abstractions
{
    /// <summary>
    /// Tells which display language the texts are loaded in.
    /// </summary>
    public interface ILanguageManager
    {
        string GetDefaultDisplayLanguage();

        string[] GetSupportedDisplayLanguages();

        string GetDisplayLanguage();
    }
}

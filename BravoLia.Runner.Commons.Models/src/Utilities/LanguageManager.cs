/*
 * Picks the language for displayed text once and caches it: the device language if it is one of
 * six supported codes, otherwise English.
 */
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Runner.Commons.Models.Utilities;
using MvvmCross;
using System;
using System.Linq;
using BravoLia.Commons.Abstractions;

namespace BravoLia.Runner.Commons.Models.Utilities
{
    public class LanguageManager : ILanguageManager
    {
        private string displayLanguage;

        public string GetDefaultDisplayLanguage() { return "en"; }

        public string[] GetSupportedDisplayLanguages()
        {
            return new string[] { "en", "it", "fr", "pt", "fi", "es" };
        }

        public string GetDisplayLanguage()
        {
            IDeviceInformation deviceInformation;
            Mvx.IoCProvider.TryResolve(out deviceInformation);

            if (displayLanguage != null)
                return displayLanguage;

            // The match is exact and case-sensitive, so "it" is kept while a value like "it-IT"
            // falls back to "en".
            if (GetSupportedDisplayLanguages().Contains(deviceInformation.DeviceLanguage))
                displayLanguage = deviceInformation.DeviceLanguage;
            else
                displayLanguage = GetDefaultDisplayLanguage();

            return displayLanguage;
        }
    }
}

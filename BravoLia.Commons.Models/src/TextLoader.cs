/*
 * Sets up MvvmCross JSON localization once, through a lazily created singleton, and loads embedded
 * JSON text resources for the current display language plus an English fallback. The constructor
 * registers one embedded text provider under both the loader and the text-provider interfaces. As
 * a result, texts loaded here are served by that same object.
 */
using System;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Plugin.Json;
using BravoLia.Commons.Abstractions;
using MvvmCross.Localization;
using MvvmCross.Plugin.JsonLocalization;

namespace BravoLia.Commons.Models
{

    public class TextLoader
    {
        private const string DefaultFallBackLanguage = "en";
        public const string DefaultResourcePathNamespace = "BravoLia.Commons.Resources";
        public const string DefaultFallBackResourceSuffixKey = "_fallback";

        public static TextLoader Instance { get; } = new TextLoader();

        private TextLoader()
        {
            Mvx.IoCProvider.RegisterType<IMvxJsonConverter, MvxJsonConverter>();
            var jsonLoader = new MvxEmbeddedJsonDictionaryTextProvider(true);
            Mvx.IoCProvider.RegisterSingleton<IMvxJsonDictionaryTextLoader>(jsonLoader);
            Mvx.IoCProvider.RegisterSingleton<IMvxTextProvider>(jsonLoader);
        }

        public void LoadJsonFromResource(string resourcePath, string resourceKey)
        {

            Mvx.IoCProvider.TryResolve<IMvxJsonDictionaryTextLoader>(out IMvxJsonDictionaryTextLoader textLoader);
            Mvx.IoCProvider.TryResolve<ILanguageManager>(out ILanguageManager languageManager);

            // Does nothing when either service is not registered.
            if ((textLoader != null) && (languageManager != null))
            {

                // Any failure is swallowed and leaves the texts unloaded. This includes a path
                // without a dot, where LastIndexOf returns -1 and Substring throws.
                try
                {
                    var filePath = resourcePath;
                    var lastPos = filePath.LastIndexOf(".");
                    // Inserts the language before the extension: "TypeLists.json" with display
                    // language "fr" becomes "TypeLists_fr.json", loaded under key "TypeLists".
                    filePath = $"{filePath.Substring(0, lastPos)}_{languageManager.GetDisplayLanguage()}{filePath.Substring(lastPos, filePath.Length - lastPos)}";
                    textLoader.LoadJsonFromResource(DefaultResourcePathNamespace, resourceKey, filePath);

                    // Non-English languages also load the English file under the key plus
                    // "_fallback", for example "TypeLists_fallback".
                    if (languageManager.GetDisplayLanguage() != DefaultFallBackLanguage)
                    {
                        filePath = resourcePath;
                        resourcePath = $"{resourcePath.Substring(0, lastPos)}_{DefaultFallBackLanguage}{resourcePath.Substring(lastPos, resourcePath.Length - lastPos)}";
                        textLoader.LoadJsonFromResource(DefaultResourcePathNamespace, $"{resourceKey}{DefaultFallBackResourceSuffixKey}", resourcePath);
                    }



                }
                catch (Exception)
                {
                }
            }
        }
    }
}

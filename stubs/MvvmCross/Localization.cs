// Stand-in for MvvmCross localization and its JSON plugins (not served here): the language binder, the text
// provider that reads flat JSON dictionaries embedded in an assembly, and the JSON converter. Own code, written
// from the callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using MvvmCross.Base;
using MvvmCross.Localization;
using MvvmCross.Logging;

namespace MvvmCross.Base
{
    public interface IMvxJsonConverter
    {
        T DeserializeObject<T>(string inputText);
    }
}

namespace MvvmCross.Plugin.Json
{
    /// <summary>Hands on to Newtonsoft.Json.</summary>
    public class MvxJsonConverter : IMvxJsonConverter
    {
        public T DeserializeObject<T>(string inputText)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(inputText);
        }
    }
}

namespace MvvmCross.Localization
{
    public interface IMvxTextProvider
    {
        string GetText(string namespaceKey, string typeKey, string name);
    }

    public interface IMvxLanguageBinder
    {
        string GetText(string entryKey);
    }

    /// <summary>Looks texts up in the registered IMvxTextProvider under a fixed namespace and type.</summary>
    public class MvxLanguageBinder : IMvxLanguageBinder
    {
        private readonly string _namespaceName;
        private readonly string _typeName;

        public MvxLanguageBinder(string namespaceName = null, string typeName = null)
        {
            _namespaceName = namespaceName;
            _typeName = typeName;
        }

        public virtual string GetText(string entryKey)
        {
            return GetText(_namespaceName, _typeName, entryKey);
        }

        protected virtual string GetText(string namespaceKey, string typeKey, string entryKey)
        {
            return Mvx.IoCProvider.Resolve<IMvxTextProvider>().GetText(namespaceKey, typeKey, entryKey);
        }
    }
}

namespace MvvmCross.Plugin.JsonLocalization
{
    public interface IMvxJsonDictionaryTextLoader
    {
        void LoadJsonFromResource(string namespaceKey, string typeKey, string resourcePath);
    }

    /// <summary>
    /// Reads flat {"key":"text"} JSON files embedded as manifest resources "namespaceKey.resourcePath" in the
    /// assembly named namespaceKey, and keeps their texts under (namespaceKey, typeKey). With maskErrors a missing
    /// assembly or resource is logged instead of thrown, and a missing text is answered with its key path
    /// "namespaceKey|typeKey|name", which begins with the namespace.
    /// </summary>
    public class MvxEmbeddedJsonDictionaryTextProvider : IMvxJsonDictionaryTextLoader, IMvxTextProvider
    {
        private readonly bool _maskErrors;
        private readonly object _lock = new object();
        private readonly Dictionary<string, string> _texts = new Dictionary<string, string>();

        public MvxEmbeddedJsonDictionaryTextProvider(bool maskErrors = true)
        {
            _maskErrors = maskErrors;
        }

        public void LoadJsonFromResource(string namespaceKey, string typeKey, string resourcePath)
        {
            var resourceName = $"{namespaceKey}.{resourcePath}";
            string json;
            try
            {
                var assembly = Assembly.Load(new AssemblyName(namespaceKey));
                using (var stream = assembly.GetManifestResourceStream(resourceName))
                {
                    if (stream == null)
                    {
                        throw new FileNotFoundException($"No embedded resource {resourceName} in assembly {assembly.GetName().Name}");
                    }
                    using (var reader = new StreamReader(stream))
                    {
                        json = reader.ReadToEnd();
                    }
                }
            }
            catch (Exception e) when (_maskErrors && (e is FileNotFoundException || e is FileLoadException || e is BadImageFormatException))
            {
                Mvx.IoCProvider.Resolve<IMvxLogProvider>().GetLogFor<MvxEmbeddedJsonDictionaryTextProvider>()
                    .Log(MvxLogLevel.Warn, $"Texts not loaded: {e.Message}");
                return;
            }
            var entries = Mvx.IoCProvider.Resolve<IMvxJsonConverter>().DeserializeObject<Dictionary<string, string>>(json);
            lock (_lock)
            {
                foreach (var entry in entries)
                {
                    _texts[KeyPath(namespaceKey, typeKey, entry.Key)] = entry.Value;
                }
            }
        }

        public string GetText(string namespaceKey, string typeKey, string name)
        {
            var keyPath = KeyPath(namespaceKey, typeKey, name);
            lock (_lock)
            {
                if (_texts.TryGetValue(keyPath, out var text))
                {
                    return text;
                }
            }
            if (_maskErrors)
            {
                return keyPath;
            }
            throw new KeyNotFoundException($"No text {keyPath}");
        }

        private static string KeyPath(string namespaceKey, string typeKey, string name)
        {
            return $"{namespaceKey}|{typeKey}|{name}";
        }
    }
}

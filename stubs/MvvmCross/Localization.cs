// Stand-in for MvvmCross localization and its JSON plugins (not served here): the language binder, the text
// provider that reads flat JSON dictionaries embedded in an assembly, and the JSON converter. Own code, written
// from the callers.
using System.Collections.Concurrent;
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

        public MvxLanguageBinder(string namespaceName, string typeName)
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
    /// assembly named namespaceKey, and keeps their texts under (namespaceKey, typeKey). The callers ask for
    /// maskErrors: a missing resource is logged and loads nothing, and a missing text is answered with its key
    /// path "namespaceKey|typeKey|name", which begins with the namespace.
    /// </summary>
    public class MvxEmbeddedJsonDictionaryTextProvider : IMvxJsonDictionaryTextLoader, IMvxTextProvider
    {
        private readonly ConcurrentDictionary<string, string> _texts = new ConcurrentDictionary<string, string>();

        public MvxEmbeddedJsonDictionaryTextProvider(bool maskErrors)
        {
        }

        public void LoadJsonFromResource(string namespaceKey, string typeKey, string resourcePath)
        {
            var resourceName = $"{namespaceKey}.{resourcePath}";
            using (var stream = Assembly.Load(new AssemblyName(namespaceKey)).GetManifestResourceStream(resourceName))
            {
                if (stream == null)
                {
                    Mvx.IoCProvider.Resolve<IMvxLogProvider>().GetLogFor<MvxEmbeddedJsonDictionaryTextProvider>()
                        .Trace($"Texts not loaded: no embedded resource {resourceName}");
                    return;
                }
                var json = new StreamReader(stream).ReadToEnd();
                foreach (var entry in Mvx.IoCProvider.Resolve<IMvxJsonConverter>().DeserializeObject<Dictionary<string, string>>(json))
                {
                    _texts[KeyPath(namespaceKey, typeKey, entry.Key)] = entry.Value;
                }
            }
        }

        public string GetText(string namespaceKey, string typeKey, string name)
        {
            var keyPath = KeyPath(namespaceKey, typeKey, name);
            return _texts.TryGetValue(keyPath, out var text) ? text : keyPath;
        }

        private static string KeyPath(string namespaceKey, string typeKey, string name)
        {
            return $"{namespaceKey}|{typeKey}|{name}";
        }
    }
}

// Stand-in plumbing (no public Android counterpart): finds a resource's name from its id through the generated Resource
// classes of the loaded assemblies, and reads the app's files (AndroidManifest.xml, res/) under the app's base directory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Android.Ui
{
    internal static class ResourceFiles
    {
        static readonly string[] kinds = { "Layout", "Id", "Drawable", "Menu", "Mipmap", "Raw", "Attribute", "Color", "String" };

        internal static XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        static int assemblyCount;
        static Type[] resourceTypes = Type.EmptyTypes;

        // The generated Resource classes (any namespace) of the loaded assemblies, this one's last; found again when more are loaded.
        static IEnumerable<Type> ResourceTypes(string kind)
        {
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            if (assemblies.Length != assemblyCount)
            {
                resourceTypes = assemblies.OrderBy(a => a == typeof(ResourceFiles).Assembly)
                    .SelectMany(a =>
                    {
                        try { return a.GetTypes(); }
                        catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
                    })
                    .Where(t => t.Name == "Resource" && !t.IsNested).ToArray();
                assemblyCount = assemblies.Length;
            }
            return resourceTypes.Select(t => t.GetNestedType(kind, BindingFlags.Public | BindingFlags.NonPublic)).Where(t => t != null);
        }

        static IEnumerable<FieldInfo> IntFields(Type type) =>
            type.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int));

        /// <summary>The name of the resource (layout, id, drawable, ...) with this id; null when no Resource class has it.</summary>
        internal static string NameOf(int id) =>
            kinds.SelectMany(ResourceTypes).SelectMany(IntFields).FirstOrDefault(f => (int)f.GetValue(null) == id)?.Name;

        /// <summary>The id of a named resource of a kind ("Id", "Layout", ...), or -1 (no id) when none has the name.</summary>
        internal static int IdOf(string kind, string name)
        {
            var field = ResourceTypes(kind).Select(t => t.GetField(name, BindingFlags.Public | BindingFlags.Static))
                .FirstOrDefault(f => f != null && f.FieldType == typeof(int));
            return field == null ? -1 : (int)field.GetValue(null);
        }

        static string BaseFile(params string[] parts) => Path.Combine(new[] { AppContext.BaseDirectory }.Concat(parts).ToArray());

        /// <summary>An attribute (by local name) of the manifest's root element.</summary>
        internal static string Manifest(string attribute)
        {
            var path = BaseFile("AndroidManifest.xml");
            return File.Exists(path)
                ? XDocument.Load(path).Root.Attributes().FirstOrDefault(a => a.Name.LocalName == attribute)?.Value
                : null;
        }

        /// <summary>res/&lt;folder&gt;/&lt;name&gt;.xml of the resource with this id, loaded.</summary>
        internal static XElement Load(string folder, int id)
        {
            var name = NameOf(id) ?? throw new Content.Res.Resources.NotFoundException("resource id " + id);
            var path = BaseFile("res", folder, name.ToLowerInvariant() + ".xml");
            if (!File.Exists(path))
                throw new Content.Res.Resources.NotFoundException(path);
            return XDocument.Load(path).Root;
        }

        /// <summary>The text of &lt;kind name="name"&gt; in res/values/*.xml.</summary>
        internal static string Value(string kind, string name)
        {
            var folder = BaseFile("res", "values");
            if (!Directory.Exists(folder))
                return null;
            return Directory.GetFiles(folder, "*.xml")
                .SelectMany(f => XDocument.Load(f).Root.Elements(kind))
                .FirstOrDefault(e => (string)e.Attribute("name") == name)?.Value;
        }

        /// <summary>A literal stays itself; "@string/x" (or "@color/x") reads the value of x.</summary>
        internal static string Resolve(string value)
        {
            if (value == null || !value.StartsWith("@") || !value.Contains('/'))
                return value;
            var kind = value.Substring(1, value.IndexOf('/') - 1);
            return Value(kind, value.Substring(value.IndexOf('/') + 1)) ?? value;
        }
    }

    /// <summary>The attributes of one layout element, by local name (android:text and app:text both read as "text").</summary>
    internal sealed class XmlAttributes : Util.IAttributeSet
    {
        readonly Dictionary<string, string> _values = new Dictionary<string, string>();
        readonly XElement _element;

        internal XmlAttributes(XElement element)
        {
            _element = element;
            foreach (var attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration))
                _values[attribute.Name.LocalName] = attribute.Value;
        }

        internal string Get(string name) => name != null && _values.TryGetValue(name, out var value) ? value : null;

        public string GetAttributeValue(string namespaceUri, string attribute) => (string)_element.Attribute(XName.Get(attribute, namespaceUri ?? ""));
    }
}

// Stand-in plumbing for Android's layout inflater: builds the view tree of a res/layout file. A short element name is an
// Android.Widget / Android.Views / Android.Webkit class (else the loaded view class of that name); any other name is a full
// C# class name (any case) or a [Register] name. Each view is made with (Context, IAttributeSet), else (Context).
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Ui
{
    internal static class LayoutBuilder
    {
        static readonly ConcurrentDictionary<string, Type> types = new ConcurrentDictionary<string, Type>();

        internal static View Inflate(LayoutInflater inflater, XElement element, ViewGroup root, bool attachToRoot)
        {
            // Here a <merge> without a root throws InvalidOperationException, and attachToRoot is
            // not checked. Android throws InflateException and also requires attachToRoot to be
            // true.
            if (element.Name.LocalName == "merge")
            {
                AddChildren(inflater, element, root ?? throw new InvalidOperationException("<merge> needs a root view"));
                return root;
            }
            var view = Create(inflater, element, root);
            AddChildren(inflater, element, view);
            if (root == null || !attachToRoot)
                return view;
            root.AddView(view);
            return root;
        }

        static void AddChildren(LayoutInflater inflater, XElement element, View parent)
        {
            foreach (var child in element.Elements())
            {
                var group = parent as ViewGroup ?? throw new InvalidOperationException(parent.GetType().Name + " holds no child views");
                switch (child.Name.LocalName)
                {
                    // This is ignored here, whereas Android has the parent view request focus.
                    case "requestFocus":
                        break;
                    case "include":
                        var layout = (string)child.Attribute("layout");
                        var included = ResourceFiles.Load("layout", ResourceFiles.IdOf("Layout", layout.Substring(layout.IndexOf('/') + 1)));
                        Inflate(inflater, included, group, true);
                        // Only the include tag's id is carried over, whereas Android also applies
                        // its layout_* attributes to the included root view.
                        if (new XmlAttributes(child).Get("id") is string id && included.Name.LocalName != "merge")
                            group.GetChildAt(group.ChildCount - 1).Id = ResourceFiles.IdOf("Id", id.Substring(id.IndexOf('/') + 1));
                        break;
                    default:
                        var view = Create(inflater, child, group);
                        AddChildren(inflater, child, view);
                        group.AddView(view);
                        break;
                }
            }
        }

        // The inflater's factory is asked first, as on Android.
        static View Create(LayoutInflater inflater, XElement element, View parent)
        {
            var name = element.Name.LocalName == "view" ? (string)element.Attribute("class") : element.Name.LocalName;
            var attrs = new XmlAttributes(element);
            var view = inflater.Factory2?.OnCreateView(parent, name, inflater.Context, attrs) ?? CreateView(inflater.Context, name, attrs);
            // This is always a plain ViewGroup.LayoutParams, even for a root inflated without a
            // parent. Android has the parent make params of its own type and sets none on a root
            // inflated with a null root.
            view.LayoutParameters = new ViewGroup.LayoutParams(Size(attrs.Get("layout_width")), Size(attrs.Get("layout_height")));
            return view;
        }

        internal static View CreateView(Context context, string name, IAttributeSet set)
        {
            var type = types.GetOrAdd(name, ViewType);
            var attrs = (XmlAttributes)set;
            View view;
            var withAttrs = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
            if (withAttrs != null)
            {
                view = (View)Invoke(withAttrs, context, attrs);
            }
            else
            {
                view = (View)Invoke(type.GetConstructor(new[] { typeof(Context) })
                    ?? throw new InvalidOperationException(name + " has no (Context) constructor"), context);
                view.Apply(attrs);
            }
            return view;
        }

        static object Invoke(ConstructorInfo constructor, params object[] args)
        {
            try { return constructor.Invoke(args); }
            catch (TargetInvocationException e) { throw e.InnerException; }
        }

        // match_parent, wrap_content, or a dimension (dp, sp, px) at density 1.
        static int Size(string value)
        {
            if (value == null || value == "wrap_content")
                return ViewGroup.LayoutParams.WrapContent;
            if (value == "match_parent" || value == "fill_parent")
                return ViewGroup.LayoutParams.MatchParent;
            return (int)float.Parse(new string(value.TakeWhile(c => char.IsDigit(c) || c == '.' || c == '-').ToArray()),
                System.Globalization.CultureInfo.InvariantCulture);
        }

        static Type ViewType(string name)
        {
            var own = typeof(View).Assembly;
            if (!name.Contains('.'))
            {
                var type = new[] { "Android.Widget.", "Android.Views.", "Android.Webkit." }
                    .Select(ns => own.GetType(ns + name)).FirstOrDefault(t => t != null);
                if (type != null)
                    return type;
            }
            var views = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a =>
                {
                    try { return a.GetTypes(); }
                    catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
                })
                .Where(t => typeof(View).IsAssignableFrom(t) && !t.IsAbstract).ToList();
            return views.FirstOrDefault(t => name.Contains('.')
                    ? string.Equals(t.FullName, name, StringComparison.OrdinalIgnoreCase)
                      || string.Equals(t.GetCustomAttribute<RegisterAttribute>()?.Name.Replace('/', '.'), name, StringComparison.OrdinalIgnoreCase)
                    : t.Name == name)
                ?? throw new InvalidOperationException("no view class for layout element " + name);
        }
    }
}

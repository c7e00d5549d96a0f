// Stand-in for Mono.Android's Java.Lang and Android.Runtime base types: a Java object is a plain .NET object here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Android.Runtime
{
    public interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }

    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public static class Extensions
    {
        /// <summary>No Java peer here: the object already is of its .NET type, so this is a checked cast.</summary>
        public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject
            => (TResult)instance;
    }

    /// <summary>Lets each library's generated Resource class take the app's ids, once, as the app starts.</summary>
    public static class ResourceIdManager
    {
        static readonly HashSet<Assembly> scanned = new HashSet<Assembly> { typeof(ResourceIdManager).Assembly };
        static bool _updated, _updating;

        /// <summary>Runs the public static UpdateIdValues of the app's Resource class, once it is loaded (the application
        /// and each activity call this as they are made).</summary>
        public static void UpdateIdValues()
        {
            lock (scanned)
            {
                if (_updated || _updating)
                    return;
                _updating = true;
                try
                {
                    foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().Where(scanned.Add))
                    {
                        Type[] types;
                        try { types = assembly.GetTypes(); }
                        catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                        foreach (var method in types.Where(t => t.Name == "Resource")
                            .Select(t => t.GetMethod("UpdateIdValues", BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly, Type.EmptyTypes))
                            .Where(m => m != null))
                        {
                            method.Invoke(null, null);
                            _updated = true;
                        }
                    }
                }
                finally
                {
                    _updating = false;
                }
            }
        }
    }
}

namespace Java.Lang
{
    public class Object : Android.Runtime.IJavaObject
    {
        public Object() { }
        public Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) { }
        public IntPtr Handle => IntPtr.Zero;
        public void Dispose() { Dispose(true); }
        protected virtual void Dispose(bool disposing) { }

        /// <summary>A string kept in a Java object (a view's Tag from a layout) reads back as that string.</summary>
        public static explicit operator string(Object value) => value?.ToString();
    }

    public interface ICharSequence : Android.Runtime.IJavaObject
    {
    }

    /// <summary>A Java string: a layout's android:tag, or text handed on as a char sequence.</summary>
    public sealed class String : Object, ICharSequence
    {
        readonly string _value;
        public String(string value) { _value = value; }
        public override string ToString() => _value;
    }

    public sealed class Integer : Object
    {
        readonly int _value;
        Integer(int value) { _value = value; }
        public static Integer ValueOf(int value) => new Integer(value);
        public int IntValue() => _value;
        public override string ToString() => _value.ToString();
    }

    public sealed class Class : Object
    {
        Class(Type type) { Type = type; }
        public Type Type { get; }
        public static Class FromType(Type type) => new Class(type);
    }
}

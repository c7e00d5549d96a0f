// Stand-in for Mono.Android's Android.Content, Android.OS, Android.App and Android.Views base types.
using System;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
    }
}

namespace Android.Util
{
    public interface IAttributeSet
    {
    }
}

namespace Android.Content.Res
{
    public class Configuration : Java.Lang.Object
    {
    }
}

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public virtual Context ApplicationContext => this;
        public virtual void StartActivity(Intent intent) { }
    }

    public class ContextWrapper : Context
    {
    }

    public class Intent : Java.Lang.Object
    {
        public Intent() { }
        public Intent(Context context, Type type) { Component = type; }
        public Type Component { get; set; }
    }
}

namespace Android.App
{
    using Android.Content;
    using Android.OS;

    public enum Result
    {
        Canceled = 0,
        FirstUser = 1,
        Ok = -1,
    }

    public class Application : ContextWrapper
    {
        public Application() { }
        public Application(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { }
        public static Context Context { get; set; }
        public virtual void OnCreate() { }
    }

    public class Activity : ContextWrapper
    {
        public virtual Intent Intent { get; set; }
        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        public virtual void OnBackPressed() { }
        public virtual void Finish() { }
    }
}

namespace Android.Views
{
    using Android.Content;

    public class View : Java.Lang.Object
    {
        public View(Context context) { Context = context; }
        public View(Context context, Android.Util.IAttributeSet attrs) { Context = context; }
        public View(Context context, Android.Util.IAttributeSet attrs, int defStyleAttr) { Context = context; }
        public Context Context { get; }
        public int Id { get; set; }
    }

    public class ViewGroup : View
    {
        public ViewGroup(Context context) : base(context) { }
        public ViewGroup(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }
        public ViewGroup(Context context, Android.Util.IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
    }

    public class LayoutInflater : Java.Lang.Object
    {
    }

    public interface IMenu { }

    public interface IMenuItem { int ItemId { get; } }

    public class MenuInflater : Java.Lang.Object
    {
    }
}

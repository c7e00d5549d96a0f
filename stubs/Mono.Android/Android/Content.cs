// Stand-in for Mono.Android's Android.Content (+ .PM, .Res), Android.OS.Bundle and Android.Util: a context answers from
// the app's own files (manifest, res/) and from Android.Host.Device; what it is asked to start is recorded there, and an
// activity of the app's own is started through it.
using System;
using System.Collections.Generic;
using System.Globalization;
using Android.Content.PM;
using Android.Content.Res;
using Android.Host;
using Android.Ui;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public void PutString(string key, string value) => _values[key] = value;
        public void PutInt(string key, int value) => _values[key] = value;
        public void PutLong(string key, long value) => _values[key] = value;
        internal void Put(string key, object value) => _values[key] = value;
        public object Get(string key) => _values.TryGetValue(key, out var value) ? value : null;
        public string GetString(string key) => Get(key) as string;
        public long GetLong(string key) => Get(key) is long value ? value : 0;
        public bool ContainsKey(string key) => _values.ContainsKey(key);
    }
}

namespace Android.Util
{
    public interface IAttributeSet
    {
        /// <summary>The value of the layout attribute with this namespace and name, or null.</summary>
        string GetAttributeValue(string namespaceUri, string attribute);
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        public const int DensityDefault = 160;
        public float Density { get; set; } = 1f;
        public float Xdpi { get; set; } = DensityDefault;
    }

    public sealed class Log
    {
        /// <summary>
        /// Returns 0 here, where Android's Log.d returns the number of bytes written.
        /// </summary>
        public static int Debug(string tag, string msg)
        {
            System.Diagnostics.Debug.WriteLine(tag + ": " + msg);
            return 0;
        }
    }
}

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string AudioService = "audio";
        public const string InputMethodService = "input_method";
        public const string LocationService = "location";
        public const string NotificationService = "notification";
        public const string PowerService = "power";
        public const string SensorService = "sensor";
        public const string VibratorService = "vibrator";

        static readonly ContentResolver contentResolver = new ContentResolver();

        public virtual Context ApplicationContext => App.Application.Context;
        public virtual Resources Resources => Resources.App;
        public virtual Resources.Theme Theme => Resources.App.AppTheme;
        public virtual PackageManager PackageManager => PackageManager.App;
        public virtual string PackageName => ResourceFiles.Manifest("package");
        public virtual ContentResolver ContentResolver => contentResolver;

        public virtual Java.Lang.Object GetSystemService(string name) => Device.GetSystemService(name);

        public int GetColor(int id) => Resources.ColorOf(id);

        /// <summary>Recorded; an intent naming one of the app's own activities starts it, as Android does.</summary>
        public virtual void StartActivity(Intent intent)
        {
            lock (Device.StartedActivities) Device.StartedActivities.Add(intent);
            // An intent naming no activity of the app is only recorded, and the call returns,
            // where Android throws ActivityNotFoundException when no activity can handle the
            // intent.
            if (intent.Component == null || !typeof(App.Activity).IsAssignableFrom(intent.Component))
                return;
            var activity = (App.Activity)Activator.CreateInstance(intent.Component);
            activity.Intent = intent;
            Device.Activities.Start(activity);
        }

        public virtual void StartService(Intent service) { lock (Device.StartedServices) Device.StartedServices.Add(service); }

        /// <summary>
        /// Always true here, where Android returns false when the service was not running.
        /// </summary>
        public virtual bool StopService(Intent name)
        {
            lock (Device.StoppedServices) Device.StoppedServices.Add(name);
            return true;
        }

        public Permission CheckSelfPermission(string permission)
        {
            lock (Device.GrantedPermissions)
                return Device.GrantedPermissions.Contains(permission) ? Permission.Granted : Permission.Denied;
        }
    }

    public class ContextWrapper : Context
    {
    }

    public sealed class ContentResolver : Java.Lang.Object
    {
        internal ContentResolver() { }
    }

    [Flags]
    public enum ActivityFlags
    {
        NoHistory = 0x40000000,
        SingleTop = 0x20000000,
        NewTask = 0x10000000,
        MultipleTask = 0x08000000,
        ClearTop = 0x04000000,
        NewDocument = 0x00080000,
    }

    public class ActivityNotFoundException : Exception
    {
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(string action, Net.Uri uri) { Action = action; Data = uri; }
        public Intent(Context context, Type type) { Component = type; }

        /// <summary>The activity or service class the intent names (Android keeps its component name).</summary>
        public Type Component { get; set; }
        public string Action { get; set; }
        public Net.Uri Data { get; set; }
        public string Type { get; set; }
        public string Package { get; set; }
        public ActivityFlags Flags { get; set; }
        public OS.Bundle Extras { get; } = new OS.Bundle();

        public static Intent CreateChooser(Intent target, string title) =>
            new Intent(ActionChooser).PutExtra(ExtraIntent, target).PutExtra(ExtraTitle, title);

        public Intent SetAction(string action) { Action = action; return this; }
        /// <summary>
        /// Data is left as it is, where Android's setType clears any data set before, and setData
        /// clears the type.
        /// </summary>
        public Intent SetType(string type) { Type = type; return this; }
        public Intent SetPackage(string packageName) { Package = packageName; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent PutExtra(string name, string value) { Extras.Put(name, value); return this; }
        public Intent PutExtra(string name, string[] value) { Extras.Put(name, value); return this; }
        public Intent PutExtra(string name, OS.IParcelable value) { Extras.Put(name, value); return this; }
        public Intent PutExtra(string name, Intent value) { Extras.Put(name, value); return this; }
        public string GetStringExtra(string name) => Extras.GetString(name);
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3,
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; }
    }

    /// <summary>Answers about this app from its AndroidManifest.xml, and about the device from Android.Host.Device.</summary>
    public class PackageManager : Java.Lang.Object
    {
        public const string FeatureSensorStepCounter = "android.hardware.sensor.stepcounter";

        internal static readonly PackageManager App = new PackageManager();

        PackageManager() { }

        public Intent GetLaunchIntentForPackage(string packageName)
        {
            lock (Device.InstalledPackages)
                if (!Device.InstalledPackages.Contains(packageName))
                    return null;
            return new Intent(Intent.ActionMain).SetPackage(packageName);
        }

        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            // Only the app's own package is known, so any other name throws even when it is listed
            // in Device.InstalledPackages, unlike Android, which answers for installed packages.
            if (packageName != ResourceFiles.Manifest("package"))
                throw new NameNotFoundException();
            return new PackageInfo { PackageName = packageName, VersionName = ResourceFiles.Manifest("versionName") };
        }

        public bool HasSystemFeature(string name)
        {
            lock (Device.Features)
                return Device.Features.Contains(name);
        }

        public class NameNotFoundException : Exception
        {
        }
    }
}

namespace Android.Content.Res
{
    public class Configuration : Java.Lang.Object
    {
    }

    /// <summary>The app's resources, read from res/ under the app's base directory.</summary>
    public class Resources : Java.Lang.Object
    {
        internal static readonly Resources App = new Resources();

        Resources() { AppTheme = new Theme(); }

        internal Theme AppTheme { get; }

        public Util.DisplayMetrics DisplayMetrics { get; } = new Util.DisplayMetrics();

        public Graphics.Drawables.Drawable GetDrawable(int id) => new Graphics.Drawables.ResourceDrawable(ResourceFiles.NameOf(id));

        public Graphics.Drawables.Drawable GetDrawable(int id, Theme theme) => GetDrawable(id);

        /// <summary>The id of a named resource of a type ("layout", "id", ...), or 0 when there is none.</summary>
        public int GetIdentifier(string name, string defType, string defPackage) =>
            Math.Max(0, ResourceFiles.IdOf(char.ToUpperInvariant(defType[0]) + defType.Substring(1), name));

        /// <summary>A colour of res/values: #RRGGBB or #AARRGGBB as an ARGB int.</summary>
        internal int ColorOf(int id)
        {
            var name = ResourceFiles.NameOf(id);
            var value = ResourceFiles.Value("color", name) ?? throw new NotFoundException("colour " + name);
            // Only the 6- and 8-digit forms come out as Android reads them: a 7-character value
            // such as #336699 gets alpha FF, giving 0xFF336699, while any other length is taken as
            // the raw hex number, so the #RGB and #ARGB forms Android also accepts are not
            // expanded.
            var argb = uint.Parse(value.TrimStart('#'), NumberStyles.HexNumber);
            return (int)(value.Length == 7 ? argb | 0xFF000000 : argb);
        }

        public class NotFoundException : Exception
        {
            public NotFoundException(string message) : base(message) { }
        }

        public class Theme : Java.Lang.Object
        {
            internal Theme() { }

            /// <summary>Index i of the result reads the XML attribute named by the attribute resource attrs[i].</summary>
            public TypedArray ObtainStyledAttributes(Util.IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes)
            {
                // defStyleAttr, defStyleRes and the theme are not consulted, so an attribute
                // missing from the layout stays null, where Android falls back to the default
                // style and the theme.
                var values = new string[attrs.Length];
                for (int i = 0; i < attrs.Length; i++)
                    values[i] = (set as XmlAttributes)?.Get(ResourceFiles.NameOf(attrs[i]));
                return new TypedArray(values);
            }
        }
    }

    public class TypedArray : Java.Lang.Object
    {
        readonly string[] _values;

        internal TypedArray(string[] values) { _values = values; }

        public string GetString(int index) => ResourceFiles.Resolve(_values[index]);
        public bool GetBoolean(int index, bool defValue) => _values[index] == null ? defValue : bool.Parse(GetString(index));
        public float GetFloat(int index, float defValue) =>
            _values[index] == null ? defValue : float.Parse(GetString(index), CultureInfo.InvariantCulture);
        public void Recycle() { }
    }
}

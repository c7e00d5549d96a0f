// Stand-in for MvvmCross.Platforms.Android.Core (not served here): the Android setup, run once through its
// singleton, and the application base that names the setup type. Own code, written from the callers (003's
// Setup, BaseFragment and the application class).
using System;
using System.Collections.Generic;
using System.Reflection;
using Android.Content;
using MvvmCross.Core;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Platforms.Android.WebBrowser;
using MvvmCross.Plugin.WebBrowser;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;

namespace MvvmCross.Platforms.Android.Core
{
    public abstract class MvxAndroidSetup : MvxSetup
    {
        /// <summary>The context the setup singleton was made with.</summary>
        public Context ApplicationContext { get; internal set; }

        /// <summary>Where the presenter looks for views: the app's own assembly (the setup's), this one and the Android one.</summary>
        protected virtual IEnumerable<Assembly> AndroidViewAssemblies => new[] { GetType().Assembly, typeof(MvxAndroidSetup).Assembly, typeof(global::Android.Views.View).Assembly };

        /// <summary>The activity in front and the web browser, which opens a page through it.</summary>
        protected override void InitializeSingletonCache()
        {
            Mvx.IoCProvider.RegisterSingleton<IMvxAndroidCurrentTopActivity>(MvxAndroidCurrentTopActivity.Instance);
            Mvx.IoCProvider.RegisterSingleton<IMvxWebBrowserTask>(new MvxAndroidWebBrowserTask());
        }

        protected virtual IMvxAndroidViewPresenter CreateViewPresenter()
        {
            return new MvxAndroidViewPresenter(AndroidViewAssemblies);
        }

        protected override void InitializeViewPresenter()
        {
            var presenter = CreateViewPresenter();
            Mvx.IoCProvider.RegisterSingleton<IMvxAndroidViewPresenter>(presenter);
            Mvx.IoCProvider.RegisterSingleton<IMvxViewPresenter>(presenter);
        }
    }

    /// <summary>The one setup of the process, of the type the application registered, initialized once.</summary>
    public class MvxAndroidSetupSingleton
    {
        private static readonly object Lock = new object();
        private static MvxAndroidSetupSingleton _instance;
        private readonly MvxAndroidSetup _setup;
        private bool _initialized;

        private MvxAndroidSetupSingleton(MvxAndroidSetup setup)
        {
            _setup = setup;
        }

        /// <summary>Set by MvxAndroidApplication&lt;TSetup, TApplication&gt; as the application is created.</summary>
        internal static Type SetupType { get; set; }

        /// <summary>The first call creates the setup of the registered type with this context.</summary>
        public static MvxAndroidSetupSingleton EnsureSingletonAvailable(Context applicationContext)
        {
            lock (Lock)
            {
                if (_instance == null)
                {
                    if (SetupType == null)
                    {
                        throw new InvalidOperationException("No setup type: the application class must derive from MvxAndroidApplication<TSetup, TApplication>");
                    }
                    var setup = (MvxAndroidSetup)Activator.CreateInstance(SetupType);
                    setup.ApplicationContext = applicationContext;
                    _instance = new MvxAndroidSetupSingleton(setup);
                }
                return _instance;
            }
        }

        /// <summary>Runs the setup's Initialize on the first call only.</summary>
        public void EnsureInitialized()
        {
            lock (Lock)
            {
                if (_initialized)
                {
                    return;
                }
                _initialized = true;
                _setup.Initialize();
            }
        }
    }
}

namespace MvvmCross.Platforms.Android.Views
{
    using MvvmCross.Platforms.Android.Core;

    /// <summary>The application base that registers the setup type (TApplication is the app the setup creates).</summary>
    public abstract class MvxAndroidApplication<TMvxAndroidSetup, TApplication> : global::Android.App.Application
        where TMvxAndroidSetup : MvxAndroidSetup, new()
        where TApplication : class, IMvxApplication, new()
    {
        protected MvxAndroidApplication()
        {
            MvxAndroidSetupSingleton.SetupType = typeof(TMvxAndroidSetup);
        }

        protected MvxAndroidApplication(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            MvxAndroidSetupSingleton.SetupType = typeof(TMvxAndroidSetup);
        }
    }
}

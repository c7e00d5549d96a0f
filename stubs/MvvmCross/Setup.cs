// Stand-in for MvvmCross (not served here): the setup that a platform's setup derives from. Own code, written
// from the callers (003's Setup overrides these members).
using MvvmCross.Logging;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;

namespace MvvmCross.Core
{
    /// <summary>
    /// EnsureInitialized() runs once: the log provider, InitializeSingletonCache() (the platform's services),
    /// the view presenter from CreateViewPresenter() (registered as IMvxViewPresenter when not null), then the
    /// application from CreateApp(), registered as IMvxApplication and initialized. The host then shows the first
    /// screen with Mvx.IoCProvider.Resolve&lt;IMvxAppStart&gt;().StartAsync().
    /// </summary>
    public abstract class MvxSetup
    {
        private readonly object _lock = new object();
        private bool _initialized;

        public virtual void EnsureInitialized()
        {
            lock (_lock)
            {
                if (_initialized)
                {
                    return;
                }
                _initialized = true;
                if (GetDefaultLogProviderType() == MvxLogProviderType.Console)
                {
                    Mvx.IoCProvider.RegisterSingleton<IMvxLogProvider>(new MvxConsoleLogProvider());
                }
                InitializeSingletonCache();
                var presenter = CreateViewPresenter();
                if (presenter != null)
                {
                    Mvx.IoCProvider.RegisterSingleton<IMvxViewPresenter>(presenter);
                }
                var application = CreateApp();
                Mvx.IoCProvider.RegisterSingleton<IMvxApplication>(application);
                application.Initialize();
            }
        }

        public virtual MvxLogProviderType GetDefaultLogProviderType()
        {
            return MvxLogProviderType.Console;
        }

        protected abstract IMvxApplication CreateApp();

        /// <summary>Where a platform registers its services in Mvx.IoCProvider.</summary>
        protected virtual void InitializeSingletonCache()
        {
        }

        protected virtual IMvxViewPresenter CreateViewPresenter()
        {
            return null;
        }
    }
}

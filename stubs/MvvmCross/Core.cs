// Stand-in for MvvmCross.Core's MvxSetup (not served here): the platform-neutral steps of a platform's setup.
// Own code, written from the callers (003's Setup through the Android setup).
using MvvmCross.Logging;
using MvvmCross.ViewModels;

namespace MvvmCross.Core
{
    public abstract class MvxSetup
    {
        /// <summary>
        /// The platform's and the app's singletons first, then the app, created and initialized (it registers
        /// its services and app start), then the view presenter. The platform's setup calls it once.
        /// </summary>
        public virtual void Initialize()
        {
            InitializeSingletonCache();
            CreateApp().Initialize();
            InitializeViewPresenter();
        }

        protected abstract IMvxApplication CreateApp();

        protected virtual void InitializeSingletonCache()
        {
        }

        /// <summary>Registers the platform's IMvxViewPresenter, which navigation hands the view models to.</summary>
        protected abstract void InitializeViewPresenter();

        /// <summary>The console log is the one the container starts with, and the only one here.</summary>
        public virtual MvxLogProviderType GetDefaultLogProviderType()
        {
            return MvxLogProviderType.Console;
        }
    }
}

/*
 * Two base view models, one without a navigation parameter and one with a typed parameter. Each
 * wraps a ResourceHelper built from a resource path and exposes that helper's indexer and text
 * sources for binding.
 */
using BravoLia.Runner.Commons.ViewModels.Utilities;
using MvvmCross.Commands;
using MvvmCross.Localization;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace BravoLia.Runner.Commons.ViewModels
{
    public class BaseViewModel : MvxViewModel
    {
        private readonly ResourceHelper stringResource;

        /// <summary>
        /// Leaves stringResource unset; only instances built with the resourcePath constructor can
        /// use TextResource, the indexer and the two text sources.
        /// </summary>
        public BaseViewModel()
        {

        }

        public BaseViewModel(string resourcePath)
        {
            stringResource = new ResourceHelper(resourcePath);
        }

        public ResourceHelper TextResource => stringResource;

        public string this[string stringkey] => stringResource[stringkey];

        public IMvxLanguageBinder TextSource => stringResource.TextSource;

        public IMvxLanguageBinder SharedTextSource => stringResource.SharedTextSource;
    }

    public class BaseViewModel<T> : MvxViewModel<T>
    {
        private readonly ResourceHelper stringResource;

        /// <summary>
        /// Ignores the parameter; subclasses that need it, such as AskCloudViewModel, override this
        /// to store it.
        /// </summary>
        public override void Prepare(T parameter)
        {
        }

        public BaseViewModel(string resourcePath)
        {
            stringResource = new ResourceHelper(resourcePath);
        }

        public ResourceHelper TextResource => stringResource;

        public string this[string stringkey] => stringResource[stringkey];

        public IMvxLanguageBinder TextSource => stringResource.TextSource;

        public IMvxLanguageBinder SharedTextSource => stringResource.SharedTextSource;
    }
}

using BravoLia.Commons.Models;
using BravoLia.Runner.Commons.Models.Utilities;
using MvvmCross;
using MvvmCross.Localization;


namespace BravoLia.Runner.Commons.ViewModels.Utilities
{
    public class ResourceHelper
    {
        private readonly string typeKey;

        /// <summary>
        /// Loads the JSON text resource when the object is built and keys it by the resource path,
        /// so each text file has its own text set.
        /// </summary>
        public ResourceHelper(string resourcePath)
        {
            typeKey = resourcePath;
            TextLoader.Instance.LoadJsonFromResource(resourcePath, typeKey);
        }

        public string this[string stringkey]
        {
            get { return TextSource.GetText(stringkey); }
        }

        FallbackLanguageBinder _textSource;
        public IMvxLanguageBinder TextSource
        {
            get
            {
                if (_textSource == null)
                    _textSource = new FallbackLanguageBinder("BravoLia.Commons.Resources", typeKey);

                return _textSource;
            }
        }

        FallbackLanguageBinder _sharedTextSource;
        public IMvxLanguageBinder SharedTextSource
        {
            get
            {
                if (_sharedTextSource == null)
                    _sharedTextSource = new FallbackLanguageBinder("BravoLia.Commons.Resources", "Shared");

                return _sharedTextSource;
            }
        }
    }
}

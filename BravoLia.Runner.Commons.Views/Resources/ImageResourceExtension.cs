using System;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BravoLia.Runner.Commons.Views.Resources
{
    /// <summary>
    /// Loads an image embedded in this assembly by its resource id, e.g.
    /// {res:ImageResource BravoLia.Runner.Commons.Views.Resources.Image.Others.icon_full.jpg}. The stream is read
    /// only when the image is shown, so serviceProvider may be null when called from code.
    /// </summary>
    [ContentProperty(nameof(Source))]
    public class ImageResourceExtension : IMarkupExtension
    {
        public string Source { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return ImageSource.FromResource(Source, typeof(ImageResourceExtension).GetTypeInfo().Assembly);
        }
    }
}

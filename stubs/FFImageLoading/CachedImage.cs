// Stand-in for FFImageLoading.Forms.CachedImage (FFImageLoading.Forms, not served here): an image view with its
// source and transformations; the source is kept, nothing is downloaded, decoded or cached. Own code, written
// from 009's callers.
using System.Collections.Generic;
using FFImageLoading.Work;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : View
    {
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create("Source", typeof(ImageSource), typeof(CachedImage), null);

        public bool DownsampleToViewSize { get; set; }

        public List<ITransformation> Transformations { get; } = new List<ITransformation>();
    }
}

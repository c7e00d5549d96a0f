// Stands in for Xamarin.CommunityToolkit.UI.Views.MediaElement and the toolkit's XAML namespace
// (xmlns "http://xamarin.com/schemas/2020/toolkit"): the playback settings are kept, nothing is played.
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.UI.Views")]

namespace Xamarin.CommunityToolkit.UI.Views
{
    public class MediaElement : View
    {
        public string Source { get; set; }

        public Aspect Aspect { get; set; }

        public bool IsLooping { get; set; }

        public bool AutoPlay { get; set; }

        public bool ShowsPlaybackControls { get; set; }

        public double Volume { get; set; }
    }
}

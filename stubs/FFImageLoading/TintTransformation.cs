// Stand-in for FFImageLoading.Transformations.TintTransformation (FFImageLoading.Transformations, not served
// here): asks an image view to tint its image with a colour. Own code, written from 009's callers.
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
    public class TintTransformation : ITransformation
    {
        public string HexColor { get; set; }

        public bool EnableSolidColor { get; set; }
    }
}

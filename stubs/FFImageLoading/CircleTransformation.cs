// Stand-in for FFImageLoading.Transformations.CircleTransformation (not served here): asks an image view to crop
// its image to a circle. The view models only create it with its parameterless constructor. Own code.
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
    public class CircleTransformation : ITransformation
    {
    }
}

// Stand-in for FFImageLoading's FFImageLoading.Work.ITransformation (not served here): an image transformation
// handed to an image view. The view models only hold lists of them, so it has no members. Own code.
namespace FFImageLoading.Work
{
    public interface ITransformation
    {
    }
}

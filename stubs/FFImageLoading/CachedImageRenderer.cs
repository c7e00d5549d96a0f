// Stand-in for FFImageLoading.Forms.Platform.CachedImageRenderer (FFImageLoading.Forms for Android, not served
// here): Init registers nothing, as no page is rendered here.
namespace FFImageLoading.Forms.Platform
{
    public class CachedImageRenderer
    {
        public static void Init(bool? enableFastRenderer) { }
    }
}

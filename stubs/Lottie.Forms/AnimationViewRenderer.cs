// Stand-in for Lottie.Forms.Droid.AnimationViewRenderer: Init registers nothing, as no page is rendered here.
namespace Lottie.Forms.Droid
{
    public class AnimationViewRenderer
    {
        public static void Init() { }
    }
}

// Stand-in for FFImageLoading.Cross (FFImageLoading's MvvmCross image view, not served here): the image view that
// layouts name, which keeps the path or address of the image it is bound to and loads nothing. Own code, written
// from the layouts (the sharing settings' profile pictures).
using Android.Content;
using Android.Util;
using Android.Widget;

namespace FFImageLoading.Cross
{
    public class MvxCachedImageView : ImageView
    {
        public MvxCachedImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>The image's path or address.</summary>
        public string ImagePath { get; set; }
    }
}

// Stand-in for MvvmCross.Platforms.Android's IMvxAndroidCurrentTopActivity: the activity in front, as the
// presenter shows and finishes activities. Own code, written from the callers in 003 and 004.
using Android.App;

namespace MvvmCross.Platforms.Android
{
    public interface IMvxAndroidCurrentTopActivity
    {
        /// <summary>The activity in front, or null before the first one is shown.</summary>
        Activity Activity { get; }
    }

    /// <summary>Kept by the presenter: the activity it last brought to the front.</summary>
    internal class MvxAndroidCurrentTopActivity : IMvxAndroidCurrentTopActivity
    {
        public Activity Activity { get; set; }
    }
}

// Stand-in for MvvmCross.Platforms.Android's IMvxAndroidCurrentTopActivity: the activity in front, as the
// splash screen and the presenter bring activities forward and finish them. Own code, written from the callers
// in 003 and 004.
using Android.App;

namespace MvvmCross.Platforms.Android
{
    public interface IMvxAndroidCurrentTopActivity
    {
        /// <summary>The activity in front, or null before the first one is shown and after the last is finished.</summary>
        Activity Activity { get; }
    }

    internal class MvxAndroidCurrentTopActivity : IMvxAndroidCurrentTopActivity
    {
        /// <summary>One for the process, as there is one screen; the setup registers it.</summary>
        public static readonly MvxAndroidCurrentTopActivity Instance = new MvxAndroidCurrentTopActivity();

        public Activity Activity { get; set; }
    }
}

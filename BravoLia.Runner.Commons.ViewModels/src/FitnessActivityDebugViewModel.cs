/*
 * A debug screen view model that exposes the manager's current activity and a settable DebugText.
 * Its constructor subscribes an empty handler to the download-complete event, and OnDestroy
 * removes it.
 */
using BravoLia.Commons.Models;
using BravoLia.Runner.Commons.Models.Detail;
using BravoLia.Runner.Commons.ViewModels.Utilities;

namespace BravoLia.Runner.Commons.ViewModels
{
    public class FitnessActivityDebugViewModel : BaseViewModel
    {
        public FitnessActivityDebugViewModel() : base("FitnessActivity.json")
        {
            BravoLia.Runner.Commons.Models.Detail.ActivityDetailManager.Instance.OnDownloadAllActivityDataCompleted += OnDownloadAllActivityDataCompleted;
        }

        void OnDownloadAllActivityDataCompleted(object sender, bool e)
        {
        }

        public FitnessActivity activity => ActivityDetailManager.Instance.activity;

        /// <summary>
        /// A plain auto-property that raises no change notification when set.
        /// </summary>
        public string DebugText { get; set; }

        public void OnDestroy()
        {
            BravoLia.Runner.Commons.Models.Detail.ActivityDetailManager.Instance.OnDownloadAllActivityDataCompleted -= OnDownloadAllActivityDataCompleted;
        }

    }
}

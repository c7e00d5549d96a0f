using System;
using BravoLia.Runner.Commons.Models.Detail;

namespace BravoLia.Runner.Commons.ViewModels
{
    /// <summary>
    /// Host of the activity detail tabs (dashboard, splits, insight, debug). It only loads the
    /// activity into ActivityDetailManager, where the tab view models read it; the points missing
    /// locally are downloaded there and the tabs refresh on its completion event.
    /// </summary>
    public class FitnessActivityViewModel : BaseViewModel<Guid>
    {
        private Guid _activityId;
        private int _page;

        public FitnessActivityViewModel() : base("FitnessActivity.json")
        {
        }

        /// <summary>
        /// The activity is read from the local store before the first await of the download, so
        /// it is in place when the view builds the tabs.
        /// </summary>
        public override void Prepare(Guid activityId)
        {
            _activityId = activityId;
            _ = ActivityDetailManager.Instance.DownloadAllActivityData(_activityId);
        }

        /// <summary>
        /// The tab shown, 0 being the dashboard.
        /// </summary>
        public int Page
        {
            get => _page;
            set => SetProperty(ref _page, value);
        }

        /// <summary>
        /// Reads the activity again on return, so changes saved or synchronised meanwhile show.
        /// </summary>
        public void OnResume()
        {
            _ = ActivityDetailManager.Instance.DownloadAllActivityData(_activityId);
        }
    }
}

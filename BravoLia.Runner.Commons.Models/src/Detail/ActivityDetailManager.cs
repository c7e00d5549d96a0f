using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BravoLia.Commons.Models;
using BravoLia.Runner.Commons.Models.Database;
using BravoLia.Runner.Commons.Models.Proxies;
using BravoLia.Runner.Commons.Models.Utilities;

namespace BravoLia.Runner.Commons.Models.Detail
{
    /// <summary>
    /// Class ActivityDetailManager.
    /// </summary>
    public class ActivityDetailManager
    {
        /// <summary>
        /// The _instance
        /// </summary>
        private static ActivityDetailManager _instance;

        /// <summary>
        /// The _is downloading
        ///  [true] means processing task else [false] its mean the task is not processing 
        ///  (Idle maybe no entered yet, or is already done)
        /// </summary>
        private bool _isDownloading = false;

        /// <summary>
        /// activity
        /// </summary>
        public FitnessActivity activity;

        /// <summary>
        /// 0 while idle, 1 while a download holds the slot. It is changed only through Interlocked.
        /// </summary>
        private int currentRunning;

        /// <summary>
        /// Occurs when [on download all activity data completed].
        /// </summary>
        public EventHandler<bool> OnDownloadAllActivityDataCompleted;

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <value>The instance.</value>
        public static ActivityDetailManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ActivityDetailManager();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Prevents a default instance of the <see cref="ActivityDetailManager" /> class from being created.
        /// </summary>
        private ActivityDetailManager()
        {
            // The manager always starts in the not-downloading state.
            _isDownloading = false;
        }

        /// <summary>
        /// Reset instance to ready for back to main activity when this is never used again.
        /// </summary>
        /// <returns>true = can be  destroy,  false = busy.</returns>
        public bool Reset()
        {
            // This drops the shared instance, so the next Instance access builds a new manager. It
            // always returns true, even while a download on the old instance is still running.
            _instance = null;
            return true;
        }

        /// <summary>
        /// Gets a value indicating whether [synchronizing data].
        /// </summary>
        /// <value><c>true</c> if [synchronizing data]; otherwise, <c>false</c>.</value>
        public bool SynchronizingData
        {
            get
            {
                // This is true only during the server fetch and the local update, not while the
                // point counts are being checked.
                return _isDownloading;
            }
        }

        /// <summary>
        /// Downloads all activity data.
        /// </summary>
        /// <param name="activityId">The activity id.</param>
        /// <param name="force">if set to <c>true</c> [force].</param>
        /// <returns>Task&lt;System.Boolean&gt;.</returns>
        public async  Task<bool> DownloadAllActivityData(Guid activityId, bool force = false)
        {
            bool return_value = false;
            bool claimed = false;
            try
            {
                // The slot is claimed atomically, so a second call made while one is running does
                // not fetch anything.
                if (Interlocked.CompareExchange(ref currentRunning, 1, 0) != 0)
                {
                    return_value = false;
                } 
                else
                {
                    claimed = true;
                    activity = DataContext.Instance.GetFitnessActivity(activityId, true);
                    if (activity != null)
                    {
                        // A download happens when forced, or when a stored point list is missing
                        // or its count differs from the expected total. A total of 0 never
                        // triggers one.
                        if (force ||
                        // Points not downloaded yet
                        (activity.TotalFitnessActivityPoints > 0
                            && (activity.FitnessActivityPoints == null || activity.FitnessActivityPoints.Count() != activity.TotalFitnessActivityPoints))
                        ||
                        // Heart Activity Points not downloaded yet
                        (activity.TotalHeartActivityPoints > 0
                            && (activity.HeartActivityPoints == null || activity.HeartActivityPoints.Count() != activity.TotalHeartActivityPoints)))
                        {
                            _isDownloading = true;
                            // load all extra activity information's [list of fitness point, and heart point]
                            var data = await Proxy.GetUserActivity(activity.Id, true);
                            // The server copy takes the local id so the update overwrites the
                            // existing local row.
                            data.LocalId = activity.LocalId;
                            DataContext.Instance.UpdateFitnessActivity(data, true);

                            // The activity is reloaded by local id so the field reflects the saved
                            // rows, including the points.
                            activity = DataContext.Instance.GetFitnessActivity(activity.LocalId, true);
                            _isDownloading = false;
                        }

                        return_value = true;
                    }
                }
            }
            catch (Exception ex)
            {
                return_value = false;
                PrinovoLogger<ActivityDetailManager>.Trace("DownloadAllActivityData - " + ex.Message);
            }
            finally
            {
                // This runs on every path, so the call that claimed the slot clears the downloading
                // flag and the slot even after an exception.
                if (claimed)
                {
                    _isDownloading = false;
                    Interlocked.Exchange(ref currentRunning, 0);
                }
            }

            this.OnDownloadAllActivityDataCompleted?.Invoke(this, return_value);
            return return_value;
        }
    }
}

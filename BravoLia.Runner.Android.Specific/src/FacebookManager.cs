/*
 * Shows the Facebook share dialog either for a link or for a fitness activity described as Open
 * Graph content. Every public method calls Initialize first, which initializes the SDK with the
 * top activity's application context, builds a new ShareDialog on that activity and checks again
 * which content types can be shown. Run, bike and walk shares put a course object inside an action
 * of the matching type; the course carries totals and a thinned list of path points. Other
 * activities are shared as a plain link to the activity page with a fixed hashtag.
 */
using Android.Runtime;
using BravoLia.Commons.Models;
using BravoLia.Commons.Models.TypeLists;
using BravoLia.Commons.Models.Utilities;
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Runner.Commons.Models.Proxies;
using BravoLia.Runner.Commons.Models.Utilities;
using MvvmCross;
using System;
using System.Globalization;
using System.Linq;
using Xamarin.Facebook;
using Xamarin.Facebook.Share.Model;
using Xamarin.Facebook.Share.Widget;

namespace BravoLia.Runner.Android.Specific
{
    public class FacebookManager : IFacebookManager
    {
        #region Fields

        /// <summary>
        /// Rebuilt on every Initialize call, so each share uses a dialog bound to whichever
        /// activity is currently on top.
        /// </summary>
        private ShareDialog shareDialog;
        private bool canPresentShareDialog;
        private bool canPresentShareOpenGraphContent;

        #endregion

        #region Private Methods

        private void Initialize()
        {
            var activity = Mvx.IoCProvider.Resolve<MvvmCross.Platforms.Android.IMvxAndroidCurrentTopActivity>();
            Xamarin.Facebook.FacebookSdk.SdkInitialize(activity.Activity.ApplicationContext);
            this.shareDialog = new ShareDialog(activity.Activity);
            this.canPresentShareDialog = ShareDialog.CanShow(Java.Lang.Class.FromType(typeof(ShareLinkContent)));
            this.canPresentShareOpenGraphContent = ShareDialog.CanShow(Java.Lang.Class.FromType(typeof(ShareOpenGraphContent)));
        }
        #endregion

        #region IFacebookManager
        /// <summary>
        /// Does nothing when link content cannot be shown. The hashtag is attached only when it is
        /// non-blank and starts with '#', so "run" is dropped while "#run" is kept.
        /// </summary>
        public void ShareLinkContent(Uri uri, string hashtag = "")
        {
            this.Initialize();
            if (this.canPresentShareDialog)
            {
                ShareContent content = null;
                var linkContentBuilder = new ShareLinkContent.Builder();
                linkContentBuilder.SetContentUrl(global::Android.Net.Uri.Parse(uri.ToString()));
                if (!string.IsNullOrWhiteSpace(hashtag) && hashtag.StartsWith("#"))
                {
                    var shareHashtagBuilder = new ShareHashtag.Builder();
                    shareHashtagBuilder.SetHashtag(hashtag);
                    // Build returns a Java object, which JavaCast converts to the ShareHashtag
                    // binding type that the builder accepts.
                    linkContentBuilder.SetShareHashtag(shareHashtagBuilder.Build().JavaCast<ShareHashtag>());
                }
                content = linkContentBuilder.Build();
                this.shareDialog.Show(content);
            }
        }

        /// <summary>
        /// The three sport wrappers differ only in the Open Graph action type they pass on.
        /// </summary>
        public void ShareOpenGraphRunContent(FitnessActivity activity)
        {
            this.ShareOpenGraphContent(activity, "fitness.runs");
        }

        public void ShareOpenGraphBikeContent(FitnessActivity activity)
        {
            this.ShareOpenGraphContent(activity, "fitness.bikes");
        }

        public void ShareOpenGraphWalkContent(FitnessActivity activity)
        {
            this.ShareOpenGraphContent(activity, "fitness.walks");
        }

        /// <summary>
        /// Unlike the sport types, other activities are shared as link content pointing to the
        /// activity page, so no totals or path points are sent.
        /// </summary>
        public void ShareOpenGraphOtherContent(FitnessActivity activity)
        {
            this.Initialize();
            if (this.canPresentShareDialog && activity != null)
            {
                ShareContent content = null;

                var linkContentBuilder = new ShareLinkContent.Builder();
                var id = activity.Id;
                linkContentBuilder.SetContentUrl(global::Android.Net.Uri.Parse(ApiUrls.BuildFitnessActivityUrl(activity.Id).ToString()));

                var shareHashtagBuilder = new ShareHashtag.Builder();
                shareHashtagBuilder.SetHashtag("#prinovorunner");
                linkContentBuilder.SetShareHashtag(shareHashtagBuilder.Build().JavaCast<ShareHashtag>());

                content = linkContentBuilder.Build();
                this.shareDialog.Show(content);
            }
        }

        /// <summary>
        /// Nothing is shared when link content cannot be shown or when activity is null. The
        /// distance unit comes from the current user's Units setting.
        /// </summary>
        private void ShareOpenGraphContent(FitnessActivity activity, string openGraphType)
        {
            this.Initialize();

            if (this.canPresentShareDialog && activity != null)
            {
                var unit = (UnitType.UnitsTypeEnum)UserManager.Instance.User.Units;

                var openGraphObjectBuilder = new ShareOpenGraphObject.Builder();
                var id = activity.Id;
                openGraphObjectBuilder.PutString("og:url", ApiUrls.BuildFitnessActivityUrl(activity.Id).ToString());
                openGraphObjectBuilder.PutString("og:type", "fitness.course");
                // When notes are present they become the title and the fixed text becomes the
                // description. When notes are blank the fixed text is the title and the
                // description is empty.
                openGraphObjectBuilder.PutString("og:title", string.IsNullOrWhiteSpace(activity.Notes) ? "Prinovo runner" : activity.Notes);
                openGraphObjectBuilder.PutString("og:description", string.IsNullOrWhiteSpace(activity.Notes) ? "" : "Prinovo runner");
                openGraphObjectBuilder.PutString("og:image", "http://cdn.marketplaceimages.windowsphone.com/v8/images/a2332f9d-c524-496e-a45c-9633a45575ad?imageType=ws_icon_large");

                // Data
                openGraphObjectBuilder.PutString("fitness:duration:value", activity.TotalSeconds.ToString());
                openGraphObjectBuilder.PutString("fitness:duration:units", "s");
                openGraphObjectBuilder.PutInt("fitness:calories", activity.TotalCalories);
                // The distance is converted to the user's unit and formatted with the invariant
                // culture, so the decimal separator is always a dot; for example, a converted 3.1
                // becomes "3.10".
                openGraphObjectBuilder.PutString("fitness:distance:value", Converters.Distance_ToUnits(unit, activity.TotalDistance).ToString("0.00", CultureInfo.InvariantCulture));
                openGraphObjectBuilder.PutString("fitness:distance:units", Converters.Unit_ToDistanceString(unit).ToLower());
                // Pace divides TotalSeconds by the unconverted TotalDistance. A zero distance
                // yields 0 instead of dividing.
                openGraphObjectBuilder.PutString("fitness:pace:value", (activity.TotalDistance > 0 ? (activity.TotalSeconds / activity.TotalDistance) : 0).ToString("0.00", CultureInfo.InvariantCulture));
                openGraphObjectBuilder.PutString("fitness:pace:units", "s/m");

                // Path points
                var activityPoints = activity.FitnessActivityPoints?.Where(p => p.Latitude != null && p.Longitude != null).ToArray();
                if (activityPoints != null && activityPoints.Count() > 1)
                {
                    // Count() / 500 is integer division, so the rounding has nothing left to
                    // round. For example, 1200 points give 2, and 499 points give 0, which is
                    // raised to 1 below so that every point is kept.
                    var stepCount = (int)System.Math.Round((double)(activityPoints.Count() / 500), 0, MidpointRounding.AwayFromZero);
                    if (stepCount < 1)
                        stepCount = 1;
                    for (int i = 0; i < activityPoints.Count(); i++)
                    {
                        // Keeps every stepCount-th point plus the first and the last. For example,
                        // 1200 points with step 2 keep indexes 0, 2, ..., 1198 and 1199. Each key
                        // uses the point's own position, so the kept indexes are not contiguous.
                        if ((i % stepCount == 0) || i == 0 || i == activityPoints.Count() - 1)
                        {
                            openGraphObjectBuilder.PutDouble("fitness:metrics[" + i + "]:location:latitude", activityPoints[i].Latitude.Value);
                            openGraphObjectBuilder.PutDouble("fitness:metrics[" + i + "]:location:longitude", activityPoints[i].Longitude.Value);
                            openGraphObjectBuilder.PutString("fitness:metrics[" + i + "]:timestamp", activityPoints[i].ActivityTimestamp.ToString("F0"));
                            // A missing altitude is sent as 0.
                            openGraphObjectBuilder.PutDouble("fitness:metrics[" + i + "]:location:altitude", !activityPoints[i].Altitude.HasValue ? 0 : activityPoints[i].Altitude.Value);
                            // Calories are rounded, then parsed back into an integer for PutInt.
                            openGraphObjectBuilder.PutInt("fitness:metrics[" + i + "]:calories", int.Parse(Math.Round(activityPoints[i].CaloriesBurned).ToString()));
                            if (i == 0)
                                openGraphObjectBuilder.PutString("fitness:metrics[" + i + "]:timestamp", activityPoints[i].ActivityTimestamp.ToString("F0"));
                            else if (i == activityPoints.Count() - 1)
                                openGraphObjectBuilder.PutString("fitness:metrics[" + i + "]:timestamp", activityPoints[i].ActivityTimestamp.ToString("F0"));
                        }
                    }
                }


                // Action
                var openGraphActionBuilder = new ShareOpenGraphAction.Builder();
                openGraphActionBuilder.SetActionType(openGraphType);
                // The object is stored under the "course" property, which SetPreviewPropertyName
                // below names as the property to preview.
                openGraphActionBuilder.PutObject("course", openGraphObjectBuilder.Build().JavaCast<ShareOpenGraphObject>());

                // Content
                var openGraphContent = new ShareOpenGraphContent.Builder();
                openGraphContent.SetPreviewPropertyName("course");
                openGraphContent.SetAction(openGraphActionBuilder.Build().JavaCast<ShareOpenGraphAction>());

                this.shareDialog.Show(openGraphContent.Build());
            }
        }
        #endregion
    }
}

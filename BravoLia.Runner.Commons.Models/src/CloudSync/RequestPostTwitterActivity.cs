/*
 * Queued background job that posts a summary of one fitness activity to Twitter. It keeps only the
 * activity's local id and reloads the activity from the local database when it runs. It then
 * builds the tweet text from a format template, and on success it shows a toast with the context
 * message and sends a telemetry event.
 */
using BravoLia.Commons.Models;
using BravoLia.Commons.Models.TypeLists;
using BravoLia.Commons.Models.Utilities;
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Runner.Commons.Models.Database;
using BravoLia.Runner.Commons.Models.Proxies;
using MvvmCross;
using System;
using System.Globalization;
using System.Threading.Tasks;
using static BravoLia.Commons.Models.TypeLists.UnitType;

namespace BravoLia.Runner.Commons.Models.CloudSync
{
    public class RequestPostTwitterActivity : IRunnerBackgroundActivity
    {
        private Guid _localActivityId;
        public string ContextMessage => _contextMessage;
        private string _sharingTextTemplate;
        private string _contextMessage;

        public RequestPostTwitterActivity(FitnessActivity fa, string sharingTextTemplate)
            : this(fa, sharingTextTemplate, string.Empty)
        {

        }

        public RequestPostTwitterActivity(FitnessActivity fa, string sharingTextTemplate, string contextMessage)
        {
            _contextMessage = contextMessage;
            _localActivityId = fa.LocalId;
            _sharingTextTemplate = sharingTextTemplate;
        }

        /// <summary>
        /// One key per local activity, so the manager queues at most one Twitter post per activity
        /// at a time.
        /// </summary>
        public string Key => $"twitter-{ _localActivityId }";
        public async Task<bool> ExecuteAction()
        {
            FitnessActivity fa = DataContext.Instance.GetFitnessActivity(_localActivityId, true);
            string message = BuildTwitterSharingString(fa);
            if (await Proxy.ShareActivityOnTwitter(fa.Id, message, true))
            {
                Mvx.IoCProvider.Resolve<IUserInteraction>().ToastNotification("Twitter", ContextMessage, _localActivityId.ToString());
                PrinovoTelemetry.SendEvent("share", "endactivity", "twitter");
                return true;
            }
            // Returns false when the share call reports failure; no toast or telemetry event is
            // sent in that case.
            return false;
        }

        private string BuildTwitterSharingString(FitnessActivity fa)
        {
            // Template slots are {0} the activity type name, {1} the distance in the user's units,
            // {2} the unit label and {3} the duration. For example, 3725 seconds formats as
            // 1:02:05 with "g", while 605 seconds gives 10:05.
            TimeSpan time = new TimeSpan(0, 0, fa.TotalSeconds);
            string sharing = string.Format(_sharingTextTemplate,
                                           FitnessActivityType.GetTypeById((int)fa.FitnessActivityTypeId).SocialDisplayName,
                                           Converters.Distance_ToUnits((UnitsTypeEnum)UserManager.Instance.User.Units, fa.TotalDistance).ToString("F", CultureInfo.CurrentUICulture),
                                           Converters.Unit_ToDistanceString((UnitsTypeEnum)UserManager.Instance.User.Units),
                                           time.Hours > 0 ? time.ToString("g") : time.ToString("mm\\:ss"));
            string hashtag = !UserManager.Instance.User.IsPremium ? $"#prinovo" : string.Empty;
            // Notes are padded with a space on each side and cut to fit 140 characters. With 88
            // fixed characters, 52 remain, so a 60-character description becomes its first 49
            // characters plus "...", 52 in all.
            int TWEET_LIMIT = 140;
            string description = string.Empty;
            if (!string.IsNullOrEmpty(fa.Notes))
            {
                int fixedContentLenght = sharing.Length + hashtag.Length;
                description = $" { fa.Notes } ";
                if (description.Length > TWEET_LIMIT - fixedContentLenght)
                {
                    description = description.Substring(0, TWEET_LIMIT - 3 - fixedContentLenght) + "...";
                }
            }
            else
            {
                // Without notes, a single space still separates the summary from the hashtag.
                description = " ";
            }

            return $"{sharing}{description}{hashtag}";
        }
    }
}

/*
 * Uploads one stored workout to Strava with a single retry. The first attempt uses the stored
 * Strava access token. If it fails, a fresh token is requested and written back into the user's
 * Strava social login so later uploads reuse it, and the upload is tried once more.
 * createActivityInternal performs each attempt and raises the toast and telemetry only on success.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BravoLia.Commons.ExternalProviders.Strava;
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Runner.Commons.Models.Database;
using BravoLia.Runner.Commons.Models.Proxies;
using MvvmCross;

namespace BravoLia.Runner.Commons.Models.CloudSync
{
	public class RequestPostStravaActivity : IRunnerBackgroundActivity
	{
		Guid _localActivityId;
		string _contextMessage;

		public string ContextMessage => _contextMessage;

		public string Key => "strava-" + _localActivityId.ToString();

		public RequestPostStravaActivity(BravoLia.Commons.Models.FitnessActivity fa, string contextMessage)
		{
			_contextMessage = contextMessage;
			_localActivityId = fa.LocalId;
		}

		public async Task<bool> ExecuteAction()
		{
			BravoLia.Commons.Models.FitnessActivity _fitnessActivity = DataContext.Instance.GetFitnessActivity(_localActivityId, true);
			Client client = new Client();
			client.authorizationToken = UserManager.Instance.User.UserSocialLogins.FirstOrDefault(p => p.LoginProvider == "Strava").AccessToken;

			var result = await createActivityInternal(_fitnessActivity, client);
			if(!result)
			{
				// A null or empty new token ends the job with the first attempt's false result,
				// without a second try.
				var newToken = await Proxy.GetNewStravaAccessToken();
				if(!string.IsNullOrEmpty(newToken))
				{
					UserManager.Instance.User.UserSocialLogins.FirstOrDefault(p => p.LoginProvider == "Strava").AccessToken = newToken;
					client.authorizationToken = newToken;
					result = await createActivityInternal(_fitnessActivity, client);
				}
			}

			return result;
		}

		private async Task<bool> createActivityInternal(BravoLia.Commons.Models.FitnessActivity _fitnessActivity, BravoLia.Commons.ExternalProviders.Strava.Client client)
		{
			string stravaStatus = await client.Create(_fitnessActivity);
			// A null or empty status means the attempt failed, which lets ExecuteAction decide
			// whether to retry.
			if(!string.IsNullOrEmpty(stravaStatus))
			{
				Mvx.IoCProvider.Resolve<IUserInteraction>().ToastNotification("Strava", ContextMessage, _localActivityId.ToString());
				PrinovoTelemetry.SendEvent("share", "endactivity", "strava");
				return true;
			}
			return false;
		}
	}
}

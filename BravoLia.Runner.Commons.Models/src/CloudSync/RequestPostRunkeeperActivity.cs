/*
 * Uploads one stored workout to Runkeeper as a background job. Only the workout's local id is kept
 * at construction, so ExecuteAction reloads the full record from the local database when it runs.
 * It then authenticates with the access token saved in the user's Runkeeper social login.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BravoLia.Commons.ExternalProviders.RunKeeper;
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Runner.Commons.Models.Database;
using BravoLia.Runner.Commons.Models.Proxies;
using MvvmCross;

namespace BravoLia.Runner.Commons.Models.CloudSync
{
	public class RequestPostRunkeeperActivity : IRunnerBackgroundActivity
	{
		Guid _localActivityId;
		string _contextMessage;

		public string ContextMessage => _contextMessage;
		/// <summary>
		/// Key combines the provider name and the local id, so each workout yields its own distinct
		/// Runkeeper job.
		/// </summary>
		public string Key => "runkeeper-" + _localActivityId.ToString();

		public RequestPostRunkeeperActivity(BravoLia.Commons.Models.FitnessActivity fa, string contextMessage)
		{
			_localActivityId = fa.LocalId;
			_contextMessage = contextMessage;
		}

		public async Task<bool> ExecuteAction()
		{
			BravoLia.Commons.Models.FitnessActivity _fitnessActivity = DataContext.Instance.GetFitnessActivity(_localActivityId, true);
			BravoLia.Commons.ExternalProviders.RunKeeper.Client client = new BravoLia.Commons.ExternalProviders.RunKeeper.Client();;
			client.authorizationToken = UserManager.Instance.User.UserSocialLogins.FirstOrDefault(p => p.LoginProvider == "Runkeeper").AccessToken;

			string runkeeperStatus = await client.Create(_fitnessActivity);
			// Any returned status other than the empty string counts as success and triggers the
			// toast and the telemetry event.
			if(runkeeperStatus != "")
			{
					Mvx.IoCProvider.Resolve<IUserInteraction>().ToastNotification("Runkeeper", ContextMessage, _localActivityId.ToString());
					PrinovoTelemetry.SendEvent("share", "endactivity", "RunKeeper");
					return true;
			}
			return false;
		}
	}
}

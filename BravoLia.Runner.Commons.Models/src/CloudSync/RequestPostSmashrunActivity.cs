/*
 * Uploads one stored workout to Smashrun as a background job, keyed by the workout's local id. At
 * run time ExecuteAction reloads the full record, chooses an access token and posts it. A
 * non-empty status is success: a toast is shown and a share telemetry event is sent.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BravoLia.Commons.ExternalProviders.Smashrun;
using BravoLia.Commons.Models;
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Runner.Commons.Models.Database;
using BravoLia.Runner.Commons.Models.Proxies;
using MvvmCross;

namespace BravoLia.Runner.Commons.Models.CloudSync
{
	public class RequestPostSmashrunActivity : IRunnerBackgroundActivity
	{
		Guid _localActivityId;
		string _contextMessage;

		public string ContextMessage => _contextMessage;
		public string Key => "smashrun-" + _localActivityId.ToString();

		public RequestPostSmashrunActivity(FitnessActivity fa, string contextMessage)
		{
			_localActivityId = fa.LocalId;
			_contextMessage = contextMessage;
		}

		public async Task<bool> ExecuteAction()
		{
			BravoLia.Commons.Models.FitnessActivity _fitnessActivity = DataContext.Instance.GetFitnessActivity(_localActivityId, true);
			BravoLia.Commons.ExternalProviders.Smashrun.Client client = new BravoLia.Commons.ExternalProviders.Smashrun.Client();

			// The exchanged token wins when it has visible characters. A null, empty or whitespace
			// result makes the upload use the access token stored on the user's Smashrun social
			// login instead.
			var token = await Proxy.SmashrunEnsureExchangeToken();
			if(string.IsNullOrWhiteSpace(token))
			{
				client.authorizationToken = UserManager.Instance.User.UserSocialLogins.FirstOrDefault(p => p.LoginProvider == "Smashrun").AccessToken;
			}
			else
			{
				client.authorizationToken = token;
			}

			string smashrunStatus = await client.Create(_fitnessActivity);
			if(!string.IsNullOrEmpty(smashrunStatus))
			{
				Mvx.IoCProvider.Resolve<IUserInteraction>().ToastNotification("Smashrun", ContextMessage, _localActivityId.ToString());
				PrinovoTelemetry.SendEvent("share", "endactivity", "Smashrun");
				return true;
			}
			return false;
		}
	}
}

/*
 * Uploads one stored workout to Sensoria as a background job. Only the local id is captured at
 * construction. ExecuteAction reloads the full workout, picks an access token and posts the
 * workout. On a non-empty status it shows a toast and sends a share telemetry event before
 * returning true.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BravoLia.Commons.ExternalProviders.Sensoria;
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Runner.Commons.Models.Database;
using BravoLia.Runner.Commons.Models.Proxies;
using MvvmCross;

namespace BravoLia.Runner.Commons.Models.CloudSync
{
	public class RequestPostSensoriaActivity : IRunnerBackgroundActivity
	{
		Guid _localActivityId;
		string _contextMessage;

		public string ContextMessage => _contextMessage;
		public string Key => "sensoria-" + _localActivityId.ToString();

		public RequestPostSensoriaActivity(BravoLia.Commons.Models.FitnessActivity fa, string contextMessage)
		{
			_localActivityId = fa.LocalId;
			_contextMessage = contextMessage;
		}

		public async Task<bool> ExecuteAction()
		{
			BravoLia.Commons.Models.FitnessActivity _fitnessActivity = DataContext.Instance.GetFitnessActivity(_localActivityId, true);
			BravoLia.Commons.ExternalProviders.Sensoria.Client client = new BravoLia.Commons.ExternalProviders.Sensoria.Client();

			// A token from the exchange call is preferred. Only when it is null, empty or
			// whitespace does the upload fall back to the access token saved with the user's
			// Sensoria social login.
			var token = await Proxy.SensoriaEnsureExchangeToken();
			if(string.IsNullOrWhiteSpace(token))
			{
				client.authorizationToken = UserManager.Instance.User.UserSocialLogins.FirstOrDefault(p => p.LoginProvider == "Sensoria").AccessToken;
			}
			else
			{
				client.authorizationToken = token;
			}

			string sensoriaStatus = await client.Create(_fitnessActivity);
			if(!string.IsNullOrEmpty(sensoriaStatus))
			{
				Mvx.IoCProvider.Resolve<IUserInteraction>().ToastNotification("Sensoria", ContextMessage, _localActivityId.ToString());
				PrinovoTelemetry.SendEvent("share", "endactivity", "Sensoria");
				return true;
			}
			return false;
		}
	}
}

/*
 * Job with a fixed key that performs no work and always reports success when executed.
 */
using System.Threading.Tasks;
using BravoLia.Runner.Commons.Models.Proxies;

namespace BravoLia.Runner.Commons.Models.CloudSync
{
	public class RequestSyncActivity : IRunnerBackgroundActivity
	{
		public string ContextMessage => "request sync";
		public string Key => "request_sync";

		public async Task<bool> ExecuteAction()
		{
			await Task.Delay(0);
			return true;
		}
	}
}

/*
 * Queued background work: an identifying key, a status message, and an async action reporting
 * success.
 */
using System.Threading.Tasks;

namespace BravoLia.Runner.Commons.Models.CloudSync
{
	public interface IRunnerBackgroundActivity
	{
		string Key { get; }
		string ContextMessage { get; }
		Task<bool> ExecuteAction();
	}
}

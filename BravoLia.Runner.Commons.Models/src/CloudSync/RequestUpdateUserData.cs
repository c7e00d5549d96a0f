/*
 * Pushes the user's settings to the cloud, then refreshes user info even when saving fails. The
 * returned result reflects only the save.
 */
using System.Threading.Tasks;
using BravoLia.Runner.Commons.Models.Database;
using BravoLia.Runner.Commons.Models.Proxies;

namespace BravoLia.Runner.Commons.Models.CloudSync
{
	public class RequestUpdateUserData : IRunnerBackgroundActivity
	{
		public string ContextMessage => "update user settings on cloud...";
		public string Key => "PostUserManagerDataActivity";

		public async Task<bool> ExecuteAction()
		{
			var saved = await UserManager.Instance.SaveUser();
			await UserManager.Instance.RefreshUserInfo();
			return saved;
		}
	}
}

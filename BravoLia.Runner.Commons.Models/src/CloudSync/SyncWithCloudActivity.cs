/*
 * Runs one full synchronisation pass of fitness activities between local storage and the cloud.
 * SyncWithCloud first processes locally deleted workouts. Then, only for an authenticated user, it
 * uploads changed workouts and reconciles the local store against the cloud list. Every loop
 * iteration goes through ThreadSleep, which pauses briefly and throws
 * ForcedStopSyncActivityException once ForceStop is set, so another caller can abort the pass
 * mid-loop. Progress is reported per item through the optional onIteration callback, the trace log
 * and the background service's sync string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BravoLia.Commons.ExternalProviders.RunKeeper;
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Runner.Commons.Models.Database;
using BravoLia.Runner.Commons.Models.Exceptions;
using BravoLia.Runner.Commons.Models.Proxies;
using BravoLia.Runner.Commons.Models.Utilities;
using MvvmCross;

namespace BravoLia.Runner.Commons.Models.CloudSync
{
	internal class SyncWithCloudActivity
	{
		BackgroundSyncManager.IterationDelegate onIteration;

		/// <summary>
		/// Checked only inside ThreadSleep, so setting it stops the pass at the next item, not
		/// immediately.
		/// </summary>
		public bool ForceStop { get; set; }

		public SyncWithCloudActivity(BackgroundSyncManager.IterationDelegate onIteration)
		{
			this.onIteration = onIteration;
			this.ForceStop = false;
		}

		public async Task<bool> SyncWithCloud()
		{
			// Deletions run even when signed out, so the local rows are still removed. The cloud
			// delete inside is skipped in that case.
			await SendDeletedActivities();
			if(UserManager.Instance.IsAuthenticated)
			{
				await SendUpdatedActivities();
				await ResyncActivitiesWithCloud();
			}
			return true;
		}

		private async Task<bool> SendUpdatedActivities()
		{
			var updatedActivities = DataContext.Instance.GetAllUpdatedFitnessActivities();
			int totalActivities = updatedActivities.Count();
			int j = 0;

			try
			{
				foreach(var activity in updatedActivities)
				{
					await ThreadSleep();

					var activityToSend = DataContext.Instance.GetFitnessActivity(activity.LocalId, true);
					var result = await Proxy.UpsertUserActivity(activityToSend);

					if(result.success)
					{
						DataContext.Instance.MarkAsSentToCloud(activityToSend);
					}

					// A 409 conflict gives the activity a new cloud id. It is not marked as sent
					// on this path.
					if(!result.success && result.status == 409)
					{
						DataContext.Instance.UpdateFitnessActivityCloudId(activityToSend, Guid.NewGuid());
					}

					LogWrite($"$$SeNdIng UpdAtEs To ClOuD... {j}/{totalActivities}");
					onIteration?.Invoke("sending updates to prinovo cloud", j, totalActivities);
					Mvx.IoCProvider.Resolve<BravoLia.Runner.Commons.Abstractions.IBackgroundService>().UpdateSyncString($"UPD {j}/{totalActivities}");
					j++;
				}
			}
			catch(BravoLia.Runner.Commons.Models.Exceptions.PrinovoUserIsGoneException)
			{
				// When the server reports the user gone, every local activity gets a fresh Id and
				// the API token is cleared. This ends the upload loop early.
				var localActivities2 = DataContext.Instance.GetAllFitnessActivities(Int32.MaxValue);
				foreach(var la2 in localActivities2)
				{
					la2.Id = Guid.NewGuid();
					DataContext.Instance.UpdateFitnessActivity(la2, false);
				}
				
				UserManager.Instance.ApiAccessToken = null;
			}
			return true;
		}

		private async Task<bool> SendDeletedActivities()
		{
			var deletedActivities = DataContext.Instance.GetAllDeletedFitnessActivities();
			int totalDeleteActivities = deletedActivities.Count();
			int i = 0;

			foreach(var activity in deletedActivities)
			{
				await ThreadSleep();

				LogWrite($"deleting activities... {i}/{totalDeleteActivities}");
				onIteration?.Invoke("deleting activities", i, totalDeleteActivities);
				Mvx.IoCProvider.Resolve<BravoLia.Runner.Commons.Abstractions.IBackgroundService>().UpdateSyncString($"DEL {i}/{totalDeleteActivities}");
				var activityToDelete = DataContext.Instance.GetFitnessActivity(activity.LocalId, false);

				if(UserManager.Instance.IsAuthenticated)
				{
					await Proxy.DeleteUserActivity(activityToDelete.Id);
				}

				// The RunKeeper copy is removed only when a url id is recorded. Its errors are
				// logged and swallowed so the local delete below still happens.
				if(UserManager.Instance.RunkeeperIsConnected)
				{
					Client.Instance.authorizationToken = UserManager.Instance.GetSocialLoginByName("Runkeeper").AccessToken;
					if(!string.IsNullOrWhiteSpace(activityToDelete.RunkeeperUrlId))
					{
						LogWrite($"deleting runkeeper activity... {i}/{totalDeleteActivities}");
						onIteration?.Invoke("deleting runkeeper activity", i, totalDeleteActivities);
						try
						{
							await Client.Instance.Delete(activityToDelete.RunkeeperUrlId);
						}
						catch(Exception e)
						{
							LogWrite("error deleting activity on RunKeeper " + e.Message);
						}
					}
				}

				DataContext.Instance.DeleteFitnessActivity(activityToDelete);
				i++;
			}

			return true;
		}

		private async Task<bool> ResyncActivitiesWithCloud()
		{
			var localActivities = DataContext.Instance.GetAllFitnessActivities(Int32.MaxValue).ToList();

			// A null remote list skips reconciliation entirely and leaves local data untouched.
			var remoteActivities = await Proxy.GetAllUserActivities();

			if(remoteActivities != null)
			{
				int i = 0;
				// The total counts each remote and each local item once. With 3 remote, 2 local
				// and 1 match: the match adds 2, the other two remotes add 1 each, and the one
				// leftover local adds 1, reaching 5.
				int totalActivities = remoteActivities.Count() + localActivities.Count();

				if(localActivities != null && remoteActivities != null)
				{
					foreach(var remote in remoteActivities)
					{
						await ThreadSleep();
						// Matching uses the cloud Id, not LocalId. A match with differing data is
						// replaced by the remote copy, and an unmatched remote is created locally.
						var found = localActivities.Where(a => a.Id == remote.Id).FirstOrDefault();
						if(found != null)
						{
							if(!found.HaveSameDataOf(remote))
							{
								DataContext.Instance.DeleteFitnessActivity(found);
								DataContext.Instance.CreateFitnessActivity(remote, true);
							}

							// Removing matches leaves only workouts absent from the cloud, which
							// the next loop deletes unless they still await upload.
							localActivities.Remove(found);

							i++;
						}
						else
						{
							DataContext.Instance.CreateFitnessActivity(remote, true);
						}
						i++;
						onIteration?.Invoke("sync local activity with the cloud...", i, totalActivities);

						LogWrite($"$$SyNkInG wItH cLoUd - iteration {i}/{totalActivities}");
						Mvx.IoCProvider.Resolve<BravoLia.Runner.Commons.Abstractions.IBackgroundService>().UpdateSyncString($"SYNC <->{i}/{totalActivities}");
					}

					// These local orphans have no remote counterpart; those not awaiting upload are deleted.
					var pendingUpload = DataContext.Instance.GetAllUpdatedFitnessActivities().Select(a => a.LocalId).ToList();
					foreach(var local in localActivities)
					{
						await ThreadSleep();
						if(!pendingUpload.Contains(local.LocalId))
						{
							DataContext.Instance.DeleteFitnessActivity(local);
						}
						i++;
						onIteration?.Invoke("deleting orphan local activities...", i, totalActivities);
						LogWrite($"$$deleting orphan activities - iterarion {i}/{totalActivities}");
					}
				}
			}
			return true;
		}

		private async Task<bool> ThreadSleep()
		{
			// Waits 20 ms before each item. The forced-stop exception is not caught anywhere in
			// this class, so it propagates out of SyncWithCloud.
			await Task.Delay(20);
			if(ForceStop)
			{
				LogWrite("Forced stop");
				throw new ForcedStopSyncActivityException();
			}
			return true;
		}

		private void LogWrite(string s, params object[] args)
		{
			PrinovoLogger<SyncWithCloudActivity>.Trace(s, args);
		}
	}
}

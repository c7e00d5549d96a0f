/*
 * Mirrors a running activity in progress to the cloud service and, optionally, to RunKeeper, and
 * reads incoming messages aloud. Each Iteration call does one step: it registers the live activity
 * if needed, then pushes up to thirty unsent fitness points and thirty unsent heart points. It
 * marks them sent and persists the flags through DataContext, so the next call continues from
 * there. EndLiveActivity closes the cloud activity and, if a RunKeeper id exists, flushes a final
 * batch before closing it. All of this runs only for premium users with live activity enabled.
 */
using BravoLia.Commons.Models;
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Runner.Commons.Models.Database;
using BravoLia.Runner.Commons.Models.Proxies;
using BravoLia.Runner.Commons.Models.Utilities;
using MvvmCross;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;


namespace BravoLia.Runner.Commons.Models.Running
{
	class RunningLiveManager
	{
		/// <summary>
		/// Batch limit per update for each kind of point and for each destination.
		/// </summary>
		private const int MAX_POINTS = 30;
		/// <summary>
		/// Most messages accepted and spoken in one Iteration.
		/// </summary>
		private const int MAX_READMESSAGES = 5;

		/// <summary>
		/// Set only after a successful cloud begin. While it is false, every Iteration retries both
		/// the begin and the Twitter share.
		/// </summary>
		private bool PrinovoCloudLiveActivityCreated;
		/// <summary>
		/// Starts at construction time, so only messages newer than this manager are read. Each
		/// accepted message moves it forward.
		/// </summary>
		DateTimeOffset LastMessageReadDateTime = DateTime.Now;
		RunningDataContext _runningDataContext;
		internal RunningLiveManager(RunningDataContext rdc)
		{
			this._runningDataContext = rdc;

			this.PrinovoCloudLiveActivityCreated = false;
		}

		public async Task<bool> Iteration()
		{
			if (UserManager.Instance.User.IsPremium && UserManager.Instance.User.Settings.LiveActivity)
			{
				if (PrinovoCloudLiveActivityCreated == false)
				{
					await PrinovoCloud_Begin();
					await PrinovoCloud_SocialMessages();
				}

				// This is checked again instead of using else, so a begin that just succeeded also
				// sends its first update in the same call.
				if (PrinovoCloudLiveActivityCreated == true)
				{
					await PrinovoCloud_Update();
				}

				if (UserManager.Instance.RunkeeperIsConnected && UserManager.Instance.User.Settings.LiveActivity_RunKeeper)
				{
					// The RunKeeper id on the activity serves as the begin flag. It is persisted,
					// so an activity that already has an id is not begun again.
					if (String.IsNullOrEmpty(_runningDataContext.FitnessActivity.RunkeeperUrlId))
					{
						await RunKeeper_Begin();
					}

					if (!String.IsNullOrEmpty(_runningDataContext.FitnessActivity.RunkeeperUrlId))
					{
						await RunKeeper_Update();
					}
				}

				if (UserManager.Instance.User.Settings.Audio_Cue && UserManager.Instance.User.Settings.LiveActivityAudioMessages)
				{
					await _manageLiveMessages();
				}
			}

			return true;
		}

		public async Task<bool> EndLiveActivity()
		{
			if (UserManager.Instance.User.IsPremium && UserManager.Instance.User.Settings.LiveActivity)
			{
				// This is called whenever the gate passes, whether or not the cloud begin
				// succeeded.
				await PrinovoCloud_End();

				if (UserManager.Instance.RunkeeperIsConnected && UserManager.Instance.User.Settings.LiveActivity_RunKeeper && !String.IsNullOrEmpty(_runningDataContext.FitnessActivity.RunkeeperUrlId))
				{
					// A final update flushes pending points before the RunKeeper activity is
					// closed.
					await RunKeeper_Update();
					await RunKeeper_End();
				}
			}
			return true;
		}


		/// <summary>
		/// Accepts messages newer than the cursor, up to five, and moves the cursor to each
		/// accepted timestamp. Messages are therefore picked up only in increasing time order. For
		/// example, with messages at times 2 then 1, time 2 is read and time 1 is skipped. A sixth
		/// message stays newer than the cursor and is read on the next call.
		/// </summary>
		private async Task<bool> _manageLiveMessages()
		{
			List<BravoLia.Commons.Models.Message> toRead = new List<Message>();
			var messages = await Proxy.LiveActivityGetMessages();

			if (messages != null)
			{
				int c = 0;
				foreach (var message in messages)
				{
					if (message.timestamp > LastMessageReadDateTime && c < MAX_READMESSAGES)
					{
						toRead.Add(message);
						LastMessageReadDateTime = message.timestamp;
						c++;
						PrinovoTelemetry.AudioMessageReceived();
					}
				}
			}

			// This is called even with an empty list, in which case nothing is spoken.
			await _speakMessages(toRead);

			return true;
		}
		/// <summary>
		/// Joins all messages into one cue using the culture's format string, with the sender as
		/// {0} and the body as {1}. It then speaks the cue once with the tick.
		/// </summary>
		private async Task<bool> _speakMessages(List<BravoLia.Commons.Models.Message> messages)
		{
			if (messages != null && messages.Count() > 0)
			{
				StringBuilder sb = new StringBuilder();
				foreach (var message in messages)
				{
					sb.AppendFormat(_runningDataContext.culture.Speak_Messages, message.from, message.body);
				}
				await _speak(sb.ToString(), true);
			}

			return true;
		}

		

		/// <summary>
		/// Blank cues are skipped. Any exception from resolving or running the speech service is
		/// swallowed, so speech failures do not escape into Iteration.
		/// </summary>
		private async Task _speak(string cue, bool _PlayTriangleTick = false)
		{
			if (!String.IsNullOrWhiteSpace(cue))
			{
				try
				{
					await Mvx.IoCProvider.Resolve<IText2Speech>().Speak(_PlayTriangleTick, cue);
				}catch(Exception e){}
			}	
		}

		#region PrinovoCloud
		/// <summary>
		/// Posts a Twitter share of the activity with localized text from the shared resources,
		/// only when Twitter is connected and enabled in settings.
		/// </summary>
		private async Task<bool> PrinovoCloud_SocialMessages()
		{
			var binder = new FallbackLanguageBinder("BravoLia.Commons.Resources", "Shared");

			if (UserManager.Instance.TwitterIsConnected && UserManager.Instance.User.Settings.LiveActivityTwitter)
			{
				await Proxy.ShareLiveActivityOnTwitter(_runningDataContext.FitnessActivity.LocalId, binder.GetText("String_LiveActivity_Twitter"), true);
			}
			return true;
		}
		/// <summary>
		/// Registers the activity with the cloud using its local id, types and start date. Success
		/// sets the created flag and records telemetry. An unauthorized reply turns off the user's
		/// live-activity setting, which closes the gate in Iteration and EndLiveActivity. Any other
		/// result leaves the flag false, so the next Iteration retries.
		/// </summary>
		private async Task<bool> PrinovoCloud_Begin()
		{
			var r = await Proxy.LiveActivityBegin(new LiveActivityBegin()
			{
				FitnessActivityId = _runningDataContext.FitnessActivity.LocalId,
				FitnessActivityTypeId = _runningDataContext.FitnessActivity.FitnessActivityTypeId,
				FitnessActivityTypeOtherName = _runningDataContext.FitnessActivity.FitnessActivityTypeOtherName,
				FitnessEquipmentTypeId = _runningDataContext.FitnessActivity.FitnessEquipmentTypeId,
				StartDate = _runningDataContext.FitnessActivity.StartDate
			});

			if (r == Proxy.LiveUpdateResult.Successfully)
			{
				PrinovoCloudLiveActivityCreated = true;
				PrinovoTelemetry.StartLiveActivity();
			}

			if (r == Proxy.LiveUpdateResult.UnAnthorized)
			{
				UserManager.Instance.User.Settings.LiveActivity = false;
			}

			return true;
		}
		private async Task<bool> PrinovoCloud_Update()
		{
			LiveActivityUpdate liveUpdate = new LiveActivityUpdate();

			var localFitnessActivityPoints = _runningDataContext.LocalFitnessActivityPoints;
			var localHeartActivityPoints = _runningDataContext.LocalHeartActivityPoints;

			// Totals come from the activity, and AverageHeartRate carries the current heart rate.
			liveUpdate.TotalCalories = _runningDataContext.FitnessActivity.TotalCalories;
			liveUpdate.TotalClimb = _runningDataContext.FitnessActivity.TotalClimb;
			liveUpdate.TotalDistance = _runningDataContext.FitnessActivity.TotalDistance;
			liveUpdate.TotalSeconds = _runningDataContext.FitnessActivity.TotalSeconds;
			liveUpdate.TotalSteps = _runningDataContext.FitnessActivity.TotalSteps;
			liveUpdate.AverageHeartRate = _runningDataContext.CurrentHeartRate;

			// Sorting by timestamp before Take sends the oldest backlog first. For example, 45
			// unsent points go out as 30 now and 15 on the next call.
			var sendingLocalPoints = localFitnessActivityPoints.Where(a => a.SentToPrinovo == false).OrderBy(a => a.ActivityTimestamp).Take(MAX_POINTS).ToArray();
			var core_FitnessActivityPoints = LocalFitnessActivityPoint.ToFitnessActivityPoint(sendingLocalPoints);

			var sendingLocalHRPoints = localHeartActivityPoints.Where(a => a.SentToPrinovo == false).OrderBy(a => a.ActivityTimestamp).Take(MAX_POINTS).ToArray();
			var core_HeartActivityPoints = LocalHeartActivityPoint.ToHeartActivityPoints(sendingLocalHRPoints);

			liveUpdate.FitnessActivityPoints = core_FitnessActivityPoints;
			liveUpdate.HeartActivityPoints = core_HeartActivityPoints;

			// Totals are never sent on their own: with no pending points, nothing is sent.
			if (liveUpdate.FitnessActivityPoints.Count() > 0 || liveUpdate.HeartActivityPoints.Count() > 0)
			{
				var r = await Proxy.LiveActivityUpdate(liveUpdate);
				// Points are flagged and saved only after success, so a failed send retries the
				// same points next time.
				if (r == Proxy.LiveUpdateResult.Successfully)
				{						
					if (sendingLocalPoints != null)
					{
						foreach (var a in sendingLocalPoints)
						{
							a.SentToPrinovo = true;
						}
						DataContext.Instance.UpdateFitnessActivityPoints(sendingLocalPoints);
					}

					if (sendingLocalHRPoints != null)
					{
						foreach (var a in sendingLocalHRPoints)
						{
							a.SentToPrinovo = true;
						}
						DataContext.Instance.UpdateHeartActivityPoints(sendingLocalHRPoints);
					}
				}

				// An unauthorized reply disables live activity for later iterations, as in the
				// begin step.
				if (r == Proxy.LiveUpdateResult.UnAnthorized)
				{
					UserManager.Instance.User.Settings.LiveActivity = false;
				}
			}

			return true;
		}
		private async Task<bool> PrinovoCloud_End()
		{
			await Proxy.LiveActivityEnd();

			return true;
		}
		#endregion


		#region Social
		/// <summary>
		/// Requires FitnessEquipmentTypeId to have a value. The start time uses the "R" (RFC 1123)
		/// format, and types are sent by their internal names. The returned id is stored on the
		/// activity and saved, so later iterations switch to updates. An empty id makes the next
		/// Iteration try the begin again.
		/// </summary>
		private async Task<bool> RunKeeper_Begin()
		{
			var liveFitnessActivity = new BravoLia.Commons.ExternalProviders.RunKeeper.LiveFitnessActivity()
			{
				equipment  = BravoLia.Commons.Models.TypeLists.EquipmentType.GetEquipmentTypeById((int)_runningDataContext.FitnessActivity.FitnessEquipmentTypeId.Value).InternalName,
				secondary_type = _runningDataContext.FitnessActivity.FitnessActivityTypeOtherName,
				start_time = _runningDataContext.FitnessActivity.StartDate.ToString("R"),
				type = BravoLia.Commons.Models.TypeLists.FitnessActivityType.GetTypeById((int)_runningDataContext.FitnessActivity.FitnessActivityTypeId).InternalName
			};

			BravoLia.Commons.ExternalProviders.RunKeeper.Client.Instance.authorizationToken = UserManager.Instance.GetSocialLoginByName("Runkeeper").AccessToken;

			var r = await BravoLia.Commons.ExternalProviders.RunKeeper.Client.Instance.LiveActivityBegin(liveFitnessActivity);
			_runningDataContext.FitnessActivity.RunkeeperUrlId = r;
			DataContext.Instance.UpdateFitnessActivity(_runningDataContext.FitnessActivity, false);

			return true;
		}
		private async Task<bool> RunKeeper_Update()
		{
			var localFitnessActivityPoints = _runningDataContext.LocalFitnessActivityPoints;
			var localHeartActivityPoints = _runningDataContext.LocalHeartActivityPoints;

			// Only fitness points with both coordinates qualify, since each becomes a path entry.
			// Altitude is sent as 0, and the point type is mapped by its key.
			var sendingLocalPoints = localFitnessActivityPoints
				.Where(a => (!a.SentToRunKeeper && a.Latitude != null && a.Longitude != null ))
				.OrderBy(a => a.ActivityTimestamp)
				.Take(MAX_POINTS)
				.ToArray();
			
			var sendingLocalHRPoints = localHeartActivityPoints
				.Where(a => (!a.SentToRunKeeper))
				.OrderBy(a => a.ActivityTimestamp)
				.Take(MAX_POINTS)
				.ToArray();


			// Heart points go out only alongside at least one GPS point. With no GPS point
			// pending, nothing is sent and heart points stay unsent.
			if (sendingLocalPoints != null && sendingLocalPoints.Count() > 0)
			{
				var listOfPaths = new BravoLia.Commons.ExternalProviders.RunKeeper.path[sendingLocalPoints.Count()];
				for (int i = 0; i < sendingLocalPoints.Count(); i++)
				{
					listOfPaths[i] = new BravoLia.Commons.ExternalProviders.RunKeeper.path()
					{
						altitude = 0,
						latitude = sendingLocalPoints[i].Latitude.Value,
						longitude = sendingLocalPoints[i].Longitude.Value,
						timestamp = sendingLocalPoints[i].ActivityTimestamp,
						type = BravoLia.Commons.Models.FitnessActivityPoint.GetPointTypeByKey(sendingLocalPoints[i].PointType).Value
					};
				}

				var listOfHeartRates = new BravoLia.Commons.ExternalProviders.RunKeeper.heartRate[sendingLocalHRPoints.Count()];
				for (int i = 0; i < sendingLocalHRPoints.Count(); i++)
				{
					listOfHeartRates[i] = new BravoLia.Commons.ExternalProviders.RunKeeper.heartRate()
					{
						timestamp = sendingLocalHRPoints[i].ActivityTimestamp,
						heart_rate = sendingLocalHRPoints[i].Value
					};
				}

				var liveFitnessActivityUpdate = new BravoLia.Commons.ExternalProviders.RunKeeper.LiveFitnessActivityUpdate()
				{
					path = listOfPaths,
					heart_rate = listOfHeartRates
				};

				// The shared client is given the user's current Runkeeper access token before each
				// request.
				BravoLia.Commons.ExternalProviders.RunKeeper.Client.Instance.authorizationToken = UserManager.Instance.GetSocialLoginByName("Runkeeper").AccessToken;

				var r = await BravoLia.Commons.ExternalProviders.RunKeeper.Client.Instance.LiveActivityUpdate(_runningDataContext.FitnessActivity.RunkeeperUrlId, liveFitnessActivityUpdate);

				// On success both batches are flagged SentToRunKeeper and saved. These flags are
				// separate from SentToPrinovo, so each point is tracked per destination.
				if (r)
				{
					if (sendingLocalPoints != null)
					{
						foreach (var a in sendingLocalPoints)
						{
							a.SentToRunKeeper = true;
						}
						DataContext.Instance.UpdateFitnessActivityPoints(sendingLocalPoints);
					}

					if (sendingLocalHRPoints != null)
					{
						foreach (var a in sendingLocalHRPoints)
						{
							a.SentToRunKeeper = true;
						}
						DataContext.Instance.UpdateHeartActivityPoints(sendingLocalHRPoints);
					}
				}
			}

			return true;
		}
		/// <summary>
		/// Closes the RunKeeper activity, with the user's auto-pause preference as detect_pauses
		/// and empty notes. The result is not checked.
		/// </summary>
		private async Task<bool> RunKeeper_End()
		{
			var liveFitnessActivityCompletion = new BravoLia.Commons.ExternalProviders.RunKeeper.LiveFitnessActivityCompletion()
			{
				detect_pauses = UserManager.Instance.User.Settings.AutoPauseRunKeeper,
				notes = ""
			};

			BravoLia.Commons.ExternalProviders.RunKeeper.Client.Instance.authorizationToken = UserManager.Instance.GetSocialLoginByName("Runkeeper").AccessToken;

			await BravoLia.Commons.ExternalProviders.RunKeeper.Client.Instance.LiveActivityEnd(_runningDataContext.FitnessActivity.RunkeeperUrlId, liveFitnessActivityCompletion);

			return true;
		}
		#endregion
	}
}

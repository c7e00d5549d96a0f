/*
 * Drives a running session on a shared singleton with two polling loops: a fast loop every second
 * and a slow loop every ten seconds. Each loop calls the matching RunningDataContext iteration and
 * raises its UI event. Stop ends both loops, clears subscribers, raises OnEnd and queues a cloud
 * sync. Only the fast loop calls EndActivity, once its loop exits.
 */
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Runner.Commons.Models.Utilities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BravoLia.Runner.Commons.Models.Running
{
	public class RunningScheduler
	{
		public delegate void UpdateUI();

		private readonly int CONST_SLOWUPDATE = 10*1000;
		private readonly int CONST_FASTUPDATE = 1* 1000;

		private static RunningScheduler _runningScheduler;
		private bool bEnd;		
		/// <summary>
		/// Each loop captures this value when it starts. Stop increments it, so a loop from an
		/// earlier run exits even after a new start has reset bEnd to false.
		/// </summary>
		private int _runGeneration;

		public event UpdateUI OnUpdateUIFast;
		public event UpdateUI OnUpdateUISlow;
		public event UpdateUI OnEnd;

		public static RunningScheduler Instance
		{
			get
			{
				if (_runningScheduler == null)
				{
					_runningScheduler = new RunningScheduler();
				}
					
				return _runningScheduler;
			}
		}

		public RunningScheduler()
		{				
		}

		public async Task<bool> StartFastScheduler()
		{
			bEnd = false;
			int runGeneration = _runGeneration;
			LogWrite("FAST start");

			RunningDataContext.Instance.CurrentGpsDevice?.ClearCache();
			RunningDataContext.Instance.CurrentPedometer?.Initialize();
			RunningDataContext.Instance.CurrentPedometer?.Start();

			while (!bEnd && runGeneration == _runGeneration)
			{
				// The delay comes first, so the first iteration runs one interval after start. A
				// loop sees Stop only after its current delay and iteration finish.
				await Task.Delay(this.CONST_FASTUPDATE);		
				LogWrite("FAST iteration");
				try
				{
					await RunningDataContext.Instance.FastIteration();
					OnUpdateUIFast?.Invoke();
				}
				catch (Exception e)
				{
					PrinovoTelemetry.SendException(e, new Dictionary<string, string>() { { "activity", Newtonsoft.Json.JsonConvert.SerializeObject(RunningDataContext.Instance.FitnessActivity, Newtonsoft.Json.Formatting.Indented) } }
						, new Dictionary<string, string>() { { "trace.txt", PrinovoLogger<RunningScheduler>.GetLastTraces() } });
				}
			}
			// Runs after the loop ends, whether it ended through bEnd or through a generation
			// change.
			await RunningDataContext.Instance.EndActivity();
			LogWrite("FAST end");
			return true;
		}

		public async Task<bool> StartSlowScheduler()
		{
			bEnd = false;
			int runGeneration = _runGeneration;
			LogWrite("SLOW start");
			while (!bEnd && runGeneration == _runGeneration)
			{
				await Task.Delay(this.CONST_SLOWUPDATE);
				try
				{
					LogWrite("SLOW iteration");
					await RunningDataContext.Instance.SlowIteration();
					OnUpdateUISlow?.Invoke();
				}
				catch(Exception e)
				{
					PrinovoTelemetry.SendException(e, new Dictionary<string, string>() { { "activity", Newtonsoft.Json.JsonConvert.SerializeObject(RunningDataContext.Instance.FitnessActivity, Newtonsoft.Json.Formatting.Indented) } }
						, new Dictionary<string, string>() { { "trace.txt", PrinovoLogger<RunningScheduler>.GetLastTraces() } });
				}
			}

			LogWrite("SLOW end");
			return true;
		}

		public void Stop()
		{
			bEnd = true;
			_runGeneration++;

			// The UI handlers from this run are removed, so a later run starts with no
			// subscribers.
			var delegateList = OnUpdateUIFast?.GetInvocationList();
			if (delegateList != null)
			{
				foreach (var del in delegateList)
				{
					OnUpdateUIFast -= del as UpdateUI;
				}
			}

			delegateList = OnUpdateUISlow?.GetInvocationList();
			if (delegateList != null)
			{
				foreach (var del in delegateList)
				{
					OnUpdateUISlow -= del as UpdateUI;
				}
			}

			// OnEnd fires before its handlers are removed, so each subscriber is notified once per
			// Stop.
			OnEnd?.Invoke();
			delegateList = OnEnd?.GetInvocationList();
			if (delegateList != null)
			{
				foreach (var del in delegateList)
				{
					OnEnd -= del as UpdateUI;
				}
			}


			BravoLia.Runner.Commons.Models.CloudSync.BackgroundSyncManager.Instance.Push(new BravoLia.Runner.Commons.Models.CloudSync.RequestSyncActivity());
		}
		
		private void LogWrite(string s, params object[] args)
		{
			PrinovoLogger<RunningScheduler>.Trace(s, args);
		}
	}
}

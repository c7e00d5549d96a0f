/*
 * Runs one app-wide queue of background work for a signed-in user, plus an optional full cloud
 * sync. Callers Push activities, which are deduplicated by Key, or push a RequestSyncActivity,
 * which only sets a flag. ExecuteAsync or Execute then drains everything in one pass that is
 * guarded against reentry. Each pass is wrapped in the background service's StartSync and
 * StopSync, reports progress through OnBegin, OnIteration and OnEnd, and sends failures to
 * telemetry, while ForceStop can interrupt it from another thread through the shared stop flag and
 * the running cloud sync.
 */
using BravoLia.Commons.Abstractions;
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Runner.Commons.Models.Exceptions;
using BravoLia.Runner.Commons.Models.Proxies;
using BravoLia.Runner.Commons.Models.Utilities;
using MvvmCross;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace BravoLia.Runner.Commons.Models.CloudSync
{
    public class BackgroundSyncManager
    {
        /// <summary>
        /// Holds 1 while a pass of Execute runs and 0 otherwise; it is changed only through
        /// Interlocked, so two callers cannot both start a pass.
        /// </summary>
        private int currentRunning = 0;
        private bool _forceStop { get; set; }

        public delegate void BeginDelegate();
        public delegate void IterationDelegate(string message, int value, int max);
        public delegate void EndDelegate();

        public event BeginDelegate? OnBegin;
        public event IterationDelegate? OnIteration;
        public event EndDelegate? OnEnd;

        private BackgroundSyncManager()
        {
            currentRunning = 0;
            runSyncActivity = false;
            activities = new Dictionary<string, IRunnerBackgroundActivity>();
        }

        /// <summary>
        /// Set only while the cloud sync step runs, so that ForceStop can reach it; it is null at
        /// all other times.
        /// </summary>
        private SyncWithCloudActivity _sync = null;

        private static BackgroundSyncManager _instance = null;
        public static BackgroundSyncManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new BackgroundSyncManager();
                }
                return _instance;
            }
        }

        private Dictionary<string, IRunnerBackgroundActivity> activities;

        private bool runSyncActivity = false;

        /// <summary>
        /// A RequestSyncActivity is never queued; it only schedules a cloud sync for the next pass.
        /// Other activities are stored under their Key, and a later push with a key that is already
        /// queued is ignored, so the first instance is kept.
        /// </summary>
        public void Push(IRunnerBackgroundActivity activity)
        {
            if (activity is RequestSyncActivity)
            {
                runSyncActivity = true;
                return;
            }

            lock (activities)
            {
                if (!activities.ContainsKey(activity.Key))
                {
                    activities.Add(activity.Key, activity);
                }
            }
        }

        public void ExecuteAsync()
        {
            _ = Task.Run(async () =>
              {
                  _ = await Instance.Execute();
              });
        }

        public async Task<bool> Execute()
        {
            // Returns false at once if another pass holds the flag. Otherwise it returns true,
            // even when the pass failed or had nothing to do.
            if (Interlocked.CompareExchange(ref currentRunning, 1, 0) != 0)
            {
                LogWrite("CloudSyncManager - Execute Skip");
                return false;
            }

            IBackgroundService backgroundService = Mvx.IoCProvider.Resolve<IBackgroundService>();
            backgroundService.StartSync();

            _forceStop = false;
            if (UserManager.Instance.IsAuthenticated)
            {
                if (runSyncActivity || ActivityCount() > 0)
                {
                    IRunnerBackgroundActivity? activity = null;
                    OnBegin?.Invoke();
                    try
                    {
                        _sync = new SyncWithCloudActivity(OnIteration);

                        if (runSyncActivity)
                        {
                            await _sync.SyncWithCloud();
                            runSyncActivity = false;
                        }
                        _sync = null;
                        // total is read only once. Activities pushed during the loop still run,
                        // but they push current past total: with 2 queued and one pushed during
                        // the first, the labels read 0/2, 1/2, 2/2.
                        int total = ActivityCount();
                        int current = 0;

                        while (ActivityCount() > 0)
                        {
                            activity = NextActivity();
                            OnIteration?.Invoke(activity.Key, current, total);
                            Mvx.IoCProvider.Resolve<IBackgroundService>().UpdateSyncString($"{current}/{total}");
                            await activity.ExecuteAction();
                            current++;
                            // Removal happens after ExecuteAction finishes, whatever bool it
                            // returns. If it throws, the loop is left with that activity still
                            // queued for a later pass.
                            lock (activities)
                            {
                                _ = activities.Remove(activity.Key);
                            }
                        }
                    }
                    catch (ForcedStopSyncActivityException)
                    {
                        LogWrite("CloudSyncManager - STOP Requested");
                    }
                    catch (Exception ex)
                    {

                        LogWrite("CloudSyncManager", ex.Message);
                        // Serializes the activity that was running when the error happened; this
                        // is null if the error came from the cloud sync step, before the loop.
                        Dictionary<string, string> propriedades = new Dictionary<string, string>()
                        {
                            {"currentActivity", JsonConvert.SerializeObject(activity,Formatting.Indented) }
                        };

                        Dictionary<string, string> attachments = new Dictionary<string, string>()
                        {
                            {"trace.txt", Utilities.PrinovoLogger<BackgroundSyncManager>.GetLastTraces() }
                        };

                        PrinovoTelemetry.SendException(ex, propriedades, attachments);
                    }
                    OnEnd?.Invoke();
                }
            }
            backgroundService.StopSync();
            // Reset after StopSync, so a new pass can start only once this one has fully ended.
            _ = Interlocked.Exchange(ref currentRunning, 0);
            return true;
        }

        public void ForceStop()
        {
            _forceStop = true;
            if (_sync != null)
            {
                _sync.ForceStop = true;
            }
        }

        /// <summary>
        /// Pauses 20 ms, then throws ForcedStopSyncActivityException if ForceStop was called;
        /// Execute logs that as a requested stop rather than as an error.
        /// </summary>
        private async Task<bool> ThreadSleep()
        {
            await Task.Delay(20);
            if (_forceStop)
            {
                LogWrite("Forced stop");
                throw new ForcedStopSyncActivityException();
            }

            return true;

        }

        private int ActivityCount()
        {
            lock (activities)
            {
                return activities.Count;
            }
        }

        private IRunnerBackgroundActivity NextActivity()
        {
            lock (activities)
            {
                // Dictionary enumeration order is not specified, so activities are not guaranteed
                // to run in the order they were pushed.
                return activities.FirstOrDefault().Value;
            }
        }

        private void LogWrite(string s, params object[] args)
        {
            PrinovoLogger<BackgroundSyncManager>.Trace(s, args);
        }

    }
}

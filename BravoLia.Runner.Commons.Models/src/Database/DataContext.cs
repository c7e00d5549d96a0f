/*
 * Serves as the one shared store for workouts and their timed samples, kept in three SQLite tables
 * behind a single connection taken from a platform service resolved through MvvmCross. Activity
 * rows are turned into FitnessActivity objects on the way out and built from them on the way in.
 * Sample rows are linked to their workout by its LocalId. Flags on the activity row carry its
 * state: IsCurrentActivity marks the workout being recorded, IsDeleted hides a row without
 * removing it, and SentToPrinovo set to false queues it for upload. Most methods lock on the
 * connection so that calls from different threads run one at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BravoLia.Commons.Models;
using BravoLia.Runner.Commons.Abstractions;
using MvvmCross;
using SQLite;

namespace BravoLia.Runner.Commons.Models.Database
{
    public class DataContext
    {
        /// <summary>
        /// Platform service that supplies the open connection and can delete the database file; it
        /// is resolved again each time a connection is opened.
        /// </summary>
        private ISQLitePlatformSpecific mysqlite;
        private SQLiteConnection connection;
        /// <summary>
        /// Built on first use of the property, and building it opens the connection and makes sure
        /// the tables exist, so every caller shares this one connection.
        /// </summary>
        public static DataContext Instance { get; } = new DataContext();

        private DataContext()
        {
            // CreateDb must run first because the table step uses the connection it sets.
            CreateDb();
            CheckAndUpgradeDB();
        }

        private void CreateDb()
        {
            Mvx.IoCProvider.TryResolve(out mysqlite);
            // The file location and open options come from the platform service, not from this
            // class.
            connection = mysqlite.Connection;
        }


        void CheckAndUpgradeDB()
        {
            // sqlite-net CreateTable creates a missing table and adds columns for properties the
            // existing table lacks, so running this on every open brings older databases in line
            // with the row classes.
            connection.CreateTable<LocalFitnessActivity>();
            connection.CreateTable<LocalFitnessActivityPoint>();
            connection.CreateTable<LocalHeartActivityPoint>();
        }

        /// <summary>
        /// Time-weighted mean: each reading is weighted by the time since the previous reading (the
        /// first by its own timestamp), and the sum is divided by the last timestamp. Example:
        /// readings 100 at t=10 and 120 at t=20 give v = 10*100 + 10*120 = 2200, then 2200 / 20 =
        /// 110.
        /// </summary>
        private int _calculateAverageHeartRate(IEnumerable<LocalHeartActivityPoint> hearts)
        {
            double v = 0.0;
            double laepoint = 0.0;
            foreach(var p  in hearts)
            {
                v += (p.ActivityTimestamp-laepoint) * p.Value;
                laepoint = p.ActivityTimestamp;
            }
            // With no readings, or only zero values, the sum stays 0 and 0 is returned without
            // dividing.
            if (v == 0.0)
            {
                return 0;
            }
            // The cast truncates, so 110.9 becomes 110.
            return (int)(v / laepoint);
        }

        public void ResetDb()
        {
            // The connection is closed before the file is deleted; CreateDb then opens a fresh
            // connection and the tables are created again, empty.
            connection.Close();
            GC.Collect();
            Mvx.IoCProvider.TryResolve(out mysqlite);
            mysqlite.DeleteFile();
            CreateDb();
            CheckAndUpgradeDB();
        }

        /// <summary>
        /// Lists finished, non-deleted workouts newest first, at most take of them. The default
        /// int.MaxValue means no limit. Sample points are not loaded.
        /// </summary>
        public IEnumerable<FitnessActivity> GetAllFitnessActivities(int take = int.MaxValue)
        {
            lock (connection)
            {
                var res = connection.Table<LocalFitnessActivity>().Where(a=>!a.IsCurrentActivity && !a.IsDeleted).OrderByDescending(p=>p.StartDate).Take(take).ToArray();
                var res2 = new FitnessActivity[res.Count()];
                for (int i = 0; i < res.Count(); i++) {
                    res2[i] = res[i].ToFitnessActivity();
                }
                return res2;
            }
        }
        /// <summary>
        /// Returns finished, non-deleted workouts whose SentToPrinovo flag is false, meaning rows
        /// created or changed locally and not yet marked as sent. They come in no set order.
        /// </summary>
        public IEnumerable<FitnessActivity> GetAllUpdatedFitnessActivities()
        {
            lock (connection)
            {
                var res = connection.Table<LocalFitnessActivity>().Where(a => !a.SentToPrinovo && !a.IsCurrentActivity && !a.IsDeleted).ToArray();
                var res2 = new FitnessActivity[res.Count()];
                for (int i = 0; i < res.Count(); i++)
                {
                    res2[i] = res[i].ToFitnessActivity();
                }
                return res2;
            }
        }
        /// <summary>
        /// Returns every soft-deleted row, whatever its other flags.
        /// </summary>
        public IEnumerable<FitnessActivity> GetAllDeletedFitnessActivities()
        {
            lock (connection)
            {
                var res = connection.Table<LocalFitnessActivity>().Where(a => a.IsDeleted).ToArray();
                var res2 = new FitnessActivity[res.Count()];
                for (int i = 0; i < res.Count(); i++)
                {
                    res2[i] = res[i].ToFitnessActivity();
                }
                return res2;
            }
        }

        public FitnessActivity GetFitnessActivityByStartActivityDate(DateTimeOffset startDate)
        {
            lock (connection)
            {
                // Milliseconds are dropped so the value matches a StartDate written by
                // LocalFitnessActivity.FromActivity, which keeps whole seconds only. For example,
                // 08:30:12.640 is looked up as 08:30:12.
                DateTimeOffset StartDateTimeOffset = new DateTimeOffset(startDate.Year, startDate.Month, startDate.Day, startDate.Hour, startDate.Minute, startDate.Second, 0, startDate.Offset);
                var res = connection.Table<LocalFitnessActivity>().Where(a => a.StartDate == StartDateTimeOffset).FirstOrDefault();
                if (res != null) return res.ToFitnessActivity();
                return null;
            }
        }
        /// <summary>
        /// Ends recording. It clears the current flag and copies TotalSeconds from the passed
        /// object, then recomputes the stored average heart rate from the heart rows already in the
        /// table. No other field of the passed object is written.
        /// </summary>
        public void MarkAsCompletedFitnessActivity(FitnessActivity fitnessActivity)
        {
            lock (connection)
            {
                var res = connection.Table<LocalFitnessActivity>().Where(a => a.LocalId == fitnessActivity.LocalId).FirstOrDefault();
                res.IsCurrentActivity = false;
                res.TotalSeconds = fitnessActivity.TotalSeconds;
                var hearts=GetAllLocalHeartActivityPoint(fitnessActivity.LocalId);
                res.AverageHeartRate = _calculateAverageHeartRate(hearts);
                connection.Update(res);
            }
        }

        internal FitnessActivity GetFitnessActivityByRunkeeperUrlId(string runkeeperUrlId)
        {
            lock (connection)
            {
                // First row with the given Runkeeper id, or null when none matches.
                var res = connection.Table<LocalFitnessActivity>().Where(a => a.RunkeeperUrlId == runkeeperUrlId).FirstOrDefault();
                if (res != null) return res.ToFitnessActivity();
                return null;
            }
        }

        public FitnessActivity GetFitnessActivity(Guid id, bool allDetails = true)
        {
            lock (connection)
            {
                var local = connection.Table<LocalFitnessActivity>().Where(a => a.LocalId == id).FirstOrDefault();
                if (local == null) return null;
                var fa = local.ToFitnessActivity();
                // With allDetails false only the activity row is converted; otherwise both sample
                // lists are read in timestamp order and attached to the result.
                if (allDetails == false) return fa;
                var fitnessPoints = GetAllLocalFitnessActivityPoint(id).ToArray();
                fa.FitnessActivityPoints = LocalFitnessActivityPoint.ToFitnessActivityPoint(fitnessPoints);
                var heartPoints = GetAllLocalHeartActivityPoint(id).ToArray();
                fa.HeartActivityPoints = LocalHeartActivityPoint.ToHeartActivityPoints(heartPoints);
                return fa;
            }
        }

        internal void UpdateHeartActivityPoints(IEnumerable<LocalHeartActivityPoint> sendingLocalHRPoints)
        {
            lock (connection)
            {
                // UpdateAll is called with its default, which wraps the whole batch in one
                // transaction.
                connection.UpdateAll(sendingLocalHRPoints);
            }
        }

        internal void UpdateFitnessActivityPoints(IEnumerable<LocalFitnessActivityPoint> points)
        {
            lock (connection)
            {
                // Passing false runs the updates without a wrapping transaction.
                connection.UpdateAll(points,false);
            }
        }

        public IEnumerable<LocalFitnessActivityPoint> GetAllLocalFitnessActivityPoint(Guid localActivityId)
        {
            // ToList runs the query here, so the rows are already read when the method returns.
            var result = connection.Table<LocalFitnessActivityPoint>().Where(a => a.FitnessActivityId == localActivityId).OrderBy(a => a.ActivityTimestamp).ToList();
            return result;
        }
        public IEnumerable<LocalHeartActivityPoint> GetAllLocalHeartActivityPoint(Guid localActivityId)
        {
            lock (connection)
            {
                // The query is not run here; it runs when the caller enumerates the result.
                var result = connection.Table<LocalHeartActivityPoint>().Where(a => a.FitnessActivityId == localActivityId).OrderBy(a => a.ActivityTimestamp);
                return result;
            }
        }

        /// <summary>
        /// First row flagged IsCurrentActivity, or null when no workout is being recorded.
        /// </summary>
        public FitnessActivity GetCurrentFitnessActivity()
        {
            lock (connection)
            {
                var local = connection.Table<LocalFitnessActivity>().Where(a => a.IsCurrentActivity == true).FirstOrDefault();
                if (local == null) return null;
                return local.ToFitnessActivity();
            }
        }

        /// <summary>
        /// Reads the training progress stored on the row flagged current as (TrainingSegment,
        /// TrainingCurrentValue, TrainingSegmentStartValue). It gives (0, 0, 0) when no row is
        /// current.
        /// </summary>
        public Tuple<int, double, double> GetCurrentFitnessActivity_TrainingData(FitnessActivity fitnessActivity)
        {
            lock (connection)
            {
                var local = connection.Table<LocalFitnessActivity>().Where(a => a.IsCurrentActivity == true).FirstOrDefault();
                if (local != null) return new Tuple<int, double, double>(local.TrainingSegment, local.TrainingCurrentValue,local.TrainingSegmentStartValue);
                return new Tuple<int, double, double>(0, 0, 0);
            }


        }

        /// <summary>
        /// Overwrites the row matching activity.LocalId with the object's shared fields.
        /// </summary>
        public void UpdateFitnessActivity(FitnessActivity activity, bool recreatePoints = false)
        {
            lock (connection)
            {

                var local = connection.Table<LocalFitnessActivity>().Where(a => a.LocalId == activity.LocalId).FirstOrDefault();
                // When recreatePoints is set, both sample sets are replaced: the old rows for this
                // workout are deleted, and rows built from the object's point lists are inserted.
                if (recreatePoints)
                {
                    connection.Table<LocalFitnessActivityPoint>().Delete(a => a.FitnessActivityId == activity.LocalId);
                    var newPoints = LocalFitnessActivityPoint.FromActivity(activity.LocalId, activity);
                    if (newPoints.Count() > 0) connection.InsertAll(newPoints);
                    connection.Table<LocalHeartActivityPoint>().Delete(a => a.FitnessActivityId == activity.LocalId);

                    var newHeart = LocalHeartActivityPoint.FromActivity(activity.LocalId, activity);
                    if (newHeart.Count() > 0)
                    {
                        connection.InsertAll(newHeart);
                        // The new average is written onto the object before local.FromActivity
                        // copies it, so the recomputed value is the one saved. With no heart
                        // samples, the object's own value is kept.
                        activity.AverageHeartRate = _calculateAverageHeartRate(newHeart);
                    }

                }
                local.FromActivity(activity);
                // Any update queues the row for upload again.
                local.SentToPrinovo = false;
                connection.Update(local);
            }
        }

        internal void MarkAsSentToCloud(FitnessActivity fitnessActivity)
        {
            lock (connection)
            {
                var res = connection.Table<LocalFitnessActivity>().Where(a => a.LocalId == fitnessActivity.LocalId).FirstOrDefault();
                // After this, GetAllUpdatedFitnessActivities no longer returns the row until it is
                // changed again.
                res.SentToPrinovo = true;
                connection.Update(res);
            }
        }

        /// <summary>
        /// Soft delete that flips IsDeleted, so passing false restores the row. An unknown LocalId
        /// leaves the table unchanged. A NotSupportedException from the query is reported to
        /// telemetry instead of being thrown.
        /// </summary>
        public void MarkAsDeleted(FitnessActivity fitnessActivity, bool deleted = true)
        {
            lock (connection)
            {
                try
                {
                    var res = connection.Table<LocalFitnessActivity>().Where(a => a.LocalId == fitnessActivity.LocalId).FirstOrDefault();
                    if (res != null)
                    {
                        res.IsDeleted = deleted;
                        connection.Update(res);
                    }
                }
                catch (NotSupportedException)
                {
                    PrinovoTelemetry.SendException(new Exception("PRINOVO: MarkAsDeleted Failed because 'NotSupportedException' - fitnesactivity not found"));
                }
            }
        }

        internal void UpdateFitnessActivityCloudId(FitnessActivity fitnessActivity, Guid cloudId)
        {
            lock (connection)
            {
                var res = connection.Table<LocalFitnessActivity>().Where(a => a.LocalId == fitnessActivity.LocalId).FirstOrDefault();
                // Stores the server-side id, which ToFitnessActivity hands back as the model's Id.
                res.CloudId = cloudId;
                connection.Update(res);
            }
        }

        /// <summary>
        /// Saves training progress for GetCurrentFitnessActivity_TrainingData to read. Note the
        /// argument order: segment, then segment start value, then current value.
        /// </summary>
        internal void UpdateFitnessActivityTrainingData(FitnessActivity fitnessActivity, int segment, double segmentstartvalue, double value)
        {
            lock (connection)
            {
                var res = connection.Table<LocalFitnessActivity>().Where(a => a.LocalId == fitnessActivity.LocalId).FirstOrDefault();
                res.TrainingCurrentValue = value;
                res.TrainingSegment = segment;
                res.TrainingSegmentStartValue = segmentstartvalue;
                connection.Update(res);
            }
        }

        /// <summary>
        /// Hard delete: removes the workout row by primary key, then each of its fitness and heart
        /// sample rows one by one.
        /// </summary>
        public void DeleteFitnessActivity(FitnessActivity local)
        {
            lock (connection)
            {
                connection.Delete<LocalFitnessActivity>(local.LocalId);
                var fps = connection.Table<LocalFitnessActivityPoint>().Where(a => a.FitnessActivityId == local.LocalId).ToArray();
                foreach (var fp in fps) connection.Delete(fp);
                var hps = connection.Table<LocalHeartActivityPoint>().Where(a => a.FitnessActivityId == local.LocalId).ToArray();
                foreach (var hp in hps) connection.Delete(hp);
            }
        }

        internal void MarkAsRunningActivity(FitnessActivity activity)
        {
            lock (connection)
            {
                // Clears the flag on every current row first, so that afterwards the given workout
                // is the only one flagged current.
                foreach (var la in connection.Table<LocalFitnessActivity>().Where(a => a.IsCurrentActivity == true))
                {
                    la.IsCurrentActivity = false;
                    connection.Update(la);
                }
                var local = connection.Table<LocalFitnessActivity>().Where(a => a.LocalId == activity.LocalId).FirstOrDefault();
                local.IsCurrentActivity = true;
                connection.Update(local);
            }
        }

        /// <summary>
        /// Inserts a new row with a fresh LocalId, not the passed object's LocalId, then inserts
        /// both sample sets pointing at that new id and returns it. The row is queued for upload
        /// unless MarkAsSentToPrinovo is true.
        /// </summary>
        public Guid CreateFitnessActivity(FitnessActivity fitnessActivity, bool MarkAsSentToPrinovo = false)
        {
            lock (connection)
            {
                var local = new LocalFitnessActivity();
                local.FromActivity(fitnessActivity);
                local.SentToPrinovo = MarkAsSentToPrinovo;
                connection.Insert(local);
                var fitnessPoints = LocalFitnessActivityPoint.FromActivity(local.LocalId, fitnessActivity);
                var heartPoints = LocalHeartActivityPoint.FromActivity(local.LocalId, fitnessActivity);
                connection.InsertAll(fitnessPoints);
                connection.InsertAll(heartPoints);
                return local.LocalId;
            }
        }

        internal void AddLocalFitnessActivityPoint(LocalFitnessActivityPoint point)
        {
            lock (connection)
            {
                connection.Insert(point);
            }
        }

        internal void AddLocalHeartRatePoint(LocalHeartActivityPoint point)
        {
            lock (connection)
            {
                connection.Insert(point);
            }
        }

        internal void SetPointType(LocalFitnessActivityPoint last, int pointType)
        {
            lock (connection)
            {
                // The passed object is changed as well as the stored row.
                last.PointType = pointType;
                connection.Update(last);
            }
        }
    }
}

/*
 * Checks the Android services the app resolves from the MvvmCross container against a host device
 * whose locations, sensors and Bluetooth peripherals the tests feed directly. The database test
 * writes one activity through DataContext.Instance, then reads it back, updates it and marks it
 * deleted. It relies on EmptyDatabase from JobSteps to start clean. The GPS test feeds each fix
 * with Fix before the UpdatePosition call that reads it. The pressure sensor is added while the
 * service is stopped, and the service is started again before the sensor is fed. The heart-rate
 * test waits for a background scan to subscribe before it sends notifications.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.Hardware;
using Android.Locations;
using BravoLia.Commons.Models;
using BravoLia.Commons.Models.TypeLists;
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Runner.Commons.Models.Database;
using MvvmCross;
using Plugin.BluetoothLE;
using Xunit;
using static BravoLia.Runner.Tests.JobSteps;
using Host = Android.Host.Device;

namespace BravoLia.Runner.Tests
{
    /// <summary>
    /// 004's platform services (and 005's heart-rate monitor) on the Android stand-in, as 003's Setup registers them,
    /// with the device fed and observed through the stand-in's hook.
    /// </summary>
    public class AndroidSpecificTests
    {
        [Fact]
        public void TheDatabaseInTheDocumentsFolderKeepsUpdatesAndMarksDeletedActivitiesWithTheirPoints()
        {
            // Starting empty lets the Single and Empty queries below see only the activity made
            // here.
            EmptyDatabase();
            var db = DataContext.Instance;
            Assert.True(File.Exists(Path.Combine(TestApp.Home, "Documents", "runnerAndroid.sqlite")));
            var id = db.CreateFitnessActivity(new FitnessActivity
            {
                FitnessActivityTypeId = FitnessActivityType.TYPEID_RUNNING,
                StartDate = new DateTimeOffset(2024, 5, 1, 7, 30, 0, TimeSpan.Zero),
                TotalDistance = 400,
                TotalFitnessActivityPoints = 3,
                TotalHeartActivityPoints = 1,
                FitnessActivityPoints = new[] { 0, 1, 2 }.Select(i => new FitnessActivityPoint { ActivityTimestamp = i * 60, Latitude = 45 + i * 0.001, Longitude = 9 }).ToList(),
                HeartActivityPoints = new[] { new HeartActivityPoint { ActivityTimestamp = 60, Value = 140 } },
            }, true);

            var activity = db.GetFitnessActivity(id);
            // The three location points come back with latitudes 45 + i × 0.001, in the order they
            // were created.
            Assert.Equal(new[] { 45, 45.001, 45.002 }, activity.FitnessActivityPoints.Select(p => p.Latitude.Value));
            activity.Notes = "Park loop";
            (activity.TotalFitnessActivityPoints, activity.TotalHeartActivityPoints) = (1, 2);
            activity.FitnessActivityPoints = activity.FitnessActivityPoints.Take(1).ToList();
            activity.HeartActivityPoints = new[] { new HeartActivityPoint { ActivityTimestamp = 10, Value = 100 }, new HeartActivityPoint { ActivityTimestamp = 20, Value = 160 } };
            // The update replaces both point lists: the three location points become one, and the
            // heart points become 100 and 160.
            db.UpdateFitnessActivity(activity, true);

            var updated = db.GetFitnessActivity(id);
            Assert.Equal("Park loop", updated.Notes);
            Assert.Single(updated.FitnessActivityPoints);
            // The average comes from the new heart points, (100 + 160) / 2 = 130, not from the
            // single 140 point stored at creation.
            Assert.Equal(130, updated.AverageHeartRate);
            // After the update, this activity is the only one listed as updated.
            Assert.Equal(id, db.GetAllUpdatedFitnessActivities().Single().LocalId);

            // MarkAsDeleted hides the activity from GetAllFitnessActivities but keeps it listed as
            // deleted, together with its one remaining location point.
            db.MarkAsDeleted(updated);
            Assert.Empty(db.GetAllFitnessActivities());
            Assert.Equal(id, db.GetAllDeletedFitnessActivities().Single().LocalId);
            Assert.Single(db.GetAllLocalFitnessActivityPoint(id));
        }

        /// <summary>
        /// The altitude defaults to 120, so the test can tell the fix's own altitude apart from one
        /// computed from pressure.
        /// </summary>
        static void Fix(double latitude, float accuracy, double altitude = 120) =>
            Host.FeedLocation(new Location("gps") { Latitude = latitude, Longitude = 9, Accuracy = accuracy, Altitude = altitude });

        [Fact]
        public void GpsCachesAccurateFixesThatMovedAndTakesTheAltitudeFromThePressureSensor()
        {
            Host.EnabledProviders.Add("gps");
            var gps = Mvx.IoCProvider.Resolve<IGps>();
            gps.ClearCache();
            Assert.True(gps.Start());

            // The first accurate fix is kept. The next one is only about 1.1 m away (0.00001° of
            // latitude), and the third has 40 m accuracy, so neither is cached.
            Fix(45, 5);
            gps.UpdatePosition();
            Fix(45.00001, 5);
            gps.UpdatePosition();
            Fix(45.0005, 40);
            gps.UpdatePosition();
            Fix(45.0001, 5);
            // Two fixes are cached by now, yet UpdatePosition still reports no position.
            Assert.False(gps.UpdatePosition());
            Assert.Null(gps.GetLastPosition());
            Assert.Equal(new[] { 45, 45.0001 }, gps.GpsLocations.Select(p => p.Latitude));

            Fix(45.0002, 5);
            Assert.True(gps.UpdatePosition());
            Assert.Equal(45.0002, gps.GetLastPosition().Latitude);
            Assert.Equal(120, gps.GetLastPosition().Altitude);
            // Ten more fixes, 45.0003 to 45.0012, bring the accepted total to 13. The cache holds
            // 10, so the three oldest are dropped and 45.0003 comes first.
            for (var i = 3; i <= 12; i++)
            {
                Fix(45 + i * 0.0001, 5);
                gps.UpdatePosition();
            }
            Assert.Equal(10, gps.GpsLocations.Count);
            Assert.Equal(45.0003, gps.GpsLocations.First().Latitude, 6);
            gps.Stop();

            // Once the pressure sensor reads 900, the altitude comes from
            // SensorManager.GetAltitude against standard sea-level pressure instead of the fix's
            // 120.
            Host.Sensors.Add(SensorType.Pressure);
            gps.Start();
            Host.FeedSensor(SensorType.Pressure, 900f);
            Fix(45.01, 5);
            gps.UpdatePosition();
            Assert.Equal(SensorManager.GetAltitude(SensorManager.PressureStandardAtmosphere, 900f), gps.GetLastPosition().Altitude, 3);
            gps.Stop();
        }

        [Fact]
        public async Task TheHeartRateMonitorReadsEightAndSixteenBitNotificationsAndTheBatteryOnce()
        {
            // These are the heart-rate measurement and battery-level characteristics under their
            // standard Bluetooth service UUIDs. The battery reads 87.
            var heartRate = new GattCharacteristic(Guid.Parse("0000180d-0000-1000-8000-00805f9b34fb"), Guid.Parse("00002a37-0000-1000-8000-00805f9b34fb"));
            var battery = new GattCharacteristic(Guid.Parse("0000180f-0000-1000-8000-00805f9b34fb"), Guid.Parse("00002a19-0000-1000-8000-00805f9b34fb")) { Value = new byte[] { 87 } };
            // GetHeartRate looks the strap up by this name, which a new GUID makes unique for each
            // run.
            var device = new Device("HRM " + Guid.NewGuid(), heartRate, battery);
            // The feed lasts until the end of the method, when it is disposed.
            using var inRange = CrossBleAdapter.Current.Feed(device);
            var monitor = Mvx.IoCProvider.Resolve<IBLEEnumerator>().GetHeartRate(device.Name);

            Assert.True(monitor.Start());
            // The scan finds the strap on its own thread; its notifications reach the monitor once it has subscribed.
            await Until(() => heartRate.IsNotifying);
            Assert.True(device.IsConnected);
            // A flags byte of 0x00 means an 8-bit value follows, here 72 bpm. The battery level is
            // waited on because it arrives separately from the notification.
            heartRate.Notify(new byte[] { 0x00, 72 });
            await Until(() => monitor.GetCurrentHeartRateValue().BatteryLevel == 87);
            Assert.Equal(72, monitor.GetCurrentHeartRateValue().Value);
            battery.Value = new byte[] { 50 };
            // Flags 0x01 select a 16-bit little-endian value, so 0x2B, 0x01 reads as 0x012B = 299.
            // The battery now holds 50, but the monitor keeps the 87 it read earlier.
            heartRate.Notify(new byte[] { 0x01, 0x2B, 0x01 });
            await Until(() => monitor.GetCurrentHeartRateValue().Value == 299);
            // A notification holding only the flags byte brings no new value, so the reading of
            // 299 is kept.
            heartRate.Notify(new byte[] { 0x00 });
            Assert.Equal(299, monitor.GetCurrentHeartRateValue().Value);
            Assert.Equal(87, monitor.GetCurrentHeartRateValue().BatteryLevel);

            // Disconnecting happens after Stop returns, hence the wait.
            monitor.Stop();
            await Until(() => !device.IsConnected);
            Assert.False(heartRate.IsNotifying);
        }
    }
}

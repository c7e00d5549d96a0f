/*
 * Checks how activities and OAuth headers are turned into what each outside service is sent, using
 * a plain client object per service. The OAuth headers are signed with the HMAC-SHA1 service
 * resolved from the container. Activities are built from Point, which fixes the position so that
 * only time, distance, point type and steps vary. Each test compares the output with exact fields,
 * keys or numbers worked out from its inputs. The Strava test switches the current culture and
 * restores it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BravoLia.Commons.Abstractions;
using BravoLia.Commons.ExternalProviders.Twitter.Helpers;
using BravoLia.Commons.Models;
using BravoLia.Commons.Models.TypeLists;
using MvvmCross;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using TwitterUtils = BravoLia.Commons.ExternalProviders.Twitter.Helpers.Utils;

namespace BravoLia.Runner.Tests
{
    public class ProvidersTests
    {
        /// <summary>The device's HMAC-SHA1: 004's CryptographySecurity, as Setup registers it.</summary>
        static ICryptographySecurity HmacSha1 => Mvx.IoCProvider.Resolve<ICryptographySecurity>();

        /// <summary>
        /// Every point sits at latitude 45, longitude 9.
        /// </summary>
        static FitnessActivityPoint Point(double time, double distance, int type = FitnessActivityPoint.POINTTYPE_GPS, int steps = 0)
        {
            return new FitnessActivityPoint { ActivityTimestamp = time, DistanceCovered = distance, Latitude = 45, Longitude = 9, StepCount = steps, PointType = type };
        }

        [Fact]
        public void OAuthHeaderMatchesThePublishedExample()
        {
            // The signing example of OAuth Core 1.0, Appendix A.
            var header = TwitterUtils.GetAuthorizationHeader("GET", new Uri("http://photos.example.net/photos?file=vacation.jpg&size=original"),
                "dpf43f3p2l4k3l03", "kd94hf93k423kf44", "nnpp935s01sl7vtp", "pfkkdhi9sl3r4s00", "kllo9940pd9333jh", "1191242096", HmacSha1);

            // The fields are in alphabetical order and their values are percent-encoded inside
            // quotes.
            Assert.Equal("OAuth oauth_consumer_key=\"dpf43f3p2l4k3l03\", oauth_nonce=\"kllo9940pd9333jh\", " +
                "oauth_signature=\"tR3%2BTy81lMeYAr%2FFid0kMTYa%2FWM%3D\", oauth_signature_method=\"HMAC-SHA1\", " +
                "oauth_timestamp=\"1191242096\", oauth_token=\"nnpp935s01sl7vtp\", oauth_version=\"1.0\"", header);
        }

        [Fact]
        public void AccountHeaderSignsTheProfileRequestWithAFreshNonce()
        {
            var header = TwitterUtils.GetAccountSettingsAuthorizationHeader("token", "secret", HmacSha1);
            // Splits the header into a name-to-value map. Percent-encoding keeps '=' out of the
            // values, so the text after the first '=' is the whole value.
            var fields = header.Substring("OAuth ".Length).Split(", ").ToDictionary(f => f.Split('=')[0], f => f.Split('=')[1].Trim('"'));

            // Re-signing with the header's own nonce and timestamp must give the same header,
            // which fixes the method, the credentials URL and the consumer key and secret.
            var expected = TwitterUtils.GetAuthorizationHeader("GET", TwitterCloudApiUrls.VerifyCredentialsUri,
                TwitterUtils.ConsumerKey, TwitterUtils.ConsumerSecret, "token", "secret", fields["oauth_nonce"], fields["oauth_timestamp"], HmacSha1);
            Assert.Equal(expected, header);
            // A second call differs, since it draws a new nonce.
            Assert.NotEqual(header, TwitterUtils.GetAccountSettingsAuthorizationHeader("token", "secret", HmacSha1));
        }

        [Theory]
        [InlineData(FitnessActivityType.TYPEID_RUNNING, EquipmentType.EQUIPMENTID_TREADMILL, EquipmentType.EQUIPMENT_TREADMILL)]
        [InlineData(FitnessActivityType.TYPEID_CYCLING, null, EquipmentType.EQUIPMENT_NONE)]
        public void RunKeeperPostsTheActivityEquipment(int typeId, int? equipmentId, string equipment)
        {
            // A treadmill run and a cycling activity with no equipment; both conversions must post
            // the same equipment.
            var fa = new FitnessActivity { FitnessActivityTypeId = (short)typeId, FitnessEquipmentTypeId = (short?)equipmentId };
            var client = new BravoLia.Commons.ExternalProviders.RunKeeper.Client();

            Assert.Equal(equipment, client.ToNewRunKeeperActivity(fa).equipment);
            Assert.Equal(equipment, client.ToRunKeeperActivity(fa).equipment);
        }

        [Fact]
        public void RunKeeperNewActivityKeepsItsClockTimeAndEndsThePathOnce()
        {
            var fa = new FitnessActivity
            {
                StartDate = new DateTimeOffset(2015, 1, 5, 7, 30, 0, TimeSpan.FromHours(2)),
                TotalSeconds = 600,
                TotalDistance = 2000,
                FitnessActivityPoints = new[]
                {
                    Point(0, 0, FitnessActivityPoint.POINTTYPE_START), Point(300, 1000, FitnessActivityPoint.POINTTYPE_END),
                    Point(600, 2000), new FitnessActivityPoint { ActivityTimestamp = 610 }
                },
                HeartActivityPoints = new HeartActivityPoint[0]
            };

            // Serialized to JSON, so the checks see the field names and values as they are posted.
            var json = JObject.Parse(JsonConvert.SerializeObject(new BravoLia.Commons.ExternalProviders.RunKeeper.Client().ToNewRunKeeperActivity(fa)));

            // The 07:30 clock time at +02:00 is sent as 07:30 labelled GMT, not converted to
            // 05:30.
            Assert.Equal("Mon, 05 Jan 2015 07:30:00 GMT", (string)json["start_time"]);
            // Four points, one of them with no type or position, give three path entries with a
            // single "end", at the close.
            Assert.Equal(new[] { "start", "gps", "end" }, json["path"].Select(p => (string)p["type"]));
            // No calories are set, so the field is left out; no heart points give an empty list.
            Assert.Null(json["total_calories"]);
            Assert.Empty(json["heart_rate"]);
        }

        [Fact]
        public void SmashrunMarksPausesAndMovesCadenceIntoTheFreeColumn()
        {
            var fa = new FitnessActivity
            {
                TotalDistance = 5000,
                FitnessActivityPoints = new[] { Point(10, 30, steps: 30), Point(20, 60, FitnessActivityPoint.POINTTYPE_PAUSE, 60), Point(80, 90, steps: 80) }
            };

            var session = new BravoLia.Commons.ExternalProviders.Smashrun.Client().ToNewSmashrunFitnessActivity(fa);

            // 5000 m is sent as 5.0 km.
            Assert.Equal(5.0, session.distance);
            Assert.Equal(new[] { "distance", "latitude", "longitude", "clock", "cadence" }, session.recordingKeys);
            // The point distances of 30, 60 and 90 m go into the distance column in km.
            Assert.Equal(new[] { 0.03, 0.06, 0.09 }, session.recordingValues[0]);
            Assert.Equal(new[] { 90.0, 90.0, 10.0 }, session.recordingValues[4]);
            // The pause point sits at index 1, and index 2 is the one reported.
            Assert.Equal(new[] { 2 }, session.pauseIndexes);
        }

        [Fact]
        public void SensoriaSplitsSegmentsAtPausesAndDropsHeartRateInTheGap()
        {
            var start = new DateTimeOffset(2024, 5, 1, 7, 0, 0, TimeSpan.Zero);
            var fa = new FitnessActivity
            {
                StartDate = start,
                TotalSeconds = 1200,
                FitnessActivityPoints = new[] { Point(0, 0), Point(600, 1000, FitnessActivityPoint.POINTTYPE_PAUSE), Point(660, 1000), Point(1200, 2000) },
                HeartActivityPoints = new[] { 300, 630, 900 }.Select(t => new HeartActivityPoint { ActivityTimestamp = t, Value = 150 }).ToList()
            };

            var session = new BravoLia.Commons.ExternalProviders.Sensoria.Client().ToNewSensoriaFitnessActivity(fa);

            // The pause at 600 s closes the first segment; the next one opens at the following
            // point, at 660 s.
            var segments = session.Splits.Single().Segments;
            Assert.Equal(new[] { (0, 600), (660, 1200) }, segments.Select(s => ((int)(s.Start - start).TotalSeconds, (int)(s.End - start).TotalSeconds)));
            // The heart reading at 630 s falls in the 600–660 gap and is dropped; those at 300 and
            // 900 s are kept.
            Assert.Equal(new[] { 300, 900 }, session.Telemetry.heartRate.Keys.Select(k => (int)(k - start).TotalSeconds));
            // Pace is moving time over distance: (1200 - 60) / 2000 km, in minutes per km.
            Assert.Equal(9.5, session.Telemetry.pace[start.AddSeconds(1200)].Single(), 6);
        }

        [Fact]
        public void StravaActivityUsesItsClockTimeAndInvariantNumbers()
        {
            var culture = CultureInfo.CurrentCulture;
            // Italian culture writes decimals with a comma, so "5000.5" below shows that invariant
            // formatting is used.
            CultureInfo.CurrentCulture = new CultureInfo("it-IT");
            try
            {
                var fa = new FitnessActivity
                {
                    FitnessActivityTypeId = FitnessActivityType.TYPEID_RUNNING,
                    FitnessEquipmentTypeId = EquipmentType.EQUIPMENTID_TREADMILL,
                    StartDate = new DateTimeOffset(2024, 5, 1, 7, 30, 0, TimeSpan.FromHours(-5)),
                    TotalSeconds = 1800,
                    TotalDistance = 5000.5
                };

                var form = new BravoLia.Commons.ExternalProviders.Strava.Client().ToNewStravaActivity(fa);

                // The running type maps to the sport type "Run".
                Assert.Equal("Run", form["sport_type"]);
                // The local clock time is sent without the −05:00 offset.
                Assert.Equal("2024-05-01T07:30:00", form["start_date_local"]);
                Assert.Equal("1800", form["elapsed_time"]);
                Assert.Equal("5000.5", form["distance"]);
                // The treadmill equipment marks the activity as done on a trainer.
                Assert.Equal("1", form["trainer"]);
            }
            finally
            {
                // Put back even when an assert fails, so later tests run in the culture they had.
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}

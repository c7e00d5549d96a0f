/*
 * Checks the unit and date conversions, heart-rate zones and splits against fixed inputs, each
 * case giving the exact string or number expected. The conversions are called statically with the
 * unit system or hemisphere passed in, while the heart-rate case goes through a User's properties
 * and the split cases through FitnessActivity instances built by the Run helper.
 */
using System;
using System.Linq;
using BravoLia.Commons.Models;
using BravoLia.Commons.Models.Utilities;
using Xunit;
using static BravoLia.Commons.Models.TypeLists.UnitType;

namespace BravoLia.Runner.Tests
{
    public class ModelsTests
    {
        [Theory]
        [InlineData(UnitsTypeEnum.UNIT_EUROPE, 5000, "5.00", 3.0, "10.80", 0.33, "5:30")]
        [InlineData(UnitsTypeEnum.UNIT_US, 20000, "12.4", 3.0, "6.71", 0.2, "5:21")]
        public void DistanceSpeedAndPaceFollowTheUnits(UnitsTypeEnum units, double meters, string distance, double metersPerSecond, string speed, double secondsPerMeter, string pace)
        {
            // The European row gives 5000 m as "5.00" km; the US row gives 20000 m as about 12.43
            // miles, shown as "12.4".
            Assert.Equal(distance, Converters.Distance_ToUnits_ToString(units, meters));
            // Converting to the units and back must return the meters to within 6 decimal places.
            Assert.Equal(meters, Converters.Distance_FromUnits(units, Converters.Distance_ToUnits(units, meters)), 6);
            // 3 m/s is 10.8 km/h, or about 6.71 mph.
            Assert.Equal(speed, Converters.Speed_ToUnits_ToString(units, metersPerSecond));
            // 0.33 s/m is 330 s per km, or "5:30"; 0.2 s/m is about 321.9 s per mile, shown as
            // "5:21", so the seconds are cut off, not rounded up.
            Assert.Equal(pace, Converters.Pace_ToUnits_ToString(units, secondsPerMeter));
        }

        [Theory]
        [InlineData(42.19, "42.2")]
        [InlineData(150.4, "150")]
        public void DistanceShowsFewerDecimalsAsItGrows(double distance, string text)
        {
            // 42.19 keeps one decimal as "42.2", while 150.4 keeps none and shows "150".
            Assert.Equal(text, Converters.Distance_ToString(distance));
        }

        [Theory]
        [InlineData(330, "5:30")]
        [InlineData(1900, ">30")]
        public void PaceIsMinutesAndSeconds(double seconds, string text)
        {
            // 330 s is 5 min 30 s; 1900 s is over 30 minutes, so it shows only ">30".
            Assert.Equal(text, Converters.Pace_ToString(seconds));
        }

        [Fact]
        public void TimesAreRoundedToTheSecond()
        {
            // 59.6 s rounds up to a whole minute in the h:mm:ss form.
            Assert.Equal("0:01:00", Converters.Time_ToString(59.6));
            // 3725 s is 1 h 2 min 5 s, so past an hour the short form shows hours and minutes.
            Assert.Equal("01:02", Converters.Time_ToString_Short(3725));
            // 125 s is under an hour, so the short form shows minutes and seconds.
            Assert.Equal("02:05", Converters.Time_ToString_Short(125));
        }

        [Theory]
        [InlineData(3, 19, false, Converters.SEASON_WINTER)]
        [InlineData(12, 21, false, Converters.SEASON_WINTER)]
        [InlineData(7, 1, false, Converters.SEASON_SUMMER)]
        [InlineData(7, 1, true, Converters.SEASON_WINTER)]
        public void SeasonsFollowTheHemisphere(int month, int day, bool southern, int season)
        {
            // March 19 is still winter and December 21 already is; July 1 is summer in the north
            // but winter in the south.
            Assert.Equal(season, Converters.Date_ToSeason(new DateTimeOffset(2024, month, day, 12, 0, 0, TimeSpan.Zero), southern));
        }

        [Fact]
        public void WinterSpansTheYearEnd()
        {
            // The northern winter of 2024 begins in December 2024 and ends in March of the next
            // year.
            Assert.Equal(new DateTime(2024, 12, 21), Converters.Date_ToSeasonBeginDate(Converters.SEASON_WINTER, 2024, false));
            Assert.Equal(new DateTime(2025, 3, 19), Converters.Date_ToSeasonEndDate(Converters.SEASON_WINTER, 2024, false));
            // In the south, the winter of 2024 begins in June of that same year.
            Assert.Equal(new DateTime(2024, 6, 21), Converters.Date_ToSeasonBeginDate(Converters.SEASON_WINTER, 2024, true));
        }

        [Fact]
        public void MaxHeartRateComesFromAgeUnlessZonesAreCustom()
        {
            // The MaxHeartRate of 200 set here is ignored while zones are not custom.
            var user = new User("en-US") { Birthday = new DateTime(DateTime.Now.Year - 34, 6, 1), MaxHeartRate = 200 };
            // 186 is 220 minus the 34 years between the birthday's year and now.
            Assert.Equal(186, user.MaxHeartRate);
            // The thresholds are 60, 70 and 80 percent of 186 (111.6, 130.2 and 148.8), cut down
            // to whole beats.
            Assert.Equal(new[] { 111, 130, 148 }, new[] { user.HRZone_Threshold1, user.HRZone_Threshold2, user.HRZone_Threshold3 });

            user.Settings.HeartRateCustomZones = true;
            Assert.Equal(200, user.MaxHeartRate);
            // With custom zones, the stored 200 is used: 80 percent of it is 160.
            Assert.Equal(160, user.HRZone_Threshold3);
        }

        /// <summary>
        /// Builds an activity whose points carry only a time and a covered distance.
        /// </summary>
        static FitnessActivity Run(params (double time, double distance)[] points)
        {
            return new FitnessActivity { FitnessActivityPoints = points.Select(p => new FitnessActivityPoint { ActivityTimestamp = p.time, DistanceCovered = p.distance }).ToList() };
        }

        [Fact]
        public void SplitsCloseAtThePointPastEachStep()
        {
            // Steps are 1000 m apart, and the last point at 2900 m never reaches a third step.
            var splits = Split.SplitsFromActivity(Run((0, 0), (290, 1000), (300, 1010), (600, 2050), (900, 2900)), 1000).ToList();

            Assert.Equal(new[] { 1, 2 }, splits.Select(s => s.split));
            // The point at exactly 1000 m does not close split 1; the next one at 1010 m does, at
            // 300 s. Split 2 closes at 2050 m, 600 − 300 = 300 s later.
            Assert.Equal(new[] { 300.0, 300.0 }, splits.Select(s => s.time));
            // Each value is the distance since the previous split closed: 1010, then 2050 − 1010 =
            // 1040.
            Assert.Equal(new[] { 1010.0, 1040.0 }, splits.Select(s => s.value));
        }

        [Fact]
        public void KnownSplitsTakeTheFirstPointAtEachDistance()
        {
            var splits = Split.KnownSplitsFromActivity(Run((0, 0), (900, 3000), (1500, 5000), (1600, 5400))).ToList();

            // Points at exactly 3000 and 5000 m count here; 5400 m reaches no further known
            // distance.
            Assert.Equal(new[] { 3, 5 }, splits.Select(s => s.split));
            Assert.Equal(new[] { 900.0, 1500.0 }, splits.Select(s => s.time));
        }
    }
}

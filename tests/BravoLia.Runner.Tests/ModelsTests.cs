using System;
using BravoLia.Commons.Models;
using Xunit;

namespace BravoLia.Runner.Tests
{
    public class ModelsTests
    {
        [Fact]
        public void MaxHeartRateComesFromAgeUnlessZonesAreCustom()
        {
            var user = new User("en-US") { Birthday = new DateTime(DateTime.Now.Year - 40, 6, 1), MaxHeartRate = 200 };
            Assert.Equal(180, user.MaxHeartRate);
            Assert.Equal(new[] { 108, 126, 144 }, new[] { user.HRZone_Threshold1, user.HRZone_Threshold2, user.HRZone_Threshold3 });

            user.Settings.HeartRateCustomZones = true;
            Assert.Equal(200, user.MaxHeartRate);
            Assert.Equal(160, user.HRZone_Threshold3);
        }

        [Fact]
        public void HeartRateZonesAreZeroWithoutAMaximum()
        {
            var user = new User(null);
            Assert.Equal(0, user.MaxHeartRate);
            Assert.Equal(0, user.HRZone_Threshold1);
            Assert.Equal("en-US", user.Settings.SelectedSpeechLanguage);
        }
    }
}

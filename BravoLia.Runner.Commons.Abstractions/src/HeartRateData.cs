/*
 * One heart rate reading; the battery level and its timestamp are nullable, so either may be
 * absent.
 */
using System;

namespace BravoLia.Runner.Commons.Abstractions
{
    public class HeartRateData
    {
        public DateTime Timestamp;
        public int Value;

        public DateTime? TimestampBatteryLevel;
        public int? BatteryLevel;
    }
}

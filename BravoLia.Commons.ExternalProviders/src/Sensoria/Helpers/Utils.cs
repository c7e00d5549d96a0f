using System;

namespace BravoLia.Commons.ExternalProviders.Sensoria.Helpers
{
    public static class Utils
    {
        public static double DateToUnixTimestamp2(DateTime date)
        {
            // The epoch is UTC; local and unspecified inputs are converted to UTC first, so the
            // result does not shift by the local offset.
            var startDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // One day after the epoch, 1970-01-02 00:00 UTC, gives 86400; earlier dates give
            // negative values.
            var diff = date.ToUniversalTime() - startDate;
            return diff.TotalSeconds;
        }
    }
}

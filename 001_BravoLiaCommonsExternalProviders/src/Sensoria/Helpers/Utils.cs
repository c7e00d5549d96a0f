using System;

namespace BravoLia.Commons.ExternalProviders.Sensoria.Helpers
{
    public static class Utils
    {
        public static double DateToUnixTimestamp2(DateTime date)
        {
            // The epoch is UTC; an input of kind Local is not converted first, so its result is
            // off by the local offset.
            var startDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // One day after the epoch, 1970-01-02 00:00 UTC, gives 86400; earlier dates give
            // negative values.
            var diff = date - startDate;
            return diff.TotalSeconds;
        }
    }
}

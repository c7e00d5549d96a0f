using System;

namespace BravoLia.Commons.ExternalProviders.Smashrun.Helpers
{
    public static class Utils
    {
        /// <summary>
        /// https://stackoverflow.com/questions/624109/convert-datetime-to-utc-epoch-in-c-sharp/9624332#9624332
        /// </summary>
        public static double DateToUnixTimestamp2(DateTime date)
        {
            DateTime unixStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // Local and unspecified values are converted to UTC first, so the result does not shift by
            // the zone offset. Example: 1970-01-02 00:00 UTC gives 86400.
            return (date.ToUniversalTime() - unixStart).TotalSeconds;
        }
    }
}

// Stand-in for FluentDateTime (not served here): the DateTime extension methods that 008's ReportingViewModel
// calls. Own code, written from the callers.
using System;

namespace FluentDateTime
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// The last date before start that falls on day, at the same time of day: from a Monday,
        /// Previous(DayOfWeek.Monday) is the Monday one week earlier.
        /// </summary>
        public static DateTime Previous(this DateTime start, DayOfWeek day)
        {
            var daysBack = ((int)start.DayOfWeek - (int)day + 7) % 7;
            return start.AddDays(-(daysBack == 0 ? 7 : daysBack));
        }
    }
}

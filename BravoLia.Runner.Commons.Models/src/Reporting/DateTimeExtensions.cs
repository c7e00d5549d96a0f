/*
 * Moves a timestamp back to midnight of the latest chosen weekday on or before it.
 */
using System;

namespace BravoLia.Runner.Commons.Models.Reporting
{
	public static class DateTimeExtensions
	{
		public static DateTimeOffset StartOfWeek(this DateTimeOffset dt, DayOfWeek startOfWeek)
		{
			int diff = dt.DayOfWeek - startOfWeek;
			if (diff < 0)
			{
				diff += 7;
			}
			return dt.AddDays(-1 * diff).Date;
		}
	}
}

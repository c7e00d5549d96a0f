/*
 * Turns the fitness activities held in a DataContext into totals and chart series for a reporting
 * view. CalculateStatsSummary counts activities and sums distance and calories since a filter's
 * start date, then raises StatsSummaryCalculatedCompleted. CalculateStatsByDate maps a filter to a
 * start date and a grouping to one of six calculators, then raises one of the two chart events.
 * Each calculator filters activities, groups them into day, week, month or year buckets
 * (optionally per activity type) and hands the buckets to FillValues. FillValues lays out a
 * gap-free series from the current period back to the start date. The single-series calculators
 * convert distance sums to the user's units before filling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BravoLia.Commons.Models;
using BravoLia.Commons.Models.TypeLists;
using BravoLia.Commons.Models.Utilities;
using BravoLia.Runner.Commons.Models.Database;
using BravoLia.Runner.Commons.Models.Proxies;


namespace BravoLia.Runner.Commons.Models.Reporting
{
    /// <summary>
    /// Holds no state apart from its three events. Every calculation reads from the DataContext
    /// passed in, so one instance can serve repeated calls. The CalculateStatsGroupBy* methods
    /// return their results directly, while CalculateStatsSummary and CalculateStatsByDate deliver
    /// theirs only through events.
    /// </summary>
    public class Stats
    {
        #region Event for service

        /// <summary>
        /// Signature of StatsSummaryCalculatedCompleted; its args carry totals for one window, not
        /// a series.
        /// </summary>
        public delegate void StatsSummaryCalculatedCompletedEvent(object sender, StatsSummaryCalculatedCompletedEventArgs e);

        /// <summary>
        /// Signature for a single chart series, used for the Day, Week, Month and Year groupings.
        /// </summary>
        public delegate void StatsByDateCalculatedCompletedEvent(object sender, StatsByDateCalculatedCompletedEventArgs e);

        /// <summary>
        /// Per-activity-type results arrive as a plain list, one entry per activity type, rather
        /// than as a single args object.
        /// </summary>
        public delegate void StatsByActivityAndDateCalculatedCompletedEvent(object sender,
            List<StatsByDateCalculatedCompletedEventArgs> e);

        /// <summary>
        /// Raised at the end of every CalculateStatsSummary call, including when there are no
        /// activities at all. It is invoked with a null check, so a call with no subscriber does
        /// nothing.
        /// </summary>
        public event StatsSummaryCalculatedCompletedEvent StatsSummaryCalculatedCompleted;

        /// <summary>
        /// Raised by CalculateStatsByDate for the Day, Week, Month and Year groupings. It is
        /// invoked without a null check, so a handler must be attached before that call.
        /// </summary>
        public event StatsByDateCalculatedCompletedEvent StatsByDateCalculatedCompleted;

        /// <summary>
        /// Raised by CalculateStatsByDate whenever no single series was produced. That covers
        /// ActivityAndMonth and ActivityAndWeek, and also any grouping with no case there, in which
        /// case the list passed is null. Like the event above, it is invoked without a null check.
        /// </summary>
        public event StatsByActivityAndDateCalculatedCompletedEvent StatsByActivityAndDateCalculatedCompleted;

        #endregion

        #region Metrics

        /// <summary>
        /// Summary totals filled by CalculateStatsSummary. Everything stays 0 when the data context
        /// has no activities. When only the filter window is empty, Month is still set but the
        /// three totals stay 0.
        /// </summary>
        public class StatsSummaryCalculatedCompletedEventArgs
        {
            /// <summary>
            /// Number of calendar months the totals cover, counting the current one. It is 1, 2, 3
            /// or 6 for the rolling filters, the current month number for CurrentYear, 12 plus that
            /// number for Last2Year, and the month span back to the oldest activity plus 1 for All.
            /// </summary>
            public int Month { get; set; }

            /// <summary>
            /// Sum of the activities' TotalDistance as stored; it is not passed through the unit
            /// conversion that the single-series charts use.
            /// </summary>
            public double TotalDistance { get; set; }
            /// <summary>
            /// A count of activities, held in a double.
            /// </summary>
            public double TotalActivities { get; set; }
            public double TotalCalories { get; set; }
        }

        /// <summary>
        /// One set of chart series. Each tuple is (slot index, slot date, value) as produced by
        /// FillValues, with index 0 being the current period and higher indexes reaching further
        /// back. The single-series calculators fill only the list for the requested ChartType and
        /// leave the other two null.
        /// </summary>
        public class StatsByDateCalculatedCompletedEventArgs
        {
            /// <summary>
            /// Every parameter defaults to null, so the parameterless form used by the
            /// single-series calculators leaves all three lists null until one is assigned.
            /// </summary>
            public StatsByDateCalculatedCompletedEventArgs(string actitityType = null,
                List<Tuple<int, DateTime, float>> distances = null,
                List<Tuple<int, DateTime, float>> calories = null,
                List<Tuple<int, DateTime, float>> activities = null, string labelFormat = null)
            {
                this.ActitityType = actitityType;
                this.Distances = distances;
                this.Calories = calories;
                this.Activities = activities;
                this.LabelFormat = labelFormat;
            }

            /// <summary>
            /// The activity type's InternalName for per-type series; null for single-series
            /// results.
            /// </summary>
            public string ActitityType;

            /// <summary>
            /// A .NET custom date format for slot labels: "dd MMM" for day and week slots, "MMM
            /// yyyy" for months, "yyyy" for years.
            /// </summary>
            public string LabelFormat;

            /// <summary>
            /// Series for ChartType.Distances. After the single-series calculators, its values are
            /// in the user's distance units.
            /// </summary>
            public List<Tuple<int, DateTime, float>> Distances { get; set; }
            public List<Tuple<int, DateTime, float>> Calories { get; set; }
            public List<Tuple<int, DateTime, float>> Activities { get; set; }
        }

        public class StatLastActivityCalculatedCompletedEventArgs
        {
            public List<Split> Splits { get; set; }
            public double TotalDistance { get; set; }
        }

        public class StatSplitsCalculatedCompletedEventArgs
        {
            public List<Split> Splits { get; set; }

            public List<Split> Speeds { get; set; }

            public List<Split> Elevations { get; set; }

            public List<Split> HeartRate { get; set; }

            public List<Split> Cadences { get; set; }

            public double TotalClimb { get; set; }

            public double TotalSteps { get; set; }

            public double Cadence { get; set; }

            public Split Km3 { get; set; }

            public Split Km5 { get; set; }

            public Split Km7 { get; set; }

            public Split Km10 { get; set; }

            public Split HalfMarathon { get; set; }

            public Split Marathon { get; set; }
        }

        public class StatSpeedCalculatedCompletedEventArgs
        {
            public List<KeyValuePair<int, double>> Paces { get; set; }

            public double max = 0;
        }

        #endregion

        #region Filters/GroupType/ChartType 

        /// <summary>
        /// Time windows. LastMonth, Last2Months, Last3Months and Last6Months start on the first day
        /// of the current month, or of the month one, two or five months earlier. CurrentYear
        /// starts on 1 January this year, Last2Year on 1 January last year, and All has no lower
        /// bound.
        /// </summary>
        public enum FilterType
        {
            CurrentYear,
            LastMonth,
            Last2Months,
            Last3Months,
            Last6Months,
            Last2Year,
            All
        }

        /// <summary>
        /// Chooses the measure a chart series holds: summed distance, summed calories, or the
        /// number of activities per slot.
        /// </summary>
        public enum ChartType
        {
            Distances,
            Calories,
            Activities
        }

        /// <summary>
        /// Slot size for chart series; the Activity* values also split the series by activity type.
        /// CalculateStatsByDate has calculators only for ActivityAndWeek and ActivityAndMonth,
        /// while the date helpers accept all eight values.
        /// </summary>
        public enum GroupByType
        {
            Day,
            Week,
            Month,
            Year,
            /// <summary>
            /// These four differ from Day, Week, Month and Year only by the per-type split;
            /// _calculateEndDate and _dateBefore treat each like its plain counterpart.
            /// </summary>
            ActivityAndDay,
            ActivityAndWeek,
            ActivityAndMonth,
            ActivityAndYear,
        }

        /// <summary>
        /// Returns midnight on the first day of a month, counted so that 1 gives the current month
        /// and n gives n-1 months back. For example, on 20 May with monthnumber 3 the result is 1
        /// March. The DateTime has no kind, so converting it to DateTimeOffset applies the
        /// machine's local offset.
        /// </summary>
        public DateTimeOffset GetLastMonthDate(int monthnumber)
        {
            int month = DateTime.Now.Month;
            int year = DateTime.Now.Year;
            DateTime firstDayofMonth = new DateTime(year, month, 1);
            // AddMonths also crosses the year boundary: on 10 January with monthnumber 2 the
            // result is 1 December of the previous year.
            firstDayofMonth = firstDayofMonth.AddMonths(-monthnumber + 1);
            return firstDayofMonth;
        }

        #endregion

        #region Summary

        /// <summary>
        /// Counts activities and sums their distance and calories inside the window chosen by
        /// filter, then raises StatsSummaryCalculatedCompleted. Each branch keeps activities whose
        /// StartDate is on or after the window start, so an activity exactly at the start is
        /// included. The branches compute the same three aggregates and differ only in the window
        /// start and the Month value.
        /// </summary>
        public void CalculateStatsSummary(DataContext Data, FilterType filter = FilterType.All)
        {
            var statsevent = new StatsSummaryCalculatedCompletedEventArgs();

            // With no activities at all, every branch is skipped and the event still fires with
            // Month and all totals at 0.
            if (Data.GetAllFitnessActivities().Count() > 0)
            {
                Data.GetAllFitnessActivities()
                    .OrderByDescending(p => p.StartDate)
                    .First();

                // GetLastMonthDate(1) is the first day of the current month, so this window is the
                // month to date rather than the last 30 days.
                if (filter == FilterType.LastMonth)
                {
                    var ActivitiesInTheMonth =
                        Data.GetAllFitnessActivities().Where(f => f.StartDate >= GetLastMonthDate(1));
                    statsevent.Month = 1;

                    if (ActivitiesInTheMonth.Any())
                    {
                        statsevent.TotalActivities = ActivitiesInTheMonth.Count();
                        statsevent.TotalDistance = ActivitiesInTheMonth.Select(a => a.TotalDistance).Sum();
                        statsevent.TotalCalories = ActivitiesInTheMonth.Select(a => a.TotalCalories).Sum();
                    }
                }
                else if (filter == FilterType.Last2Months)
                {
                    var ActivitiesInTheMonth =
                        Data.GetAllFitnessActivities().Where(f => f.StartDate >= GetLastMonthDate(2));
                    statsevent.Month = 2;

                    if (ActivitiesInTheMonth.Any())
                    {
                        statsevent.TotalActivities = ActivitiesInTheMonth.Count();
                        statsevent.TotalDistance = ActivitiesInTheMonth.Select(a => a.TotalDistance).Sum();
                        statsevent.TotalCalories = ActivitiesInTheMonth.Select(a => a.TotalCalories).Sum();
                    }
                }
                else if (filter == FilterType.Last3Months)
                {
                    var ActivitiesInTheMonth =
                        Data.GetAllFitnessActivities().Where(f => f.StartDate >= GetLastMonthDate(3));
                    statsevent.Month = 3;

                    if (ActivitiesInTheMonth.Any())
                    {
                        statsevent.TotalActivities = ActivitiesInTheMonth.Count();
                        statsevent.TotalDistance = ActivitiesInTheMonth.Select(a => a.TotalDistance).Sum();
                        statsevent.TotalCalories = ActivitiesInTheMonth.Select(a => a.TotalCalories).Sum();
                    }
                }
                else if (filter == FilterType.Last6Months)
                {
                    var ActivitiesInTheMonth =
                        Data.GetAllFitnessActivities().Where(f => f.StartDate >= GetLastMonthDate(6));
                    statsevent.Month = 6;

                    if (ActivitiesInTheMonth.Any())
                    {
                        statsevent.TotalActivities = ActivitiesInTheMonth.Count();
                        statsevent.TotalDistance = ActivitiesInTheMonth.Select(a => a.TotalDistance).Sum();
                        statsevent.TotalCalories = ActivitiesInTheMonth.Select(a => a.TotalCalories).Sum();
                    }
                }
                else if (filter == FilterType.CurrentYear)
                {
                    // CurrentYear starts at local midnight on 1 January of this year.
                    var ActivitiesThisYear = Data.GetAllFitnessActivities()
                        .Where(f => f.StartDate >= new DateTime(DateTime.Today.Year, 1, 1));
                    // Month is the current month number, so in October it is 10 even when the
                    // first activity this year came later.
                    statsevent.Month = DateTime.Today.Month;

                    if (ActivitiesThisYear.Any())
                    {
                        statsevent.TotalActivities = ActivitiesThisYear.Count();
                        statsevent.TotalDistance = ActivitiesThisYear.Select(a => a.TotalDistance).Sum();
                        statsevent.TotalCalories = ActivitiesThisYear.Select(a => a.TotalCalories).Sum();
                    }
                }
                else if (filter == FilterType.Last2Year)
                {
                    // Last2Year reaches back to 1 January of last year, so its span is between 12
                    // and 24 months depending on today's date.
                    var ActivitiesTwoYear = Data.GetAllFitnessActivities().Where(
                        f => f.StartDate >= new DateTime(DateTime.Today.Year - 1, 1, 1));

                    // For example, in May this gives 12 + 5 = 17 months: all of last year plus
                    // January to May of this year.
                    statsevent.Month = 12 + DateTime.Today.Month;

                    if (ActivitiesTwoYear.Any())
                    {
                        statsevent.TotalActivities = ActivitiesTwoYear.Count();
                        statsevent.TotalDistance = ActivitiesTwoYear.Select(a => a.TotalDistance).Sum();
                        statsevent.TotalCalories = ActivitiesTwoYear.Select(a => a.TotalCalories).Sum();
                    }
                }
                else
                {
                    // All takes every activity, with no date bound.
                    var Activities = Data.GetAllFitnessActivities();

                    statsevent.TotalActivities = Activities.Count();
                    // Counts months from the oldest activity to now, inclusive. With the oldest
                    // activity in November 2023 and now March 2024: (3 - 11) + 12 * 1 = 4, plus 1
                    // gives 5. The outer count check guarantees First finds an element here.
                    statsevent.Month = MonthDifference(DateTime.Now,
                        Activities.OrderBy(p => p.StartDate).First().StartDate) + 1;

                    if (Activities.Any())
                    {
                        statsevent.TotalDistance = Activities.Select(a => a.TotalDistance).Sum();
                        statsevent.TotalCalories = Activities.Select(a => a.TotalCalories).Sum();
                    }
                }
            }

            StatsSummaryCalculatedCompleted?.Invoke(this, statsevent);
        }

        /// <summary>
        /// Returns the whole calendar-month difference from rValue to lValue, ignoring days and
        /// times. For example, 31 January 2024 against 1 December 2023 gives (1 - 12) + 12 * 1 = 1.
        /// The result is negative when rValue falls in a later month.
        /// </summary>
        public static int MonthDifference(DateTime lValue, DateTime rValue)
        {
            return (lValue.Month - rValue.Month) + 12 * (lValue.Year - rValue.Year);
        }

        /// <summary>
        /// Same arithmetic for DateTimeOffset. It uses each value's own clock month and year, not
        /// its UTC month and year.
        /// </summary>
        public static int MonthDifference(DateTimeOffset lValue, DateTimeOffset rValue)
        {
            return (lValue.Month - rValue.Month) + 12 * (lValue.Year - rValue.Year);
        }

        #endregion

        #region ChartSummary

        #region Group By Day

        /// <summary>
        /// Builds one day-slot series for the chosen measure, starting at startdate or covering all
        /// data when startdate is null. Activities are grouped by their own calendar day and keyed
        /// at 01:01:01 with zero offset, the same clock time FillValues uses for day slots.
        /// FillValues matches on that exact clock time, so the key here and the slot there must be
        /// built the same way.
        /// </summary>
        public StatsByDateCalculatedCompletedEventArgs CalculateStatsGroupByDay(DataContext Data, ChartType charttype,
            DateTimeOffset? startdate)
        {
            var statsevent = new StatsByDateCalculatedCompletedEventArgs();
            switch (charttype)
            {
                case ChartType.Distances:
                    // The start filter compares instants, because DateTimeOffset comparison works
                    // on UTC. The day key below, by contrast, is built from each StartDate's own
                    // clock date.
                    var distancelist = Data.GetAllFitnessActivities().Where(f =>
                        {
                            if (startdate != null)
                                return f.StartDate >= startdate;
                            return true;
                        }).AsEnumerable().GroupBy(activities => new
                        {
                            DateStartOfDay =
                                new DateTimeOffset(activities.StartDate.Year, activities.StartDate.Month,
                                    activities.StartDate.Day, 1, 1, 1,
                                    TimeSpan.Zero)
                        }, (key, ut) => new Tuple<DateTimeOffset, float>(key.DateStartOfDay, (float) ut.Sum(t => t.TotalDistance)))
                        .ToList();

                    // Converts each day's summed distance to the user's unit setting before the
                    // values are laid into slots; the list is changed in place.
                    distancelist = _distanceToUnit(distancelist);

                    // FillValues adds a zero slot for every day with no activity, so the series
                    // has no gaps between the start and today.
                    statsevent.Distances = FillValues(distancelist, GroupByType.Day, startdate);
                    break;

                case ChartType.Calories:
                    var caloriesList = Data.GetAllFitnessActivities().Where(f =>
                        {
                            if (startdate != null)
                                return f.StartDate >= startdate;
                            return true;
                        }).AsEnumerable().GroupBy(activities => new
                        {
                            DateStartOfDay =
                                new DateTimeOffset(activities.StartDate.Year, activities.StartDate.Month,
                                    activities.StartDate.Day, 1, 1, 1,
                                    TimeSpan.Zero)
                        }, (key, ut) => new Tuple<DateTimeOffset, float>(key.DateStartOfDay, ut.Sum(t => t.TotalCalories)))
                        .ToList();

                    // Calories are summed as stored, with no unit conversion.
                    statsevent.Calories = FillValues(caloriesList, GroupByType.Day, startdate);
                    break;

                case ChartType.Activities:
                    var activitiesList = Data.GetAllFitnessActivities().Where(f =>
                        {
                            if (startdate != null)
                                return f.StartDate >= startdate;
                            return true;
                        }).AsEnumerable().GroupBy(activities => new
                        {
                            DateStartOfDay =
                                new DateTimeOffset(activities.StartDate.Year, activities.StartDate.Month,
                                    activities.StartDate.Day, 1, 1, 1,
                                    TimeSpan.Zero)
                        }, (key, ut) => new Tuple<DateTimeOffset, float>(key.DateStartOfDay, ut.Count()))
                        .ToList();

                    // The number of activities per day is stored as a float, so all three measures
                    // share one tuple type.
                    statsevent.Activities = FillValues(activitiesList, GroupByType.Day, startdate);
                    break;
            }

            // LabelFormat is set for every chart type, even when no case above matched and all
            // lists are still null.
            statsevent.LabelFormat = "dd MMM";
            return statsevent;
        }

        #endregion

        #region Group By Week

        /// <summary>
        /// Works like the day version, but each activity's key is
        /// StartDate.StartOfWeek(DayOfWeek.Monday). FillValues builds week slots with the same
        /// extension, starting from DateTimeOffset.Now. A point lands in a slot only when both give
        /// the same clock date and time.
        /// </summary>
        public StatsByDateCalculatedCompletedEventArgs CalculateStatsGroupByWeek(DataContext Data, ChartType charttype,
            DateTimeOffset? startdate)
        {
            var statsevent = new StatsByDateCalculatedCompletedEventArgs();
            switch (charttype)
            {
                case ChartType.Distances:
                    var distanceList = Data.GetAllFitnessActivities().Where(f =>
                        {
                            if (startdate != null)
                                return f.StartDate >= startdate;
                            return true;
                        }).AsEnumerable()
                        .GroupBy(
                            activities => new
                            {
                                DateStartOfWeek = activities.StartDate.StartOfWeek(DayOfWeek.Monday)
                            }, (key, ut) => new Tuple<DateTimeOffset, float>(key.DateStartOfWeek,
                                (float) ut.Sum(t => t.TotalDistance))).ToList();

                    // Distance sums are converted to the user's units here too, as in the other
                    // single-series calculators.
                    distanceList = _distanceToUnit(distanceList);

                    // FillValues first moves the window start back to its week start, so the
                    // partial first week still gets a slot.
                    statsevent.Distances = FillValues(distanceList, GroupByType.Week, startdate);
                    break;

                case ChartType.Calories:
                    var caloriesList = Data.GetAllFitnessActivities().Where(f =>
                        {
                            if (startdate != null)
                                return f.StartDate >= startdate;
                            return true;
                        }).AsEnumerable()
                        .GroupBy(
                            activities => new
                            {
                                DateStartOfWeek = activities.StartDate.StartOfWeek(DayOfWeek.Monday)
                            }, (key, ut) => new Tuple<DateTimeOffset, float>(key.DateStartOfWeek,
                                ut.Sum(t => t.TotalCalories))).ToList();

                    statsevent.Calories = FillValues(caloriesList, GroupByType.Week, startdate);
                    break;

                case ChartType.Activities:
                    var activitiesList = Data.GetAllFitnessActivities().Where(f =>
                        {
                            if (startdate != null)
                                return f.StartDate >= startdate;
                            return true;
                        }).AsEnumerable()
                        .GroupBy(
                            activities => new
                            {
                                DateStartOfWeek = activities.StartDate.StartOfWeek(DayOfWeek.Monday)
                            }, (key, ut) => new Tuple<DateTimeOffset, float>(key.DateStartOfWeek, ut.Count())).ToList();

                    statsevent.Activities = FillValues(activitiesList, GroupByType.Week, startdate);
                    break;
            }

            // Week slots share the "dd MMM" label with days and are labelled by the week's start
            // date.
            statsevent.LabelFormat = "dd MMM";
            return statsevent;
        }

        #endregion

        #region Group By Month

        /// <summary>
        /// Month version. Each key is the first day of the activity's month at 01:01:01 with zero
        /// offset, which matches the month slots from _calculateEndDate and _dateBefore. The
        /// descending sort makes groups come out newest first, but FillValues places points by
        /// date, so that order does not change the result.
        /// </summary>
        public StatsByDateCalculatedCompletedEventArgs CalculateStatsGroupByMonth(DataContext Data, ChartType charttype,
            DateTimeOffset? startdate)
        {
            var statsevent = new StatsByDateCalculatedCompletedEventArgs();
            switch (charttype)
            {
                case ChartType.Distances:
                    var distanceList = Data.GetAllFitnessActivities().Where(f =>
                        {
                            if (startdate != null)
                                return f.StartDate >= startdate;
                            return true;
                        }).OrderByDescending(p => p.StartDate)
                        .AsEnumerable()
                        .GroupBy(
                            activities => new
                            {
                                DateStartOfWeek =
                                    new DateTimeOffset(activities.StartDate.Year, activities.StartDate.Month, 1, 1, 1,
                                        1,
                                        TimeSpan.Zero)
                            },
                            (key, ut) => new Tuple<DateTimeOffset, float>(key.DateStartOfWeek,
                                (float) ut.Sum(t => t.TotalDistance))).ToList();

                    // Distance sums per month are converted to the user's units before filling.
                    distanceList = _distanceToUnit(distanceList);

                    statsevent.Distances = FillValues(distanceList, GroupByType.Month, startdate);
                    break;

                case ChartType.Calories:
                    var caloriesList = Data.GetAllFitnessActivities().Where(f =>
                        {
                            if (startdate != null)
                                return f.StartDate >= startdate;
                            return true;
                        }).OrderByDescending(p => p.StartDate)
                        .AsEnumerable()
                        .GroupBy(
                            activities => new
                            {
                                DateStartOfWeek =
                                    new DateTimeOffset(activities.StartDate.Year, activities.StartDate.Month, 1, 1, 1,
                                        1,
                                        TimeSpan.Zero)
                            },
                            (key, ut) => new Tuple<DateTimeOffset, float>(key.DateStartOfWeek,
                                ut.Sum(t => t.TotalCalories))).ToList();

                    statsevent.Calories = FillValues(caloriesList, GroupByType.Month, startdate);
                    break;

                case ChartType.Activities:

                    var activitiesList = Data.GetAllFitnessActivities().Where(f =>
                        {
                            if (startdate != null)
                                return f.StartDate >= startdate;
                            return true;
                        }).OrderByDescending(p => p.StartDate)
                        .AsEnumerable()
                        .GroupBy(
                            activities => new
                            {
                                DateStartOfWeek =
                                    new DateTimeOffset(activities.StartDate.Year, activities.StartDate.Month, 1, 1, 1,
                                        1,
                                        TimeSpan.Zero)
                            },
                            (key, ut) => new Tuple<DateTimeOffset, float>(key.DateStartOfWeek, ut.Count())).ToList();

                    statsevent.Activities = FillValues(activitiesList, GroupByType.Month, startdate);
                    break;
            }

            // "MMM yyyy" is used because month slots can span several years.
            statsevent.LabelFormat = "MMM yyyy";
            return statsevent;
        }

        #endregion

        #region Group By Year

        /// <summary>
        /// Year version, keyed at 01:01:01 with zero offset on 1 January of the activity's year.
        /// FillValues keeps a year slot only while its date is on or after the start date. So a
        /// startdate after 1 January of the current year, as with the rolling month filters, yields
        /// an empty series. CurrentYear gives exactly one slot and Last2Year gives two.
        /// </summary>
        public StatsByDateCalculatedCompletedEventArgs CalculateStatsGroupByYear(DataContext Data, ChartType charttype,
            DateTimeOffset? startdate)
        {
            var statsevent = new StatsByDateCalculatedCompletedEventArgs();
            switch (charttype)
            {
                case ChartType.Distances:
                    var distanceList = Data.GetAllFitnessActivities().Where(f =>
                        {
                            if (startdate != null)
                                return f.StartDate >= startdate;
                            return true;
                        }).AsEnumerable()
                        .GroupBy(
                            activities => new
                            {
                                DateStartOfWeek =
                                    new DateTimeOffset(activities.StartDate.Year, 1, 1, 1, 1, 1,
                                        TimeSpan.Zero)
                            },
                            (key, ut) => new Tuple<DateTimeOffset, float>(key.DateStartOfWeek,
                                (float) ut.Sum(t => t.TotalDistance))).ToList();

                    // Yearly distance sums are converted to the user's units before filling.
                    distanceList = _distanceToUnit(distanceList);

                    statsevent.Distances = FillValues(distanceList, GroupByType.Year, startdate);
                    break;

                case ChartType.Calories:
                    var caloriesList = Data.GetAllFitnessActivities().Where(f =>
                        {
                            if (startdate != null)
                                return f.StartDate >= startdate;
                            return true;
                        }).AsEnumerable()
                        .GroupBy(
                            activities => new
                            {
                                DateStartOfWeek =
                                    new DateTimeOffset(activities.StartDate.Year, 1, 1, 1, 1, 1,
                                        TimeSpan.Zero)
                            },
                            (key, ut) => new Tuple<DateTimeOffset, float>(key.DateStartOfWeek,
                                ut.Sum(t => t.TotalCalories))).ToList();

                    statsevent.Calories = FillValues(caloriesList, GroupByType.Year, startdate);
                    break;

                case ChartType.Activities:
                    var activitiesList = Data.GetAllFitnessActivities().Where(f =>
                        {
                            if (startdate != null)
                                return f.StartDate >= startdate;
                            return true;
                        }).AsEnumerable()
                        .GroupBy(
                            activities => new
                            {
                                DateStartOfWeek =
                                    new DateTimeOffset(activities.StartDate.Year, 1, 1, 1, 1, 1,
                                        TimeSpan.Zero)
                            },
                            (key, ut) => new Tuple<DateTimeOffset, float>(key.DateStartOfWeek, ut.Count())).ToList();

                    statsevent.Activities = FillValues(activitiesList, GroupByType.Year, startdate);
                    break;
            }

            // "yyyy" labels one slot per calendar year.
            statsevent.LabelFormat = "yyyy";
            return statsevent;
        }

        #endregion

        #region GroupByActivityType

        /// <summary>
        /// Splits activities by activity type, then groups each type into month slots, and returns
        /// one series per type. Each type is resolved with FitnessActivityType.GetTypeById on the
        /// activity's FitnessActivityTypeId, and grouping uses its InternalName, so two ids sharing
        /// a name merge into one series. The list is empty when nothing falls in the window, and
        /// its order follows each type's first appearance in the newest-first sort.
        /// </summary>
        public List<StatsByDateCalculatedCompletedEventArgs> CalculateStatsGroupByActivityAndMonth(DataContext Data,
            ChartType charttype,
            DateTimeOffset? startdate)
        {
            List<StatsByDateCalculatedCompletedEventArgs> statsevents =
                new List<StatsByDateCalculatedCompletedEventArgs>();
            // Each tuple is (type InternalName, month points, label format). It stays null only
            // when charttype matches no case, which the null check below handles.
            IEnumerable<Tuple<string, List<Tuple<DateTimeOffset, float>>, string>> list = null;
            switch (charttype)
            {
                case ChartType.Distances:
                    // Within each type, month keys are built exactly as in
                    // CalculateStatsGroupByMonth, so FillValues can match them to ActivityAndMonth
                    // slots.
                    list = Data.GetAllFitnessActivities().Where(f =>
                        {
                            if (startdate != null)
                                return f.StartDate >= startdate;
                            return true;
                        }).OrderByDescending(p => p.StartDate).AsEnumerable().GroupBy(activities =>
                                new
                                {
                                    ActivityType = FitnessActivityType
                                        .GetTypeById((int) activities.FitnessActivityTypeId).InternalName
                                }
                            , (key, ut) => new Tuple<string, List<Tuple<DateTimeOffset, float>>, string>(key.ActivityType,
                                ut.GroupBy(activities1 =>
                                    new
                                    {
                                        DateStartOfWeek =
                                            new DateTimeOffset(activities1.StartDate.Year, activities1.StartDate.Month,
                                                1, 1, 1, 1,
                                                TimeSpan.Zero)
                                    }, (key1, ut1) => new Tuple<DateTimeOffset, float>(key1.DateStartOfWeek,
                                    (float) ut1.Sum(t => t.TotalDistance))).ToList(), "MMM yyyy")).ToList();
                    break;

                case ChartType.Calories:
                    // Calories per type and month are summed as stored.
                    list = Data.GetAllFitnessActivities().Where(f =>
                        {
                            if (startdate != null)
                                return f.StartDate >= startdate;
                            return true;
                        }).OrderByDescending(p => p.StartDate).AsEnumerable().GroupBy(activities =>
                                new
                                {
                                    ActivityType = FitnessActivityType
                                        .GetTypeById((int) activities.FitnessActivityTypeId).InternalName
                                }
                            , (key, ut) => new Tuple<string, List<Tuple<DateTimeOffset, float>>, string>(key.ActivityType,
                                ut.GroupBy(activities1 =>
                                    new
                                    {
                                        DateStartOfWeek =
                                            new DateTimeOffset(activities1.StartDate.Year, activities1.StartDate.Month,
                                                1, 1, 1, 1,
                                                TimeSpan.Zero)
                                    }, (key1, ut1) => new Tuple<DateTimeOffset, float>(key1.DateStartOfWeek,
                                    ut1.Sum(t => t.TotalCalories))).ToList(),
                                "MMM yyyy")).ToList();
                    break;

                case ChartType.Activities:
                    // Here each type's inner list counts activities per month instead of summing a
                    // value.
                    list = Data.GetAllFitnessActivities().Where(f =>
                        {
                            if (startdate != null)
                                return f.StartDate >= startdate;
                            return true;
                        }).OrderByDescending(p => p.StartDate).AsEnumerable().GroupBy(activities =>
                                new
                                {
                                    ActivityType = FitnessActivityType
                                        .GetTypeById((int) activities.FitnessActivityTypeId).InternalName
                                }
                            , (key, ut) => new Tuple<string, List<Tuple<DateTimeOffset, float>>, string>(key.ActivityType,
                                ut.GroupBy(activities1 =>
                                    new
                                    {
                                        DateStartOfWeek =
                                            new DateTimeOffset(activities1.StartDate.Year, activities1.StartDate.Month,
                                                1, 1, 1, 1,
                                                TimeSpan.Zero)
                                    }, (key1, ut1) => new Tuple<DateTimeOffset, float>(key1.DateStartOfWeek,
                                        ut1.Count())).ToList(),
                                "MMM yyyy")).ToList();
                    break;
            }


            if (list != null)
                foreach (var point in list)
                {
                    // FillValues turns each type's points into a full series of month slots.
                    // Whatever the chart type, the series is passed in the distances position, so
                    // consumers read it from Distances while Calories and Activities stay null.
                    statsevents.Add(new StatsByDateCalculatedCompletedEventArgs(point.Item1,
                        FillValues(point.Item2, GroupByType.ActivityAndMonth, startdate), null, null,
                        point.Item3));
                }

            return statsevents;
        }

        #endregion

        #region GroupByActivityTypeAndWeek

        /// <summary>
        /// Weekly counterpart of the method above, with the same per-type split and result shape.
        /// It uses week keys from StartOfWeek(DayOfWeek.Monday) and "dd MMM" labels.
        /// </summary>
        public List<StatsByDateCalculatedCompletedEventArgs> CalculateStatsGroupByActivityAndWeek(DataContext Data,
            ChartType charttype,
            DateTimeOffset? startdate)
        {
            List<StatsByDateCalculatedCompletedEventArgs> statsevents =
                new List<StatsByDateCalculatedCompletedEventArgs>();
            IEnumerable<Tuple<string, List<Tuple<DateTimeOffset, float>>, string>> list = null;
            switch (charttype)
            {
                case ChartType.Distances:
                    // The inner GroupBy runs on one type's activities at a time, already filtered
                    // and sorted, so each inner list holds only that type's weeks.
                    list = Data.GetAllFitnessActivities().Where(f =>
                        {
                            if (startdate != null)
                                return f.StartDate >= startdate;
                            return true;
                        }).OrderByDescending(p => p.StartDate).AsEnumerable().GroupBy(activities =>
                                new
                                {
                                    ActivityType =
                                        FitnessActivityType.GetTypeById((int) activities.FitnessActivityTypeId)
                                            .InternalName
                                }
                            , (key, ut) =>
                                new Tuple<string, List<Tuple<DateTimeOffset, float>>, string>(key.ActivityType,
                                    ut.GroupBy(activities1 =>
                                            new
                                            {
                                                DateStartOfWeek =
                                                    activities1.StartDate.StartOfWeek(DayOfWeek.Monday)
                                            }, (key1, ut1) =>
                                            new Tuple<DateTimeOffset, float>(key1.DateStartOfWeek,
                                                (float) ut1.Sum(t => t.TotalDistance)))
                                        .ToList(), "dd MMM")).ToList();
                    break;

                case ChartType.Calories:
                    list = Data.GetAllFitnessActivities().Where(f =>
                        {
                            if (startdate != null)
                                return f.StartDate >= startdate;
                            return true;
                        }).OrderByDescending(p => p.StartDate).AsEnumerable().GroupBy(activities =>
                                new
                                {
                                    ActivityType =
                                        FitnessActivityType.GetTypeById((int) activities.FitnessActivityTypeId)
                                            .InternalName
                                }
                            , (key, ut) =>
                                new Tuple<string, List<Tuple<DateTimeOffset, float>>, string>(key.ActivityType,
                                    ut.GroupBy(activities1 =>
                                            new
                                            {
                                                DateStartOfWeek =
                                                    activities1.StartDate.StartOfWeek(DayOfWeek.Monday)
                                            }, (key1, ut1) =>
                                            new Tuple<DateTimeOffset, float>(key1.DateStartOfWeek,
                                                ut1.Sum(t => t.TotalCalories)))
                                        .ToList(), "dd MMM")).ToList();
                    break;

                case ChartType.Activities:
                    list = Data.GetAllFitnessActivities()
                        .Where(f =>
                        {
                            if (startdate != null)
                                return f.StartDate >= startdate;
                            return true;
                        }).OrderByDescending(p => p.StartDate).AsEnumerable().GroupBy(activities =>
                                new
                                {
                                    ActivityType =
                                        FitnessActivityType.GetTypeById((int) activities.FitnessActivityTypeId)
                                            .InternalName
                                }
                            , (key, ut) =>
                                new Tuple<string, List<Tuple<DateTimeOffset, float>>, string>(key.ActivityType,
                                    ut.GroupBy(activities1 =>
                                            new
                                            {
                                                DateStartOfWeek =
                                                    activities1.StartDate.StartOfWeek(DayOfWeek.Monday)
                                            }, (key1, ut1) =>
                                            new Tuple<DateTimeOffset, float>(key1.DateStartOfWeek, ut1.Count()))
                                        .ToList(), "dd MMM")).ToList();
                    break;
            }


            if (list != null)
                foreach (var point in list)
                {
                    // As in the monthly version, the filled series goes into Distances whatever
                    // the chart type, with the label format carried from the tuple.
                    statsevents.Add(new StatsByDateCalculatedCompletedEventArgs(point.Item1,
                        FillValues(point.Item2, GroupByType.ActivityAndWeek, startdate),
                        null, null, point.Item3));
                }

            return statsevents;
        }

        #endregion

        #region Group By StatsByDate

        /// <summary>
        /// Maps filter to a start date and groupbytype to one calculator, then raises one event.
        /// The start dates match CalculateStatsSummary: GetLastMonthDate(n) for the rolling
        /// filters, 1 January of this year or last year for CurrentYear and Last2Year, and null for
        /// All. A null start lets FillValues pick its own default window. The defaults are
        /// LastMonth and Week.
        /// </summary>
        public void CalculateStatsByDate(DataContext Data, ChartType charttype, FilterType filter = FilterType.LastMonth,
            GroupByType groupbytype = GroupByType.Week)
        {
            // At most one of these two is set by a matching case, and which one is set decides the
            // event raised at the end.
            StatsByDateCalculatedCompletedEventArgs stats = null;
            List<StatsByDateCalculatedCompletedEventArgs> statsperactivity = null;

            switch (filter)
            {
                case FilterType.Last2Months:
                    // ActivityAndDay and ActivityAndYear have no case in any of these inner
                    // switches, so both results stay null for them.
                    switch (groupbytype)
                    {
                        case GroupByType.Day:
                            stats = CalculateStatsGroupByDay(Data, charttype, GetLastMonthDate(2));
                            break;
                        case GroupByType.Month:
                            stats = CalculateStatsGroupByMonth(Data, charttype, GetLastMonthDate(2));
                            break;
                        case GroupByType.ActivityAndMonth:
                            statsperactivity = CalculateStatsGroupByActivityAndMonth(Data, charttype, GetLastMonthDate(2));
                            break;
                        case GroupByType.ActivityAndWeek:
                            statsperactivity = CalculateStatsGroupByActivityAndWeek(Data, charttype, GetLastMonthDate(2));
                            break;
                        case GroupByType.Week:
                            stats = CalculateStatsGroupByWeek(Data, charttype, GetLastMonthDate(2));
                            break;
                        case GroupByType.Year:
                            stats = CalculateStatsGroupByYear(Data, charttype, GetLastMonthDate(2));
                            break;
                    }

                    break;

                case FilterType.Last3Months:
                    switch (groupbytype)
                    {
                        case GroupByType.Day:
                            stats = CalculateStatsGroupByDay(Data, charttype, GetLastMonthDate(3));
                            break;
                        case GroupByType.Month:
                            stats = CalculateStatsGroupByMonth(Data, charttype, GetLastMonthDate(3));
                            break;
                        case GroupByType.ActivityAndMonth:
                            statsperactivity = CalculateStatsGroupByActivityAndMonth(Data, charttype, GetLastMonthDate(3));
                            break;
                        case GroupByType.ActivityAndWeek:
                            statsperactivity = CalculateStatsGroupByActivityAndWeek(Data, charttype, GetLastMonthDate(3));
                            break;
                        case GroupByType.Week:
                            stats = CalculateStatsGroupByWeek(Data, charttype, GetLastMonthDate(3));
                            break;
                        case GroupByType.Year:
                            stats = CalculateStatsGroupByYear(Data, charttype, GetLastMonthDate(3));
                            break;
                    }

                    break;

                case FilterType.Last6Months:
                    switch (groupbytype)
                    {
                        case GroupByType.Day:
                            stats = CalculateStatsGroupByDay(Data, charttype, GetLastMonthDate(6));
                            break;
                        case GroupByType.Month:
                            stats = CalculateStatsGroupByMonth(Data, charttype, GetLastMonthDate(6));
                            break;
                        case GroupByType.ActivityAndMonth:
                            statsperactivity = CalculateStatsGroupByActivityAndMonth(Data, charttype, GetLastMonthDate(6));
                            break;
                        case GroupByType.ActivityAndWeek:
                            statsperactivity = CalculateStatsGroupByActivityAndWeek(Data, charttype, GetLastMonthDate(6));
                            break;
                        case GroupByType.Week:
                            stats = CalculateStatsGroupByWeek(Data, charttype, GetLastMonthDate(6));
                            break;
                        case GroupByType.Year:
                            stats = CalculateStatsGroupByYear(Data, charttype, GetLastMonthDate(6));
                            break;
                    }

                    break;

                // The DateTime for 1 January has no kind, so it converts to a DateTimeOffset at
                // local midnight.
                case FilterType.CurrentYear:
                    switch (groupbytype)
                    {
                        case GroupByType.Day:
                            stats = CalculateStatsGroupByDay(Data, charttype, new DateTime(DateTime.Today.Year, 1, 1));
                            break;
                        case GroupByType.Month:
                            stats = CalculateStatsGroupByMonth(Data, charttype, new DateTime(DateTime.Today.Year, 1, 1));
                            break;
                        case GroupByType.ActivityAndMonth:
                            statsperactivity = CalculateStatsGroupByActivityAndMonth(Data, charttype, new DateTime(DateTime.Today.Year, 1, 1));
                            break;
                        case GroupByType.ActivityAndWeek:
                            statsperactivity = CalculateStatsGroupByActivityAndWeek(Data, charttype, new DateTime(DateTime.Today.Year, 1, 1));
                            break;
                        case GroupByType.Week:
                            stats = CalculateStatsGroupByWeek(Data, charttype, new DateTime(DateTime.Today.Year, 1, 1));
                            break;
                        case GroupByType.Year:
                            stats = CalculateStatsGroupByYear(Data, charttype, new DateTime(DateTime.Today.Year, 1, 1));
                            break;
                    }

                    break;

                // This is the same start as the Last2Year summary, so a Day grouping here yields
                // roughly one to two years of day slots.
                case FilterType.Last2Year:
                    switch (groupbytype)
                    {
                        case GroupByType.Day:
                            stats = CalculateStatsGroupByDay(Data, charttype,
                                new DateTime(DateTime.Today.Year - 1, 1, 1));
                            break;
                        case GroupByType.Month:
                            stats = CalculateStatsGroupByMonth(Data, charttype,
                                new DateTime(DateTime.Today.Year - 1, 1, 1));
                            break;
                        case GroupByType.ActivityAndMonth:
                            statsperactivity = CalculateStatsGroupByActivityAndMonth(Data, charttype,
                                new DateTime(DateTime.Today.Year - 1, 1, 1));
                            break;
                        case GroupByType.ActivityAndWeek:
                            statsperactivity = CalculateStatsGroupByActivityAndWeek(Data, charttype,
                                new DateTime(DateTime.Today.Year - 1, 1, 1));
                            break;
                        case GroupByType.Week:
                            stats = CalculateStatsGroupByWeek(Data, charttype,
                                new DateTime(DateTime.Today.Year - 1, 1, 1));
                            break;
                        case GroupByType.Year:
                            stats = CalculateStatsGroupByYear(Data, charttype,
                                new DateTime(DateTime.Today.Year - 1, 1, 1));
                            break;
                    }

                    break;

                case FilterType.LastMonth:
                    switch (groupbytype)
                    {
                        case GroupByType.Day:
                            stats = CalculateStatsGroupByDay(Data, charttype, GetLastMonthDate(1));
                            break;
                        case GroupByType.Month:
                            stats = CalculateStatsGroupByMonth(Data, charttype, GetLastMonthDate(1));
                            break;
                        case GroupByType.ActivityAndMonth:
                            statsperactivity = CalculateStatsGroupByActivityAndMonth(Data, charttype, GetLastMonthDate(1));
                            break;
                        case GroupByType.ActivityAndWeek:
                            statsperactivity = CalculateStatsGroupByActivityAndWeek(Data, charttype, GetLastMonthDate(1));
                            break;
                        case GroupByType.Week:
                            stats = CalculateStatsGroupByWeek(Data, charttype, GetLastMonthDate(1));
                            break;
                        case GroupByType.Year:
                            stats = CalculateStatsGroupByYear(Data, charttype, GetLastMonthDate(1));
                            break;
                    }

                    break;

                // A null start makes each calculator include all activities and makes FillValues
                // choose the window.
                case FilterType.All:
                    switch (groupbytype)
                    {
                        case GroupByType.Day:
                            stats = CalculateStatsGroupByDay(Data, charttype, null);
                            break;
                        case GroupByType.Month:
                            stats = CalculateStatsGroupByMonth(Data, charttype, null);
                            break;
                        case GroupByType.ActivityAndMonth:
                            statsperactivity = CalculateStatsGroupByActivityAndMonth(Data, charttype, null);
                            break;
                        case GroupByType.ActivityAndWeek:
                            statsperactivity = CalculateStatsGroupByActivityAndWeek(Data, charttype, null);
                            break;
                        case GroupByType.Week:
                            stats = CalculateStatsGroupByWeek(Data, charttype, null);
                            break;
                        case GroupByType.Year:
                            stats = CalculateStatsGroupByYear(Data, charttype, null);
                            break;
                    }

                    break;
            }


            // A non-null single series goes to StatsByDateCalculatedCompleted. Otherwise the
            // per-type list goes to StatsByActivityAndDateCalculatedCompleted, and that list is
            // null when no case matched. Both events are invoked directly, so the matching handler
            // must be attached before the call.
            if (stats != null)
                StatsByDateCalculatedCompleted.Invoke(this, stats);
            else
                StatsByActivityAndDateCalculatedCompleted.Invoke(this, statsperactivity);
        }

        #endregion

        #region Fill Values

        /// <summary>
        /// Turns sparse bucket points into a dense series with one slot per period, running from
        /// the current period back to startDate, newest first. Each slot holds 0 unless a point's
        /// date matches it. A tuple's Item1 is the slot's index in the returned list, which the
        /// update loop relies on. Points whose date matches no slot, such as points older than the
        /// window, are dropped.
        /// </summary>
        private List<Tuple<int, DateTime, float>> FillValues(List<Tuple<DateTimeOffset, float>> _chartlist,
            GroupByType groupby, DateTimeOffset? startDate)
        {
            // With no start date, the series goes back to the first of the current month two years
            // ago, or further if the oldest bucket is older. For example, in March 2024 with no
            // older data it starts at 1 March 2022. The oldest bucket is found whatever the order
            // of the input.
            if (!startDate.HasValue)
            {
                if (_chartlist.Count() > 0)
                {
                    // This compares a DateTimeOffset with DateTime.Now, which converts using the
                    // local offset, so the comparison is between instants.
                    if (_chartlist.Min(p => p.Item1) < DateTime.Now.AddYears(-2))
                    {
                        // The oldest key's clock time becomes the start, so the oldest bucket's
                        // own slot is included.
                        startDate = _chartlist.Min(p => p.Item1).DateTime;
                    }
                    else
                    {
                        startDate = new DateTime(DateTime.Now.Year - 2, DateTime.Now.Month, 1);
                    }
                }
                else
                {
                    startDate = new DateTime(DateTime.Now.Year - 2, DateTime.Now.Month, 1);
                }
            }

            var list = new List<Tuple<int, DateTime, float>>();
            // A week slot is its Monday, so the week holding the window start gets one too.
            if (groupby == GroupByType.Week || groupby == GroupByType.ActivityAndWeek) startDate = startDate.Value.StartOfWeek(DayOfWeek.Monday);

            // The loop starts at the slot for the current day, week, month or year and steps
            // backward with _dateBefore. The series therefore always ends at the current period,
            // even when the data ends earlier.
            var date = _calculateEndDate(groupby);
            int i = 0;
            // The comparison is by calendar date, so slots at 01:01:01 UTC and a startDate with a
            // local offset line up on the same day. The 5000 cap
            // limits the series length: about 13.7 years of days, or 96 years of weeks.
            while (date.Date >= startDate.Value.Date  && i < 5000)
            {
                // Every slot starts at 0. The stored slot date is the DateTimeOffset's clock time
                // without its offset, which is what the match below compares against.
                list.Add(new Tuple<int, DateTime, float>(i, date.DateTime, 0));
                date = _dateBefore(date, groupby);
                i++;
            }

            // GroupBy gives one point per key, so each slot is written at most once.
            foreach (var point in _chartlist)
            {
                // Matches on the full clock date and time, not just the day. A day point keyed at
                // 01:01:01 finds the day slot built at 01:01:01, while a key at any other time
                // would find nothing.
                var item = list.Where(p => p.Item2 == point.Item1.DateTime).FirstOrDefault();
                // Slots were added in order with i as Item1, so Item1 equals the slot's position
                // and indexing by it replaces the right tuple.
                if (item != null)
                    list[item.Item1] = new Tuple<int, DateTime, float>(item.Item1, item.Item2, point.Item2);
            }

            return list;
        }

        /// <summary>
        /// Returns the slot for the current period at 01:01:01 with zero offset: today, the first
        /// day of this month, or 1 January of this year. Weeks instead take this week's start from
        /// StartOfWeek. The date parts come from the local clock, so near midnight the chosen day
        /// depends on the machine's time zone. The fixed 01:01:01 matches the keys the calculators
        /// build.
        /// </summary>
        private DateTimeOffset _calculateEndDate(GroupByType groupby)
        {
            switch (groupby)
            {
                case GroupByType.Day:
                case GroupByType.ActivityAndDay:
                    return new DateTimeOffset(DateTimeOffset.Now.Year, DateTimeOffset.Now.Month,
                        DateTimeOffset.Now.Day, 1, 1, 1, TimeSpan.Zero);
                case GroupByType.Month:
                case GroupByType.ActivityAndMonth:
                    return new DateTimeOffset(DateTimeOffset.Now.Year, DateTimeOffset.Now.Month, 1, 1, 1, 1,
                        TimeSpan.Zero);
                case GroupByType.Week:
                case GroupByType.ActivityAndWeek:
                    // The week slot comes from the same extension the week calculators apply to
                    // StartDate, which is what lets their keys match these slots.
                    return DateTimeOffset.Now.StartOfWeek(DayOfWeek.Monday);
                case GroupByType.Year:
                case GroupByType.ActivityAndYear:
                    return new DateTimeOffset(DateTimeOffset.Now.Year, 1, 1, 1, 1, 1, TimeSpan.Zero);
                default:
                    return new DateTimeOffset(DateTimeOffset.Now.Year, DateTimeOffset.Now.Month,
                        DateTimeOffset.Now.Day, 1, 1, 1, TimeSpan.Zero);
            }
        }

        /// <summary>
        /// Steps back one slot. Month and year steps use AddMonths and AddYears, which keep day 1
        /// unchanged, and every step keeps the 01:01:01 clock time.
        /// </summary>
        private DateTimeOffset _dateBefore(DateTimeOffset date, GroupByType groupby)
        {
            switch (groupby)
            {
                case GroupByType.Day:
                case GroupByType.ActivityAndDay:
                    return date.AddDays(-1);
                case GroupByType.Month:
                case GroupByType.ActivityAndMonth:
                    return date.AddMonths(-1);
                case GroupByType.Week:
                case GroupByType.ActivityAndWeek:
                    return date.AddDays(-7);
                case GroupByType.Year:
                case GroupByType.ActivityAndYear:
                    return date.AddYears(-1);
                // For a value outside the eight defined ones the date does not move, so only the
                // 5000 cap in FillValues ends its loop.
                default:
                    return date;
            }
        }

        /// <summary>
        /// Replaces each distance sum with the result of Converters.Distance_ToUnits under the
        /// current user's unit setting. It changes the given list in place and returns the same
        /// instance. It reads UserManager.Instance.User, so a user must be loaded before any
        /// distance chart is built.
        /// </summary>
        private List<Tuple<DateTimeOffset, float>> _distanceToUnit(List<Tuple<DateTimeOffset, float>> dist)
        {
            var units = (UnitType.UnitsTypeEnum) UserManager.Instance.User.Units;
            for (int i = 0; i < dist.Count(); i++)
            {
                // Tuples cannot be changed, so each entry is replaced by a new one that keeps the
                // bucket date.
                dist[i] = new Tuple<DateTimeOffset, float>(dist[i].Item1,
                    (float) Converters.Distance_ToUnits(units, dist[i].Item2));
            }

            return dist;
        }

        #endregion

        #endregion
    }
}

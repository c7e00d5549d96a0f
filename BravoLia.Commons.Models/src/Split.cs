/*
 * Breaks an activity's points into splits, each with a split number, a time and a distance value.
 * SplitsFromActivity cuts at every multiple of a step size. KnownSplitsFromActivity reports the
 * timestamps at which fixed race distances were reached.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BravoLia.Commons.Models
{
    public class Split
    {
        public int split { get; set; }
        public double time { get; set; }
        public double value { get; set; }

        public static IEnumerable<Split> SplitsFromActivity(FitnessActivity activity, double stepSize)
        {

            var list = new List<Split>();

            var lastActivitytime = 0.0;
            var lastDistance = 0.0;
            int steps = 1;

            foreach (var point in activity.FitnessActivityPoints)
            {

                // Each point yields at most one split, so when a point jumps past two boundaries,
                // the next boundary is tested against later points. Example with stepSize 1000:
                // points at 1050 m / 300 s and 2100 m / 620 s give splits (1, 300, 1050) and (2,
                // 320, 1050).
                if (point.DistanceCovered > (steps * stepSize))
                {

                    var newSplit = new Split();
                    newSplit.split = steps;
                    newSplit.time = point.ActivityTimestamp - lastActivitytime;
                    newSplit.value = point.DistanceCovered - lastDistance;

                    list.Add(newSplit);
                    steps++;
                    lastActivitytime = point.ActivityTimestamp;
                    lastDistance = point.DistanceCovered;

                }

            }

            return list;
        }

        public static IEnumerable<Split> KnownSplitsFromActivity(FitnessActivity activity)
        {

            var list = new List<Split>();

            var totalDistance = 0.0;

            if (activity.FitnessActivityPoints.Count() > 0)
                totalDistance = activity.FitnessActivityPoints.Last().DistanceCovered;

            double[] knownDistances = new double[]
            {
                3000,
                5000,
                7000,
                10000,
                21097.5,
                42195
            };

            foreach (var distance in knownDistances)
            {

                if (totalDistance > distance)
                {
                    var Split = new Split();
                    // Convert.ToInt16 rounds, so 21097.5 m becomes 21 and 42195 m becomes 42.
                    Split.split = Convert.ToInt16(distance / 1000);
                    Split.value = distance;
                    // A match always exists because the last point already exceeds this distance.
                    // The time is that point's own timestamp, not a split duration.
                    Split.time = activity.FitnessActivityPoints.Where(a => a.DistanceCovered >= Split.value).FirstOrDefault().ActivityTimestamp;

                    list.Add(Split);
                }

            }
            return list;
        }
    }
}

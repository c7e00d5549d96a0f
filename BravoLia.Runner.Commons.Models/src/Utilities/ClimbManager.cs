/*
 * Reports elevation gain in steps larger than 30 units, measured against a reference elevation
 * that drops with every descent but rises only when a gain is counted; Reset clears that
 * reference.
 */
using System;

namespace BravoLia.Runner.Commons.Models.Utilities
{
    public class ClimbManager
    {
        private double lastElevation { get; set; }
        private static int CLIMB_THRESHOLD = 30;

        public ClimbManager()
        {
            Reset();
        }

        public void Reset()
        {
            lastElevation = Double.NaN;
        }

        /// <summary>
        /// Example: reference 100, then 120 returns 0 and keeps 100; then 135 returns 35 and moves
        /// the reference to 135; then 130 lowers it to 130.
        /// </summary>
        public double GetDeltaClimb(double newAltitude)
        {
            var climb = 0.0;

            if (!Double.IsNaN(lastElevation))
            {
                var altitudeDifference = (newAltitude - lastElevation);
                if (altitudeDifference > CLIMB_THRESHOLD)
                {
                    climb += altitudeDifference;
                    lastElevation = newAltitude;
                }

                if (altitudeDifference < 0)
                {
                    lastElevation = newAltitude;
                }
            }
            else
            {
                // The first reading after construction or Reset only sets the reference and
                // returns 0.
                lastElevation = newAltitude;
            }

            return climb;
        }
    }
}

/*
 * Turns a sequence of altitude readings into climb increments, ignoring rises that do not exceed
 * the threshold.
 */
namespace BravoLia.Commons.Models.Utilities
{
    public class ClimbManager
    {
        private static int CLIMB_THRESHOLD = 30;

        private double lastElevation { get; set; }

        public ClimbManager()
        {
            this.Reset();
        }

        public void Reset()
        {
            // NaN means there is no reference yet, so the next reading only sets it and returns
            // zero.
            this.lastElevation = double.NaN;
        }

        public double GetDeltaClimb(double newAltitude)
        {
            double climb = 0.0;

            if (!double.IsNaN(this.lastElevation))
            {
                double delta = newAltitude - this.lastElevation;
                // From reference 100, reading 125 returns 0 and keeps 100; reading 135 returns 35
                // and makes 135 the reference.
                if (delta > CLIMB_THRESHOLD)
                {
                    climb = climb + delta;
                    this.lastElevation = newAltitude;
                }

                // Drops move the reference down, so later gain counts from the lowest point.
                if (delta < 0)
                {
                    this.lastElevation = newAltitude;
                }
            }
            else
            {
                this.lastElevation = newAltitude;
            }

            return climb;
        }
    }
}

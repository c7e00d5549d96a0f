/*
 * Wraps a workout segment for drawing. NormalizedTotal puts distance, calorie and time segments on
 * one numeric scale, and both colors come from the segment type through Converters.
 */
using BravoLia.Commons.Models;
using BravoLia.Commons.Models.Utilities;
using System.Drawing;

namespace BravoLia.Runner.Commons.ViewModels.Utilities
{
    public class WorkoutSegmentViewModel
    {
        private readonly WorkoutSegment _segment;

        public WorkoutSegmentViewModel(WorkoutSegment ws)
        {
            _segment = ws;
        }

        public float NormalizedTotal
        {
            get
            {
                // Mode 1 uses meters as they are, mode 3 doubles calories, and any other mode
                // scales seconds by the constant. For example, 400 m gives 400, 50 kcal gives 100
                // and 36 s gives 100.
                if (_segment.Mode == 1)
                    return (float)_segment.TotalMeters;

                if (_segment.Mode == 3)
                    return (float)_segment.TotalCalories * 2;

                return (float)(_segment.TotalSeconds * 2.7777777777777777);
            }
        }

        public Color ColorType
        {
            get { return Converters.WorkoutSegment_ToColor(_segment.Type); }
        }

        public Color ColorType_Trasparent
        {
            // Keeps the same color with its alpha set to 20 out of 255.
            get { return Color.FromArgb(20, Converters.WorkoutSegment_ToColor(_segment.Type)); }
        }
    }
}

/*
 * Names a preferred measure of motion: none (0), pace or speed.
 */
namespace BravoLia.Commons.Models.TypeLists
{
    public enum PreferredMotionMeasureType
    {
        MOTION_MEASURE_NONE = 0,
        MOTION_MEASURE_PACE = 1,
        MOTION_MEASURE_SPEED = 2
    }
}

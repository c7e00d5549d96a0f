namespace BravoLia.Commons.Models
{
    /// <summary>
    /// The kind of a track point, with the values of the FitnessActivityPoint.POINTTYPE_* constants; a pause
    /// point closes a segment.
    /// </summary>
    public enum FitnessActivityPointType
    {
        Gps = FitnessActivityPoint.POINTTYPE_GPS,
        Start = FitnessActivityPoint.POINTTYPE_START,
        End = FitnessActivityPoint.POINTTYPE_END,
        Pause = FitnessActivityPoint.POINTTYPE_PAUSE,
        Resume = FitnessActivityPoint.POINTTYPE_RESUME,
        Manual = FitnessActivityPoint.POINTTYPE_MANUAL
    }
}

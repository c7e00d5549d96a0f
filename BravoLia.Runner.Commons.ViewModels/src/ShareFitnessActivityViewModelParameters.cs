using System;

namespace BravoLia.Runner.Commons.ViewModels
{
    /// <summary>
    /// Passed to the share screens to name the activity and say whether it was just recorded.
    /// </summary>
    public class ShareFitnessActivityViewModelParameters
    {
        public Guid ItemId { get; set; }
        public bool FromRecordedActivity { get; set; }
    }
}

namespace BravoLia.Runner.Commons.ViewModels
{
    /// <summary>
    /// The activity to share and the photo (a local file) the user took or picked for it.
    /// </summary>
    public class ShareFitnessActivityMediaFileViewModelParameters : ShareFitnessActivityViewModelParameters
    {
        public string PhotoPath { get; set; }
    }
}

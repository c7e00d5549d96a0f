namespace BravoLia.Runner.Commons.ViewModels.Activities
{
    /// <summary>
    /// The settings screen imports its static members (using static); none is used there, so it
    /// has none. A manual activity is created by FitnessActivityEditActivityViewModel.
    /// </summary>
    public static class CreateActivityViewModel
    {
    }
}

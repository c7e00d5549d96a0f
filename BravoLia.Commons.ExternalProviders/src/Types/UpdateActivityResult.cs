namespace BravoLia.Commons.ExternalProviders.Types
{
    /// <summary>
    /// Values start at 1, so a default 0 is none of these results.
    /// </summary>
    public enum UpdateActivityResult
    {
        Updated = 1, //the activity was updated correctly
        NotFound = 2, //the activity is not a activity of the user
        Error = 3 //someting has fail
    }
}

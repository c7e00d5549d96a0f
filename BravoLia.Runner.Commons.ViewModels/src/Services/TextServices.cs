namespace BravoLia.Runner.Commons.ViewModels.Services
{
    /// <summary>
    /// The settings screen imports its static members (using static); none is used there, so it
    /// has none.
    /// </summary>
    public static class TextServices
    {
    }
}

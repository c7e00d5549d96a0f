namespace BravoLia.Runner.Commons.Abstractions
{
    /// <summary>
    /// Read-only power state queried by shared code.
    /// </summary>
    public interface IBatteryManager
    {
        /// <summary>
        /// Indicates if the screen is on.
        /// </summary>
        bool IsInteractive { get; }

        /// <summary>
        /// Indicates if the application is being subject of battery optimizations.
        /// </summary>
        /// <remarks> Android only</remarks>
        bool IsIgnoringBatteryOptimizations { get; }
    }
}

namespace BravoLia.Runner.Commons.Abstractions
{
    /// <summary>
    /// Device Information
    /// </summary>
    public interface IDeviceInformation
    {
        /// <summary>
        /// Gets the plataform the device is running
        /// </summary>
        string DevicePlatform { get; }

        /// <summary>
        /// Gets the device language currently in user.
        /// </summary>
        string DeviceLanguage { get; }

        /// <summary>
        ///  Gets the devices repository base path for images.
        /// </summary>
        string ImageRepositoryBasePath { get; }

        /// <summary>
        /// These methods open platform settings or screens instead of returning data.
        /// </summary>
        void RedirectToOfflineMapsSettings();

        void RedirectToAccessLocationSettings();

        void DisplayRequestRequestActive();

        void DisplayRequestRequestRelease();

        /// <summary>
        /// Getter for the version of the running app
        /// </summary>
        /// <value>The version of the app.</value>
        string CurrentApplicationVersion { get; }

        /// <summary>
        /// s, eg 360
        /// </summary>
        /// <value></value>
        string CurrentMajorVersion { get; }
        /// <summary>
        /// l, eg 58, vCode
        /// </summary>
        /// <value></value>
        string CurrentBuildVersion { get; }

        /// <summary>
        /// manufacturer of android phone
        /// </summary>
        string DeviceManufacturer { get; }

        /// <summary>
        /// Get the current Android Major Version
        /// </summary>
        int AndroidMajorVersion { get; }

        /// <summary>
        /// Disables the battery optimization.
        /// </summary>
        void DisableBatteryOptimization();

        /// <summary>
        /// Returns true if the battery optimization is not enabled.
        /// </summary>
        /// <returns></returns>
        bool IsBatteryOptimizationDisabled();
    }
}

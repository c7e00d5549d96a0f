namespace BravoLia.Runner.Commons.Abstractions
{
    /// <summary>
    /// A single connected heart-rate device.
    /// </summary>
    public interface IHeartRate
    {
        #region Properties
        string DeviceName { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Start subscribing to notifications from the device.
        /// </summary>
        /// <returns></returns>
        bool Start();

        /// <summary>
        /// Returns true if the device has been found and is subscribing to notificatons
        /// </summary>
        bool IsRunning { get; }

        /// <summary>
        /// Stop subscribing to device notifications
        /// </summary>
        void Stop();

        /// <summary>
        /// Get device's current heart rate
        /// </summary>
        /// <returns></returns>
        HeartRateData GetCurrentHeartRateValue();     

        #endregion

    }
}

namespace BravoLia.Runner.Commons.Abstractions
{
    /// <summary>
    /// Device vibration
    /// </summary>
    public interface IDeviceVibrate
    {
        /// <summary>
        /// Vibrates the device.
        /// </summary>
        /// <param name="milliseconds">The time to vibrate, in milliseconds.</param>
        void Vibrate(int milliseconds);
    }
}

using System.Collections.Generic;

namespace BravoLia.Runner.Commons.Abstractions
{
	/// <summary>
	/// GPS abstraction; positions are produced between Start and Stop.
	/// </summary>
	public interface IGps
	{
		#region Methods
		bool Start();

        bool Stop();

        bool UpdatePosition();

        void ClearCache();

        GpsPosition GetLastPosition();

        GpsPosition GetCurrentGPSPosition();

        /// <summary>
        /// Nullable because altitude may be unknown, matching GpsPosition.HasAltitude.
        /// </summary>
        double? GetLastAltitude();

        double GetLastDistance();

        double GetLastTimeinterval();

        /// <summary>
        /// Recorded track; ClearCache presumably empties it between activities.
        /// </summary>
        List<GpsPosition> GpsLocations
        {
            get;
        }


        /// <summary>
        /// Is the GPS supported in the device?
        /// </summary>
        /// <returns></returns>
        bool IsGpsSupported();

        void AcquireGpsConsent();

        /// <summary>
        /// Is the Barometer supposed in the device?
        /// </summary>
        /// <returns></returns>
        bool IsBarometerSupported();

        #endregion
    }
}

/*
 * Contract for a device scan that raises string updates and a timeout event, and returns an
 * IHeartRate by name.
 */
using System;

namespace BravoLia.Runner.Commons.Abstractions
{
    public interface IBLEEnumerator
    {
        bool StartDeviceScan();

        bool StopDeviceScan();

        event EventHandler<string> DeviceScanUpdate;

        event EventHandler DeviceScanTimeout;

        IHeartRate GetHeartRate(string name);
    }
}

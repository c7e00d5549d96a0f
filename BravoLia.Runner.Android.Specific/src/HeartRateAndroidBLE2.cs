/*
 * Scans for and reads Bluetooth LE heart-rate sensors through Plugin.BluetoothLE.
 * BLEEnumeratorAndroid2 runs a ten-second scan, reports each found device name through
 * DeviceScanUpdate, and hands out a HeartRateAndroidBLE2 for a chosen name. That reader's Start
 * scans for the device with that exact name, connects, and subscribes to heart-rate notifications.
 * Each accepted reading goes into a shared HeartRateData, and the battery level is read until it
 * has a value. A background loop restarts the connection when readings stop for more than 20
 * seconds, and a run counter lets Stop and that loop tell whether a newer Start has taken over.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.BluetoothLE;
using BravoLia.Runner.Commons.Abstractions;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;

namespace BravoLia.Runner.Android.Specific
{
    /// <summary>
    /// Each StartDeviceScan replaces both the device list and the cancellation source, so the
    /// fields always describe the latest scan.
    /// </summary>
    public class BLEEnumeratorAndroid2 : IBLEEnumerator
    {
        public event EventHandler<string>? DeviceScanUpdate;
        public event EventHandler? DeviceScanTimeout;
        private Guid SERVICE_HEARTRATE = Guid.Parse("0000180d-0000-1000-8000-00805f9b34fb");
        private Guid SERVICE_BATTERY = Guid.Parse("0000180f-0000-1000-8000-00805f9b34fb");
        private Guid CHARACTERISTIC_HEARTRATE = Guid.Parse("00002a37-0000-1000-8000-00805f9b34fb");
        private Guid CHARACTERISTIC_BATTERYLEVEL = Guid.Parse("00002a19-0000-1000-8000-00805f9b34fb");
        private List<IDevice> _devices = new List<IDevice>();
        /// <summary>
        /// Cancels the current scan subscription; a new source is created on every StartDeviceScan.
        /// </summary>
        private CancellationTokenSource cts = new CancellationTokenSource();


        /// <summary>
        /// Returns true at once; results arrive on the scan callback, and DeviceScanTimeout follows
        /// ten seconds later.
        /// </summary>
        public bool StartDeviceScan()
        {
            cts = new CancellationTokenSource();
            _devices = new List<IDevice>();
            try
            {
                CrossBleAdapter.Current.ScanForHeartRateSensors()
                .Subscribe(scanResult =>
                {
                    _devices.Add(scanResult.Device);
                    DeviceScanUpdate?.Invoke(this, scanResult.Device.Name);
                }, cts.Token);
            }
            catch (ArgumentException ex)
            {
            }
            // The timer captures this scan's own source, so it cancels its own scan even if a
            // newer one has started. Example: scans start at 0 s and 5 s. At 10 s the first is
            // canceled, but scanCts no longer equals cts, so no timeout event is raised. At 15 s
            // the second scan raises it.
            var scanCts = cts;
            Task.Delay(10000).ContinueWith(action =>
            {
                scanCts.Cancel();
                if (scanCts == cts)
                    DeviceScanTimeout?.Invoke(this, new EventArgs());
            });
            return true;
        }

        /// <summary>
        /// Cancels the current scan; the pending ten-second timer still raises DeviceScanTimeout
        /// because cts is unchanged.
        /// </summary>
        public bool StopDeviceScan()
        {
            cts.Cancel();
            return true;
        }

        /// <summary>
        /// Makes a new reader for the given name on each call; it does not use the devices gathered
        /// by the scan.
        /// </summary>
        public IHeartRate GetHeartRate(string name)
        {
            return new HeartRateAndroidBLE2(name);
        }
    }

    /// <summary>
    /// Start and Stop change the public run state, while _startInternal and _stopInternal manage
    /// the connection and are also called by the keepalive loop to reconnect.
    /// </summary>
    public class HeartRateAndroidBLE2 : IHeartRate
    {
        private Guid SERVICE_HEARTRATE = Guid.Parse("0000180d-0000-1000-8000-00805f9b34fb");
        private Guid SERVICE_BATTERY = Guid.Parse("0000180f-0000-1000-8000-00805f9b34fb");
        private Guid CHARACTERISTIC_HEARTRATE = Guid.Parse("00002a37-0000-1000-8000-00805f9b34fb");
        private Guid CHARACTERISTIC_BATTERYLEVEL = Guid.Parse("00002a19-0000-1000-8000-00805f9b34fb");
        private CancellationTokenSource cts = new CancellationTokenSource();
        private const int CONST_KEEPALIVE_SLEEPTIME_SECONDS = 20;

        private bool _isRunning = false;
        /// <summary>
        /// Incremented by each Start; Stop and the keepalive loop capture it to detect that a newer
        /// Start has happened.
        /// </summary>
        private int _runGeneration = 0;
        private string _deviceName = "";
        private IDevice _device;
        private IGattCharacteristic _hrCharacteristic;
        private IGattCharacteristic _batteryCharacteristic;
        /// <summary>
        /// Returned to callers by GetCurrentHeartRateValue and updated in place by _updateBpm;
        /// Start replaces it with a fresh object.
        /// </summary>
        private HeartRateData _lastValue = new HeartRateData();

        /// <summary>
        /// The scan callback connects only while the state is STATE_START_SCAN, so moving to any
        /// other state blocks further matches.
        /// </summary>
        enum State
        {
            STATE_STOP = 1,
            STATE_START_SCAN = 2,
            STATE_START_CONNECTED = 3,
            STATE_START_SUBSCRIBED = 4
        }
        State _state = State.STATE_STOP;

        public HeartRateAndroidBLE2(string deviceName)
        {
            _state = State.STATE_STOP;
            _deviceName = deviceName;
        }

        public HeartRateData GetCurrentHeartRateValue()
        {
            return _lastValue;
        }

        /// <summary>
        /// The generation is bumped before the keepalive loop starts, so the loop captures the new
        /// value and any loop from an earlier run sees a mismatch and ends.
        /// </summary>
        public bool Start()
        {
            _lastValue = new HeartRateData();
            _isRunning = true;
            _runGeneration++;
            _keepAliveService();
            _startInternal();
            return true;
        }

        public bool IsRunning => _isRunning;
        public string DeviceName => _deviceName;

        /// <summary>
        /// Returns to the caller at its first await. After the short delay, if Start ran meanwhile,
        /// it only cancels the source captured before the delay and leaves the new run going;
        /// otherwise it clears the running flag and tears the connection down.
        /// </summary>
        public async void Stop()
        {
            var generation = _runGeneration;
            var stopCts = cts;
            await Task.Delay(1);
            if (generation != _runGeneration)
            {
                stopCts.Cancel();
                return;
            }
            _isRunning = false;
            try
            {
                _stopInternal();
            }
            catch (Exception ex)
            {
                _log(ex.Message);
            }
        }

        private bool _startInternal()
        {
            // Every subscription below is tied to this source's token, so _stopInternal cancels
            // them all with one call.
            cts = new CancellationTokenSource();
            _state = State.STATE_START_SCAN;
            _logState();
            try
            {

                CrossBleAdapter.Current
                .Scan()
                .Subscribe(scanResult =>
                {
                    try
                    {
                        // The name must match exactly, and the state change below makes the first
                        // match win. The scan subscription keeps running but ignores later results
                        // until cts is canceled.
                        if (scanResult.Device.Name == _deviceName && _state == State.STATE_START_SCAN)
                        {
                            _state = State.STATE_START_CONNECTED;
                            _logState();

                            _device = scanResult.Device;
                            _device.Connect();
                            _state = State.STATE_START_SUBSCRIBED;
                            _logState();
                            // Watches the connected device's discovered characteristics and keeps
                            // the heart-rate and battery-level ones for later use.
                            scanResult.Device.WhenAnyCharacteristicDiscovered()
                            .Subscribe(anyObserver =>
                            {
                                try
                                {
                                    _log($"FOUND Characteristic: {anyObserver.Uuid.ToString()}");

                                    if (anyObserver.Uuid.Equals(CHARACTERISTIC_HEARTRATE))
                                    {
                                        _log($"HEARTRATE FOUND: {anyObserver.Uuid.ToString()}");
                                        _hrCharacteristic = anyObserver;
                                        anyObserver.RegisterAndNotify()
                                        .Subscribe(result =>
                                        {
                                            try
                                            {
                                                if (result != null && result.Data != null &&
                                                    result.Data.Count() > 1)
                                                {
                                                    // Bit 0 of the heart-rate measurement flags byte
                                                    // selects the value format. Clear means an 8-bit
                                                    // value in byte 1; set means a 16-bit little-endian
                                                    // value in bytes 1 and 2. Example: [0x00, 0x48]
                                                    // gives 72.
                                                    if ((result.Data[0] & 0x1) == 0)
                                                    {
                                                        var bpm = (byte)result.Data[1];
                                                        // Runs the update without awaiting it, so the
                                                        // notification callback returns at once; the log
                                                        // line below may run before the value is stored.
                                                        Task.Run(async () =>
                                                        {
                                                            await _updateBpm(bpm);
                                                        });
                                                        _log($"HEARTRATE VALUE1: {bpm}");
                                                    }
                                                    else if (result.Data.Count() > 2)
                                                    {
                                                        // Example: [0x01, 0x2C, 0x01] gives 0x2C | 0x100 =
                                                        // 300, which _updateBpm then rejects as out of
                                                        // range.
                                                        ushort bpm = (ushort)(result.Data[1] | (result.Data[2] << 8));
                                                        Task.Run(async () =>
                                                        {
                                                            await _updateBpm(bpm);
                                                        });
                                                        _log($"HEARTRATE VALUE2: {bpm}");
                                                    }
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                _log("anyObserver.WhenReadOrNotify.Subscribe: " + ex.Message);
                                            }
                                        }, cts.Token);
                                        
                                        anyObserver.EnableNotifications(false);

                                    }

                                    if (anyObserver.Uuid.Equals(CHARACTERISTIC_BATTERYLEVEL))
                                    {
                                        _batteryCharacteristic = anyObserver;
                                        _log($"BATTERY Level FOUND!");
                                    }
                                }
                                catch (Exception ex)
                                {
                                    _log("scanResult.Device.WhenAnyCharacteristicDiscovered().Subscribe: " + ex.Message);
                                }
                            }, cts.Token);
                        }
                    }
                    catch (Exception ex)
                    {
                        _log("CrossBleAdapter.Current.Scan().Subscribe: " + ex.Message);
                    }
                }, cts.Token);

            }
            catch (Exception ex)
            {
                _log("_startInternal: " + ex.Message);
            }
            return true;
        }

        /// <summary>
        /// Accepts only values from 1 to 299; any other value leaves _lastValue unchanged. Returns
        /// true in every case, including when an exception is logged.
        /// </summary>
        private async Task<bool> _updateBpm(UInt16 hrValue)
        {
            try
            {
                if (hrValue > 0 && hrValue < 300)
                {
                    _lastValue.Timestamp = DateTime.Now;
                    // The battery timestamp is refreshed on each accepted reading, even though the
                    // battery level itself is read only while unset.
                    _lastValue.TimestampBatteryLevel = DateTime.Now;
                    _lastValue.Value = (int)hrValue;

                    // A successful read sets the level and stops further reads for this
                    // HeartRateData. A failed or empty read leaves it null, so it is retried on
                    // the next reading.
                    if ((_batteryCharacteristic != null) && (_lastValue.BatteryLevel == null))
                    {
                        var battValue = await _batteryCharacteristic.Read();
                        if ((battValue != null) && (battValue.Data != null) && (battValue.Data.Count() > 0))
                        {
                            _lastValue.BatteryLevel = (int)battValue.Data[0];
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log($"_updateBpm: {ex.Message}");
            }
            return true;
        }

        /// <summary>
        /// Tears down the connection without touching _isRunning, so the keepalive loop can call it
        /// and later reconnect.
        /// </summary>
        private bool _stopInternal()
        {
            // Set first so a scan callback still in flight no longer matches and connects.
            _state = State.STATE_STOP;
            _log("Stop");
            try
            {
                _batteryCharacteristic = null;
                cts.Cancel();
                if ((_hrCharacteristic != null) && (_hrCharacteristic.IsNotifying))
                {
                    _hrCharacteristic?.DisableNotifications();
                    _hrCharacteristic = null;
                }
                _device?.CancelConnection();
                _device = null;
            }
            catch (Exception ex)
            {
                _log("_stopInternal: " + ex.Message);
            }
            return true;
        }

        /// <summary>
        /// Starts a background loop tied to the current generation; every 20 seconds it checks how
        /// old the last reading is.
        /// </summary>
        private void _keepAliveService()
        {
            var generation = _runGeneration;
            Task.Run(async () =>
            {
                // The loop ends only after Stop clears _isRunning or a later Start replaces it, and
                // it may sleep up to three 20 s delays first.
                while (IsRunning && generation == _runGeneration)
                {
                    _log("BT KeepaliveService - LOOP");
                    await Task.Delay(CONST_KEEPALIVE_SLEEPTIME_SECONDS * 1000);
                    if (_lastValue != null && IsRunning && generation == _runGeneration)
                    {
                        // Example: if the last reading was 25 s ago, 25 > 20, so the connection is
                        // stopped. The loop then waits 20 s, starts a new scan, and waits another
                        // 20 s before checking again.
                        if ((DateTime.Now - _lastValue.Timestamp).TotalSeconds > CONST_KEEPALIVE_SLEEPTIME_SECONDS)
                        {
                            _log("BT KeepaliveService - TIMEOUT REACHED - RESTART BT Connection");
                            try
                            {
                                _log("BT KeepaliveService - STOPPING");
                                _stopInternal();
                                await Task.Delay(CONST_KEEPALIVE_SLEEPTIME_SECONDS * 1000);
                                // Ends the restart if Stop or a newer Start happened during the
                                // wait, so a stopped or replaced run is not reconnected.
                                if (!IsRunning || generation != _runGeneration)
                                    break;
                                _log("BT KeepaliveService - STARTING");
                                _startInternal();
                                await Task.Delay(CONST_KEEPALIVE_SLEEPTIME_SECONDS * 1000);
                                _log("BT KeepaliveService - DONE");
                            }
                            catch (Exception ex)
                            {
                                _log("BT KeepaliveService " + ex.Message);
                            }
                        }
                    }
                }
                _log("Heartbeat - END");
            });
        }
        void _log(string value)
        {
        }

        /// <summary>
        /// Called after each state transition so the new state is logged.
        /// </summary>
        void _logState()
        {
            string logString = $"STATE set to {_state}";
            _log(logString);
        }
    }
}

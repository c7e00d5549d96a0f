// Stand-in for Plugin.BluetoothLE (ACR 6.x shape) as 005's heart-rate classes use it, on System.Reactive. The radio
// is driven from outside: a host or test feeds the devices in range (CrossBleAdapter.Current.Feed, until the result
// is disposed), each with its characteristics; a characteristic delivers the notifications fed to it (Notify) and reads its fed Value.
// Connections and notification switches are recorded on the device and characteristic.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace Plugin.BluetoothLE
{
    public interface IDevice
    {
        string Name { get; }
        void Connect();
        void CancelConnection();
        IObservable<IGattCharacteristic> WhenAnyCharacteristicDiscovered();
    }

    public interface IGattCharacteristic
    {
        Guid Uuid { get; }
        bool IsNotifying { get; }
        IObservable<CharacteristicGattResult> RegisterAndNotify();
        void EnableNotifications(bool useIndicationIfAvailable = false);
        void DisableNotifications();
        IObservable<CharacteristicGattResult> Read();
    }

    public class CharacteristicGattResult
    {
        public CharacteristicGattResult(byte[] data) { Data = data; }

        public byte[] Data { get; }
    }

    public class ScanResult
    {
        public ScanResult(IDevice device) { Device = device; }

        public IDevice Device { get; }
    }

    public class Device : IDevice
    {
        private readonly GattCharacteristic[] _characteristics;

        public Device(string name, params GattCharacteristic[] characteristics)
        {
            Name = name;
            _characteristics = characteristics;
        }

        public string Name { get; }
        public bool IsConnected { get; private set; }
        public IEnumerable<Guid> Services => _characteristics.Select(c => c.ServiceUuid).Distinct();

        public void Connect() { IsConnected = true; }
        public void CancelConnection() { IsConnected = false; }
        public IObservable<IGattCharacteristic> WhenAnyCharacteristicDiscovered() => _characteristics.ToObservable();
    }

    public class GattCharacteristic : IGattCharacteristic
    {
        private readonly Subject<CharacteristicGattResult> _notifications = new Subject<CharacteristicGattResult>();

        public GattCharacteristic(Guid serviceUuid, Guid uuid)
        {
            ServiceUuid = serviceUuid;
            Uuid = uuid;
        }

        public Guid ServiceUuid { get; }
        public Guid Uuid { get; }
        public bool IsNotifying { get; private set; }

        /// <summary>The value a read answers.</summary>
        public byte[] Value { get; set; }

        /// <summary>The sensor sends a notification; only subscribers of RegisterAndNotify get it.</summary>
        public void Notify(byte[] data) => _notifications.OnNext(new CharacteristicGattResult(data));

        /// <summary>Notifications are on once the subscriber is there to get them.</summary>
        public IObservable<CharacteristicGattResult> RegisterAndNotify() => Observable.Create<CharacteristicGattResult>(observer =>
        {
            var subscription = _notifications.Subscribe(observer);
            IsNotifying = true;
            return subscription;
        });

        public void EnableNotifications(bool useIndicationIfAvailable = false) { IsNotifying = true; }
        public void DisableNotifications() { IsNotifying = false; }
        public IObservable<CharacteristicGattResult> Read() => Observable.Return(new CharacteristicGattResult(Value));
    }

    public class Adapter
    {
        private static readonly Guid HeartRateService = Guid.Parse("0000180d-0000-1000-8000-00805f9b34fb");
        private readonly ReplaySubject<ScanResult> _fed = new ReplaySubject<ScanResult>();
        private readonly HashSet<ScanResult> _gone = new HashSet<ScanResult>();

        /// <summary>The host's hook: the device comes in range and advertises until the result is disposed.</summary>
        public IDisposable Feed(Device device)
        {
            var result = new ScanResult(device);
            _fed.OnNext(result);
            return Disposable.Create(() => { lock (_gone) _gone.Add(result); });
        }

        /// <summary>The devices in range, each reported as a radio reports it: on its own thread, once the scan has begun.</summary>
        public IObservable<ScanResult> Scan() => _fed.Where(r => { lock (_gone) return !_gone.Contains(r); }).ObserveOn(TaskPoolScheduler.Default);

        public IObservable<ScanResult> ScanForHeartRateSensors() =>
            Scan().Where(r => ((Device)r.Device).Services.Contains(HeartRateService));
    }

    public static class CrossBleAdapter
    {
        public static Adapter Current { get; } = new Adapter();
    }
}

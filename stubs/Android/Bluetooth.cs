// Stand-in for Android's Bluetooth LE (Android.Bluetooth, Android.Bluetooth.LE): the adapter finds and connects to the RemotePeripherals the host adds; callbacks come on a worker thread, as on Android.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Android.Bluetooth.LE;
using Android.Content;
using Java.Util;

namespace Android.Bluetooth
{
    // A remote LE peripheral the stand-in adapter finds and connects to (the simulated drone is one).
    public abstract class RemotePeripheral
    {
        public abstract string Name { get; }
        public virtual int Rssi => -55;
        public abstract string ServiceUuid { get; }        // e.g. "0000ffe0-0000-1000-8000-00805f9b34fb"
        public abstract string CharacteristicUuid { get; } // e.g. "0000ffe1-0000-1000-8000-00805f9b34fb"
        public abstract void Connected(Action<byte[]> notify); // the app connected; call notify(bytes) to send a notification on the characteristic
        public abstract void Written(byte[] value);            // the app wrote to the characteristic
        public abstract void Disconnected();
    }

    // Runs callbacks one at a time, in the order they fall due, never on the caller's thread.
    sealed class CallbackQueue
    {
        Task tail = Task.CompletedTask;

        public void Post(Action action, int delayMs = 0)
        {
            if (delayMs > 0) { Task.Delay(delayMs).ContinueWith(_ => Post(action)); return; }
            lock (this)
                tail = tail.ContinueWith(_ =>
                {
                    try { action(); }
                    catch (Exception e) { Console.WriteLine(e); }
                }, TaskScheduler.Default);
        }
    }

    public enum GattStatus { Success = 0, Failure = 257 }
    public enum ProfileState { Disconnected = 0, Connecting = 1, Connected = 2, Disconnecting = 3 }
    public enum GattWriteType { NoResponse = 1, Default = 2, Signed = 4 }
    public enum GattConnectionPriority { Balanced = 0, High = 1, LowPower = 2 }

    public sealed class BluetoothAdapter : Java.Lang.Object
    {
        static readonly ConditionalWeakTable<RemotePeripheral, BluetoothDevice> devices = new ConditionalWeakTable<RemotePeripheral, BluetoothDevice>();
        static int addresses;

        BluetoothAdapter() { }
        public static List<RemotePeripheral> Peripherals { get; } = new List<RemotePeripheral>();
        public static BluetoothAdapter DefaultAdapter { get; } = new BluetoothAdapter();
        /// <summary>
        /// Always true here. On Android, IsEnabled reports whether Bluetooth is switched on, and it
        /// is false while Bluetooth is off.
        /// </summary>
        public bool IsEnabled => true;
        public BluetoothLeScanner BluetoothLeScanner { get; } = new BluetoothLeScanner();

        internal static BluetoothDevice[] Devices()
        {
            lock (Peripherals)
                return Peripherals.Select(p => devices.GetValue(p, q => new BluetoothDevice(q, $"00:1A:7D:DA:71:{Interlocked.Increment(ref addresses):X2}"))).ToArray();
        }
    }

    public sealed class BluetoothDevice : Java.Lang.Object
    {
        internal readonly RemotePeripheral Peripheral;
        internal BluetoothDevice(RemotePeripheral peripheral, string address) { Peripheral = peripheral; Address = address; }
        public string Name => Peripheral.Name;
        public string Address { get; }
        /// <summary>
        /// Context and autoConnect are ignored: every call connects about 50 ms later and always
        /// succeeds. On Android, autoConnect true waits until the device is available, and a direct
        /// connection can fail or time out.
        /// </summary>
        public BluetoothGatt ConnectGatt(Context context, bool autoConnect, BluetoothGattCallback callback) => new BluetoothGatt(this, callback);
    }

    public sealed class BluetoothGatt : Java.Lang.Object
    {
        enum State { Connecting, Connected, Disconnected }

        // As on Android, an app's connections to one device share its link, and each gets the notifications it set up.
        static readonly Dictionary<RemotePeripheral, List<BluetoothGatt>> links = new Dictionary<RemotePeripheral, List<BluetoothGatt>>();

        readonly CallbackQueue queue = new CallbackQueue();
        readonly BluetoothGattCallback callback;
        readonly RemotePeripheral peripheral;
        readonly List<BluetoothGattService> services = new List<BluetoothGattService>();
        State state = State.Connecting;
        bool closed;

        internal BluetoothGatt(BluetoothDevice device, BluetoothGattCallback callback)
        {
            Device = device;
            this.callback = callback;
            peripheral = device.Peripheral;
            queue.Post(() =>
            {
                lock (this) { if (state != State.Connecting) return; state = State.Connected; }
                List<BluetoothGatt> link;
                bool first;
                lock (links)
                {
                    if (!links.TryGetValue(peripheral, out link)) links[peripheral] = link = new List<BluetoothGatt>();
                    link.Add(this);
                    first = link.Count == 1;
                }
                if (first)
                    peripheral.Connected(value => { BluetoothGatt[] gatts; lock (links) gatts = link.ToArray(); foreach (var gatt in gatts) gatt.Notify(value); });
                Callback(c => c.OnConnectionStateChange(this, GattStatus.Success, ProfileState.Connected));
            }, 50);
        }

        public BluetoothDevice Device { get; }
        bool IsConnected { get { lock (this) return state == State.Connected; } }

        // After Close the app gets no more callbacks, as on Android.
        void Callback(Action<BluetoothGattCallback> call)
        {
            lock (this) if (closed) return;
            call(callback);
        }

        void Notify(byte[] value)
        {
            if (value == null) return;
            var copy = (byte[])value.Clone();
            queue.Post(() =>
            {
                BluetoothGattCharacteristic characteristic;
                lock (services) characteristic = services.FirstOrDefault()?.Characteristics[0];
                if (IsConnected && characteristic != null)
                    characteristic.Notified(copy, () => Callback(c => c.OnCharacteristicChanged(this, characteristic)));
            });
        }

        public bool DiscoverServices()
        {
            if (!IsConnected) return false;
            queue.Post(() =>
            {
                // Discovery always yields just one service with one characteristic, built from the
                // peripheral's UUIDs. Android reports every service the device exposes, along with
                // their descriptors.
                lock (services)
                    if (services.Count == 0)
                        services.Add(new BluetoothGattService(UUID.FromString(peripheral.ServiceUuid),
                            new BluetoothGattCharacteristic(UUID.FromString(peripheral.CharacteristicUuid))));
                Callback(c => c.OnServicesDiscovered(this, GattStatus.Success));
            });
            return true;
        }

        public IList<BluetoothGattService> Services { get { lock (services) return services.ToList(); } }
        public BluetoothGattService GetService(UUID uuid) { lock (services) return services.FirstOrDefault(s => s.Uuid.Equals(uuid)); }
        /// <summary>
        /// Nothing is registered and enable is ignored. Once services are discovered, notifications
        /// reach every connection to the peripheral whether or not this was called. On Android,
        /// this call switches local delivery for the characteristic on or off.
        /// </summary>
        public bool SetCharacteristicNotification(BluetoothGattCharacteristic characteristic, bool enable) => characteristic != null;
        /// <summary>
        /// Changes nothing; it only reports whether the connection is up.
        /// </summary>
        public bool RequestConnectionPriority(GattConnectionPriority connectionPriority) => IsConnected;

        /// <summary>
        /// Writes here queue behind each other, WriteType is ignored, and each write reports
        /// Success. Android allows one outstanding GATT operation per connection and returns false
        /// for a write made before the previous callback arrives.
        /// </summary>
        public bool WriteCharacteristic(BluetoothGattCharacteristic characteristic)
        {
            var value = characteristic?.GetValue();
            if (!IsConnected || value == null) return false;
            value = (byte[])value.Clone();
            queue.Post(() =>
            {
                if (!IsConnected) return;
                peripheral.Written(value);
                Callback(c => c.OnCharacteristicWrite(this, characteristic, GattStatus.Success));
            });
            return true;
        }

        public bool ReadRemoteRssi()
        {
            if (!IsConnected) return false;
            // The RSSI is the peripheral's fixed value, not a measurement.
            queue.Post(() => Callback(c => c.OnReadRemoteRssi(this, peripheral.Rssi, GattStatus.Success)));
            return true;
        }

        public void Disconnect()
        {
            bool wasConnected;
            lock (this)
            {
                if (state == State.Disconnected) return;
                wasConnected = state == State.Connected;
                state = State.Disconnected;
            }
            queue.Post(() =>
            {
                bool last = false;
                if (wasConnected) lock (links) last = links[peripheral].Remove(this) && links[peripheral].Count == 0;
                if (last) peripheral.Disconnected();
                Callback(c => c.OnConnectionStateChange(this, GattStatus.Success, ProfileState.Disconnected));
            });
        }

        public void Close()
        {
            lock (this) closed = true;
            Disconnect();
        }
    }

    public sealed class BluetoothGattService : Java.Lang.Object
    {
        internal BluetoothGattService(UUID uuid, BluetoothGattCharacteristic characteristic)
        {
            Uuid = uuid;
            Characteristics = new[] { characteristic };
        }
        public UUID Uuid { get; }
        public IList<BluetoothGattCharacteristic> Characteristics { get; }
        public BluetoothGattCharacteristic GetCharacteristic(UUID uuid) => Characteristics.FirstOrDefault(c => c.Uuid.Equals(uuid));
    }

    public sealed class BluetoothGattCharacteristic : Java.Lang.Object
    {
        // While a notification's callback runs, GetValue on that thread gives the notified bytes,
        // even if the app sets the (shared) value for a write meanwhile.
        [ThreadStatic] static BluetoothGattCharacteristic notifying;
        [ThreadStatic] static byte[] notified;
        byte[] value;

        internal BluetoothGattCharacteristic(UUID uuid) { Uuid = uuid; }
        public UUID Uuid { get; }
        public GattWriteType WriteType { get; set; } = GattWriteType.Default;
        public bool SetValue(byte[] value) { lock (this) this.value = value; return true; }
        public byte[] GetValue() { if (notifying == this) return notified; lock (this) return value; }

        internal void Notified(byte[] bytes, Action callback)
        {
            SetValue(bytes);
            notifying = this;
            notified = bytes;
            try { callback(); }
            finally { notifying = null; notified = null; }
        }
    }

    public abstract class BluetoothGattCallback : Java.Lang.Object
    {
        public virtual void OnConnectionStateChange(BluetoothGatt gatt, GattStatus status, ProfileState newState) { }
        public virtual void OnServicesDiscovered(BluetoothGatt gatt, GattStatus status) { }
        public virtual void OnCharacteristicChanged(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic) { }
        public virtual void OnCharacteristicWrite(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, GattStatus status) { }
        public virtual void OnReadRemoteRssi(BluetoothGatt gatt, int rssi, GattStatus status) { }
    }
}

namespace Android.Bluetooth.LE
{
    public enum ScanMode { LowPower = 0, Balanced = 1, LowLatency = 2 }
    public enum ScanCallbackType { AllMatches = 1, FirstMatch = 2, MatchLost = 4 }
    public enum ScanFailure { AlreadyStarted = 1, ApplicationRegistrationFailed = 2, InternalError = 3, FeatureUnsupported = 4 }

    public sealed class ScanSettings : Java.Lang.Object
    {
        public ScanMode ScanMode { get; private set; }

        public sealed class Builder : Java.Lang.Object
        {
            ScanMode mode;
            public Builder SetScanMode(ScanMode scanMode) { mode = scanMode; return this; }
            public ScanSettings Build() => new ScanSettings { ScanMode = mode };
        }
    }

    public sealed class ScanResult : Java.Lang.Object
    {
        internal ScanResult(BluetoothDevice device, int rssi) { Device = device; Rssi = rssi; }
        public BluetoothDevice Device { get; }
        public int Rssi { get; }
    }

    public abstract class ScanCallback : Java.Lang.Object
    {
        public virtual void OnScanResult(ScanCallbackType callbackType, ScanResult result) { }
        public virtual void OnScanFailed(ScanFailure errorCode) { }
    }

    // While scanning, each peripheral is reported ~100 ms after StartScan and then every 300 ms.
    public sealed class BluetoothLeScanner : Java.Lang.Object
    {
        readonly CallbackQueue queue = new CallbackQueue();
        readonly Dictionary<ScanCallback, Timer> scans = new Dictionary<ScanCallback, Timer>();

        internal BluetoothLeScanner() { }

        public void StartScan(ScanCallback callback)
        {
            lock (scans)
            {
                if (scans.ContainsKey(callback)) { queue.Post(() => callback.OnScanFailed(ScanFailure.AlreadyStarted)); return; }
                scans[callback] = new Timer(_ => Report(callback), null, 100, 300);
            }
        }

        public void StopScan(ScanCallback callback)
        {
            lock (scans) if (scans.Remove(callback, out var timer)) timer.Dispose();
        }

        bool Scanning(ScanCallback callback) { lock (scans) return scans.ContainsKey(callback); }

        void Report(ScanCallback callback)
        {
            foreach (var device in BluetoothAdapter.Devices())
                queue.Post(() =>
                {
                    if (Scanning(callback)) callback.OnScanResult(ScanCallbackType.AllMatches, new ScanResult(device, device.Peripheral.Rssi));
                });
        }
    }
}

/*
 * Abstract base for a Bluetooth Low Energy link. Subclasses implement scanning, connecting,
 * signal-strength updates, data writes and the bootloader transfer. The base keeps the shared
 * service and characteristic identifiers, the list of discovered device names, a scan timeout and
 * the connection flag. Incoming notifications reach listeners through the NotificationReceived
 * delegate.
 */
using System;
using System.Collections.Generic;

namespace WelmeZo
{
	public abstract class BluetoothLE
	{
		public Bootloader Bootloader;

        protected readonly Guid ServiceGuid1 = Guid.Parse("0000ffe0-0000-1000-8000-00805f9b34fb");
        protected readonly Guid ReadCharacteristicGuid1 = Guid.Parse("0000ffe1-0000-1000-8000-00805f9b34fb");
        /// <summary>
        /// Holds the same value as the read characteristic, so the read and write identifiers name
        /// one characteristic.
        /// </summary>
        protected readonly Guid WriteCharacteristicGuid1 = Guid.Parse("0000ffe1-0000-1000-8000-00805f9b34fb");

        protected readonly string ServiceUUID = "0000ffe0-0000-1000-8000-00805f9b34fb";
        protected readonly string ReadCharacteristicUUID = "0000ffe1-0000-1000-8000-00805f9b34fb";
        protected readonly string WriteCharacteristicUUID = "0000ffe1-0000-1000-8000-00805f9b34fb";

        public List<String> DiscoveredDevices { get; } = new List<string>();

        protected readonly int ScanTimeout = 2000;

        public bool Connected { get; protected set; }

        public abstract bool IsOn { get; }

	    public abstract bool IsScanning { get; }

		public abstract void StartScanning();
		public abstract void StopScanning();

		/// <summary>
		/// This is a public delegate field rather than an event, so any caller can replace or
		/// invoke it.
		/// </summary>
		public EventHandler<NotificationReceivedEventArgs> NotificationReceived;

		public abstract void CheckBluetoothStat();

		public abstract void ConnectDevice(String deviceName);
		public abstract void DisconnectDevice();
		public abstract void SuspendConnect();

		public abstract void UpdateRSSI();

		public abstract void WriteData(byte[] data);

	    public abstract void SendNextBootloaderData();

	    protected abstract void ProcessBootloaderResponse(byte[] data);

		public abstract bool ConnectByRange();
	}
}

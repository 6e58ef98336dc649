/*
 * Forward the Android scanner's and GATT connection's callbacks to one Bluetooth_Android_Native
 * instance, which does all the handling; the callbacks keep no state of their own.
 */
using Android.Bluetooth;
using Android.Bluetooth.LE;

namespace WelmeZo.Droid
{
    // Hands the scanner's results to Bluetooth_Android_Native.
    public class Bluetooth_Android_Native_ScanCallback : ScanCallback
    {
        readonly Bluetooth_Android_Native Owner;

        public Bluetooth_Android_Native_ScanCallback(Bluetooth_Android_Native owner)
        {
            Owner = owner;
        }

        public override void OnScanResult(ScanCallbackType callbackType, ScanResult result)
        {
            // Every scan result is handed over, whatever its callback type.
            Owner.HandleDeviceDiscovered(result);
        }
    }

    // Hands the drone connection's events to Bluetooth_Android_Native.
    public class Bluetooth_Android_Native_GattCallback : BluetoothGattCallback
    {
        readonly Bluetooth_Android_Native Owner;

        public Bluetooth_Android_Native_GattCallback(Bluetooth_Android_Native owner)
        {
            Owner = owner;
        }

        public override void OnConnectionStateChange(BluetoothGatt gatt, GattStatus status, ProfileState newState)
        {
            // Only the connected and disconnected states are passed on; the status code and any
            // state in between are ignored.
            if (newState == ProfileState.Connected)
                Owner.DeviceConnectedEvent();
            else if (newState == ProfileState.Disconnected)
                Owner.ConnectionSevered();
        }

        public override void OnServicesDiscovered(BluetoothGatt gatt, GattStatus status)
        {
            // Service discovery is passed on whatever its status.
            Owner.HandleServiceDiscovered(gatt);
        }

        public override void OnCharacteristicChanged(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic)
        {
            Owner.HandleNotificationReceived(characteristic);
        }

        public override void OnCharacteristicWrite(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, GattStatus status)
        {
            // While a firmware update runs, each write acknowledgement goes to the bootloading
            // handler instead of the ordinary one.
            if (Owner.Bootloader != null && Owner.Bootloader.BootloadingInProgress)
                Owner.HandleBootloadingWrite();
            else
                Owner.HandleCharacteristicWrite();
        }

        public override void OnReadRemoteRssi(BluetoothGatt gatt, int rssi, GattStatus status)
        {
            Owner.HandleReadRSSI(rssi);
        }
    }
}

namespace WelmeZo
{
    // Holds the drone's Bluetooth adapter and the message layer that talks to the drone through it.
    public static class App
    {
        public static BluetoothLE BluetoothLE { get; set; }
        public static BLEMessages BLEMessage { get; set; }

        public static void SetAdapter(BluetoothLE adapter)
        {
            BluetoothLE = adapter;
            // Each new adapter gets its own BLEMessages, replacing the previous message layer.
            BLEMessage = new BLEMessages(adapter);
        }

        public static void SuspendAdapter()
        {
            BluetoothLE?.SuspendConnect();
        }

        public static void UnsetAdapter()
        {
            // Stops scanning and drops the adapter; BLEMessage keeps its last value.
            BluetoothLE?.StopScanning();
            BluetoothLE = null;
        }
    }
}

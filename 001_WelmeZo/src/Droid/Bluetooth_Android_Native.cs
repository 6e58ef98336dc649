/*
 * Android Bluetooth LE link to a drone, built on the shared BluetoothLE base. A scan records each
 * named device with its latest RSSI and connects by itself to the player's saved drone. After the
 * GATT connects, service discovery finds the service and its read and write characteristics, and
 * only then is the link marked connected. Outgoing messages go through a locked queue and are sent
 * one write at a time, with a separate queue for bootloader data. Incoming notifications go either
 * to subscribers or to the bootloader, and scanner and GATT calls are posted to the UI thread
 * through the activity.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Android.Bluetooth;
using Android.Content;
using WelmeZo.Localization.Resx;
using WelmeZo;
using System.Diagnostics;
using Android.Bluetooth.LE;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Timers;

namespace WelmeZo.Droid
{
    public class Bluetooth_Android_Native : BluetoothLE
    {
        /// <summary>
        /// May be null, which IsOn reports as off.
        /// </summary>
        BluetoothAdapter Adapter;
        Bluetooth_Android_Native_ScanCallback ScanCallback;
        Bluetooth_Android_Native_GattCallback GattCallback;

        /// <summary>
        /// Holds the device objects that ConnectDevice matches by name. A device is added only
        /// together with its name in DiscoveredDevices, so each entry has a non-blank name.
        /// </summary>
        List<BluetoothDevice> DiscoveredDeviceList = new List<BluetoothDevice>();
        /// <summary>
        /// Keeps the last RSSI seen per name, overwritten on every advertisement. Neither
        /// StartScanning nor ConnectionSevered clears it.
        /// </summary>
        Dictionary<string, int> DiscoveredDeviceRssi = new Dictionary<string, int>();
        /// <summary>
        /// Threshold for ConnectByRange in dBm: a device at -55 qualifies, one at -70 does not.
        /// </summary>
        const int InRangeRssi = -60;
        /// <summary>
        /// The GATT handles from connect and discovery below are all released and nulled by
        /// ConnectionSevered.
        /// </summary>
        BluetoothGatt GattConnection;
        BluetoothGattService Service;
        BluetoothGattCharacteristic ReadCharacteristic;
        BluetoothGattCharacteristic WriteCharacteristic;

        Android.Content.Context AppContext;
        Android.App.Activity AppActivity;

        System.Timers.Timer InitialDataTimer;

        bool _isScanning = false;
        /// <summary>
        /// Connecting guards both ConnectDevice and HandleServiceDiscovered. Sending stays true
        /// while a queued write is outstanding, and SendingBL does the same for the bootloader
        /// queue.
        /// </summary>
        bool Connecting = false;
        bool Sending = false;
        bool SendingBL = false;

        /// <summary>
        /// Restarted on connect and on every notification. HandleCharacteristicWrite shows the
        /// connection-lost indicator once this passes 2000 ms.
        /// </summary>
        Stopwatch ConnectionLostStopwatch = new Stopwatch();
        /// <summary>
        /// Time since the current write started. WriteData treats more than 200 ms as a stalled
        /// write.
        /// </summary>
        Stopwatch WritingCallbackStopwatch = new Stopwatch();
        Queue<byte[]> SendingQueue = new Queue<byte[]>();
        Queue<byte[]> BootloadingQueue = new Queue<byte[]>();

        public Bluetooth_Android_Native(BluetoothAdapter adapter, Android.Content.Context context, Android.App.Activity activity)
        {
            this.Adapter = adapter;
            ScanCallback = new Bluetooth_Android_Native_ScanCallback(this);
            GattCallback = new Bluetooth_Android_Native_GattCallback(this);
            this.AppContext = context;
            this.AppActivity = activity;

            // One-shot timer: 1.5 s after a successful connect, it sends the initial data once.
            InitialDataTimer = new System.Timers.Timer(1500);
            InitialDataTimer.AutoReset = false;
            InitialDataTimer.Elapsed += (sender, e) =>
            {
                App.BLEMessage.SendInitialData();
            };
        }

        public override bool IsOn
        {
            get
            {
                if (Adapter == null)
                    return false;
                else
                    return Adapter.IsEnabled;
            }
        }

        public override bool IsScanning
        {
            get
            {
                return _isScanning;
            }
        }

        public override void StartScanning()
        {
            try
            {
                // The lists are emptied before the scanning check, so a call during a scan clears
                // the results while that scan goes on.
                DiscoveredDeviceList.Clear();
                DiscoveredDevices.Clear();

                if (!IsScanning)
                {
                    // The flag is set before the UI-thread dispatch, so a second call made before
                    // the scan starts is already turned away.
                    _isScanning = true;

                    var scanSettingsBuilder = new ScanSettings.Builder();
                    scanSettingsBuilder.SetScanMode(Android.Bluetooth.LE.ScanMode.LowLatency);

                    AppActivity.RunOnUiThread(async () =>
                   {
                       try
                       {
                           if (Adapter.BluetoothLeScanner != null)
                           {
                               Adapter.BluetoothLeScanner.StartScan(ScanCallback);
                               // The scan ends by itself after the base class's ScanTimeout.
                               await Task.Delay(ScanTimeout);
                               StopScanning();
                           }
                       }
                       catch (Exception ex)
                       {
                           Console.WriteLine(ex);
                       }
                   });
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        public override void StopScanning()
        {
            try
            {
                // Every path below clears _isScanning, even on an exception, so a later
                // StartScanning can run.
                AppActivity.RunOnUiThread(() =>
                {
                    try
                    {
                        if (Adapter.BluetoothLeScanner != null)
                        {
                            _isScanning = false;
                            Adapter.BluetoothLeScanner.StopScan(ScanCallback);
                        }
                        else
                        {
                            _isScanning = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        _isScanning = false;
                        Console.WriteLine(ex);
                    }
                });
            }
            catch (Exception ex)
            {
                _isScanning = false;
                Console.WriteLine(ex);
            }
        }

        public override void CheckBluetoothStat()
        {
            // Restarts scanning only while the link is neither connected nor connecting.
            if (!Connected && !Connecting)
                StartScanning();
        }


        public override void ConnectDevice(string deviceName)
        {
            try
            {
                StopScanning();

                // Only the first device whose name matches is used, and only when no GATT object
                // exists and no connect is in progress. An unknown name does nothing.
                foreach (var item in DiscoveredDeviceList)
                    if (deviceName.Equals(item.Name) && GattConnection == null && Connecting == false)
                    {
                        AppActivity.RunOnUiThread(() =>
                        {
                            Connecting = true;
                            try
                            {
                                // autoConnect is false, and connection events go to GattCallback.
                                GattConnection = item.ConnectGatt(Android.App.Application.Context, false, GattCallback);
                                ConnectingIndicator.GenerateMessageIndicator();
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine(ex);
                            }
                        });
                        return;
                    }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Waits 1 s, then requests service discovery, but only if a connect is still pending with
        /// a GATT object. HandleServiceDiscovered then reads the services that were found.
        /// </summary>
        public async void DeviceConnectedEvent()
        {
            await Task.Delay(1000);
            try
            {
                if (GattConnection != null && Connecting == true)
                {
                    AppActivity.RunOnUiThread(() =>
                    {
                        bool success = GattConnection.DiscoverServices();
                    });
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }


        /// <summary>
        /// Records the device, then connects to it when nothing is connected or connecting, no
        /// drone search is running, and its name equals the player's saved drone.
        /// </summary>
        public void HandleDeviceDiscovered(ScanResult result)
        {
            try
            {
                // Devices with a blank name are neither recorded nor connected to.
                if (!String.IsNullOrWhiteSpace(result.Device.Name))
                    DiscoveredDeviceRssi[result.Device.Name] = result.Rssi;

                if (!String.IsNullOrWhiteSpace(result.Device.Name) && !DiscoveredDevices.Contains(result.Device.Name))
                {
                    DiscoveredDevices.Add(result.Device.Name);
                    DiscoveredDeviceList.Add(result.Device);
                }

                if (!Connected && !Connecting && !GlobalVariables.IsSearchingForDrone && GlobalVariables.CurrentPlayer != null && !String.IsNullOrWhiteSpace(GlobalVariables.CurrentPlayer.Drone))
                {
                    if (result.Device.Name != null)
                    {
                        if (result.Device.Name.Equals(GlobalVariables.CurrentPlayer.Drone))
                        {
                            StopScanning();
                            ConnectDevice(result.Device.Name);
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Acts only during a connect and only while no service is held. It takes the service
        /// matching ServiceUUID and its two characteristics, and turns on notifications for the
        /// read one.
        /// </summary>
        public void HandleServiceDiscovered(BluetoothGatt gatt)
        {
            try
            {
                if (Connecting)
                {
                    if (Service == null)
                    {
                        foreach (var item in gatt.Services)
                        {
                            if (item.Uuid.Equals(Java.Util.UUID.FromString(ServiceUUID)))
                            {
                                Service = gatt.GetService(item.Uuid);
                                break;
                            }
                        }

                        if (Service != null)
                        {
                            WriteCharacteristic = Service.GetCharacteristic(Java.Util.UUID.FromString(WriteCharacteristicUUID));
                            ReadCharacteristic = Service.GetCharacteristic(Java.Util.UUID.FromString(ReadCharacteristicUUID));

                            GattConnection.SetCharacteristicNotification(ReadCharacteristic, true);
                        }

                        // Cleared so that the first WriteData after connecting starts a write at
                        // once.
                        Sending = false;

                        // Connected is set only when the service and both characteristics were
                        // found. Otherwise the connection is torn down through ConnectionSevered.
                        if (Service != null && WriteCharacteristic != null && ReadCharacteristic != null)
                        {
                            Connected = true;

                            // Asks for high connection priority, schedules the initial data 1.5 s
                            // later and starts the connection-lost clock.
                            GattConnection.RequestConnectionPriority(GattConnectionPriority.High);
                            InitialDataTimer.Start();
                            ConnectionLostStopwatch.Restart();

                            Speaker.speak(AppResources.DroneConnected);
                            MessageIndicator.GenerateMessageIndicator(AppResources.DroneConnected, 1.0f);
                        }
                        else
                        {
                            Connected = false;
                            ConnectionSevered();
                        }
                    }
                    // Cleared on both outcomes, so a later discovery result is ignored.
                    Connecting = false;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Disconnects the currently connected device.
        /// </summary>
        public override void DisconnectDevice()
        {
            // The disconnect is announced only if a link was up.
            if (Connected)
            {
                Speaker.speak(AppResources.DroneDisconnected);
                MessageIndicator.GenerateMessageIndicator(AppResources.DroneDisconnected.ToUpper(), 1.0f);
            }

            // Clearing the saved drone stops HandleDeviceDiscovered from connecting to it again by
            // itself. CurrentPlayer must not be null here.
            GlobalVariables.CurrentPlayer.Drone = "";

            AppActivity.RunOnUiThread(() =>
            {
                try
                {
                    ConnectionSevered();
                }
                catch (Exception)
                {

                }
            });
        }

        /// <summary>
        /// The handles are released on the UI thread. The queue, lists and flags are reset right
        /// away on the calling thread, which can come before the posted release runs.
        /// </summary>
        public void ConnectionSevered()
        {
            try
            {
                AppActivity.RunOnUiThread(() =>
                {
                    try
                    {
                        ConnectingIndicator.RemoveIndicator();
                        // Replaces the status object, discarding values such as the RSSI written
                        // by HandleReadRSSI.
                        App.BLEMessage.MwGui = new MWGuiInfo();

                        if (Service != null)
                        {
                            Service.Dispose();
                            Service = null;
                        }

                        if (ReadCharacteristic != null)
                        {
                            ReadCharacteristic.Dispose();
                            ReadCharacteristic = null;
                        }

                        if (WriteCharacteristic != null)
                        {
                            WriteCharacteristic.Dispose();
                            WriteCharacteristic = null;
                        }


                        // Nulling the GATT object lets ConnectDevice's GattConnection == null
                        // check pass again.
                        if (GattConnection != null)
                        {
                            GattConnection.Disconnect();
                            GattConnection.Close();
                            GattConnection.Dispose();
                            GattConnection = null;
                        }

                        ConnectionLostStopwatch?.Reset();
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex);
                    }
                });

                // Same lock as WriteData and HandleCharacteristicWrite, so the clear can't
                // interleave with a dequeue.
                lock (SendingQueue)
                {
                    SendingQueue.Clear();
                }

                DiscoveredDevices.Clear();
                DiscoveredDeviceList.Clear();
                Connected = false;
                Sending = false;
                WritingCallbackStopwatch.Reset();
                Connecting = false;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Suspends the drone connection will disconnect BLE but wont remove from the war.
        /// </summary>
        public override void SuspendConnect()
        {
            // Only Disconnect is called. GattConnection stays set, so ConnectDevice starts no new
            // connection until ConnectionSevered clears it.
            StopScanning();

            AppActivity.RunOnUiThread(() =>
            {
                try
                {
                    if (GattConnection != null)
                    {
                        GattConnection.Disconnect();
                    }
                }
                catch (Exception)
                {
                    // Was disconnected earlier.
                }
            });
        }


        /// <summary>
        /// Updates the RSSI value of the connected device.
        /// </summary>
        public override void UpdateRSSI()
        {
            try
            {
                if (GattConnection != null)
                {
                    AppActivity.RunOnUiThread(() =>
                    {
                        // The RSSI arrives asynchronously and is stored by HandleReadRSSI.
                        GattConnection.ReadRemoteRssi();
                    });
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Writes the data to the connected BLE device.
        /// </summary>
        /// <param name="data">byte[] message to write to the device.</param>
        public override void WriteData(byte[] data)
        {
            try
            {
                // Normal messages are dropped entirely while bootloading.
                if (Bootloader != null && Bootloader.BootloadingInProgress)
                    return;

                lock (SendingQueue)
                {
                    // Data is queued only while connected.
                    if (Connected && data != null)
                        SendingQueue.Enqueue(data);

                    if (Connected)
                    {
                        // If no write is outstanding, one is sent now. If a write has been
                        // outstanding over 200 ms, the backlog is dropped and only this message is
                        // queued and sent. For example, three waiting messages after 250 ms of
                        // silence are discarded. Otherwise the data waits its turn.
                        if (!Sending)
                        {
                            HandleCharacteristicWrite();
                        }
                        else if (WritingCallbackStopwatch.ElapsedMilliseconds > 200)
                        {
                            SendingQueue.Clear();
                            SendingQueue.Enqueue(data);
                            HandleCharacteristicWrite();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sends at most one queued message per call, so the queue drains only as this is called
        /// again. An empty queue clears Sending and the write clock. C# locks are re-entrant, so
        /// calling this from WriteData while holding the lock works.
        /// </summary>
        public void HandleCharacteristicWrite()
        {
            try
            {
                // More than 2 s without a notification shows the connection-lost indicator.
                if (ConnectionLostStopwatch.ElapsedMilliseconds > 2000)
                    ConnectionLostIndicator.GenerateMessageIndicator();

                lock (SendingQueue)
                {
                    if (SendingQueue.Count > 0)
                    {
                        byte[] data = SendingQueue.Dequeue();

                        if (Connected && data != null && WriteCharacteristic != null)
                        {
                            Sending = true;
                            WritingCallbackStopwatch.Restart();

                            AppActivity.RunOnUiThread(() =>
                            {
                                try
                                {
                                    // Written without response, and the type stays set on the
                                    // characteristic afterwards.
                                    WriteCharacteristic.WriteType = GattWriteType.NoResponse;
                                    WriteCharacteristic.SetValue(data);
                                    GattConnection.WriteCharacteristic(WriteCharacteristic);
                                }
                                catch (Exception)
                                {
                                }
                            });
                        }
                    }
                    else
                    {
                        Sending = false;
                        WritingCallbackStopwatch.Reset();
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Any notification counts as proof of life: it restarts the lost clock and removes the
        /// indicator.
        /// </summary>
        public void HandleNotificationReceived(BluetoothGattCharacteristic characteristic)
        {
            try
            {
                ConnectionLostStopwatch.Restart();
                ConnectionLostIndicator.RemoveIndicator();

                byte[] value = characteristic.GetValue();

                // While the bootloader asks to stop receiving original messages, the raw bytes go
                // to it instead of to NotificationReceived subscribers.
                if (Bootloader == null || !Bootloader.StopReceivingOriginalMessages)
                {
                    NotificationReceived?.Invoke(this, new NotificationReceivedEventArgs(value));
                }
                else
                {
                    ProcessBootloaderResponse(value);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Queues the bootloader's current DataToSend and starts writing it if no bootloader write
        /// is in flight.
        /// </summary>
        public override void SendNextBootloaderData()
        {
            try
            {
                if (Bootloader != null && Bootloader.BootloadingInProgress && Connected && WriteCharacteristic != null)
                {
                    BootloadingQueue.Enqueue(Bootloader.DataToSend);

                    if (!SendingBL)
                        HandleBootloadingWrite();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sends one queued bootloader block per call. It sets no write type, so it uses whatever
        /// type was last set on the characteristic.
        /// </summary>
        public void HandleBootloadingWrite()
        {
            try
            {
                if (BootloadingQueue.Count > 0)
                {
                    byte[] data = BootloadingQueue.Dequeue();

                    if (Connected && data != null && WriteCharacteristic != null)
                    {
                        SendingBL = true;

                        AppActivity.RunOnUiThread(() =>
                        {
                            WriteCharacteristic.SetValue(data);
                            GattConnection.WriteCharacteristic(WriteCharacteristic);
                        });
                    }
                }
                else
                {
                    // An empty queue clears SendingBL, so the next SendNextBootloaderData starts
                    // writing again.
                    SendingBL = false;
                }
            }
            catch (Exception ex)
            {
                SendingBL = false;
                Console.WriteLine(ex);
            }
        }

        protected override void ProcessBootloaderResponse(byte[] data)
        {
            try
            {
                if (Bootloader != null)
                    Bootloader.ProcessReponse(data);
            }
            catch (Exception)
            {

            }
        }

        public void HandleReadRSSI(int rssi)
        {
            App.BLEMessage.MwGui.rssi2 = rssi;
        }

        /// <summary>
        /// Connects the nearest drone found, once its signal is as strong as a drone's beside the phone.
        /// </summary>
        public override bool ConnectByRange()
        {
            // Takes a snapshot of the list, keeps devices at -60 dBm or stronger, and picks the
            // strongest. For example, A at -50, B at -58 and C at -72 gives A. The RSSI lookup
            // can't miss, because every listed device has its name recorded.
            var nearest = DiscoveredDeviceList.ToList().Where(d => DiscoveredDeviceRssi[d.Name] >= InRangeRssi)
                .OrderByDescending(d => DiscoveredDeviceRssi[d.Name]).FirstOrDefault();
            if (nearest == null)
                return false;

            // The choice is saved as the player's drone before connecting. The method returns true
            // even if ConnectDevice then does nothing, for example during a pending connect.
            GlobalVariables.CurrentPlayer.Drone = nearest.Name;
            ConnectDevice(nearest.Name);
            return true;
        }
    }
}

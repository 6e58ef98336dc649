/*
 * Shows a modal overlay that lists nearby drones found by the app's Bluetooth LE scanner and lets
 * the player connect to one, either by tapping a listed entry or by a range-based connect. When
 * added to a scene it builds its visuals, pauses the parent layer's input, starts scanning and
 * schedules a 0.2 s poll that rebuilds the list whenever the set of discovered names changes. A
 * separate 1 s poll hides the range sprite and the list while Bluetooth is off. Each of the three
 * exit paths (back, tapped connect, range connect) clears GlobalVariables.IsSearchingForDrone,
 * resumes the parent and removes and disposes the layer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
    public class DroneConnectTable : CCLayer
    {
        Button BackspaceButton;
        FancyButton RefreshButton;
        Button SearchByRangeButton;
        CCSprite SearchByRangeSprite;
        CCLabel ConnectDroneLabel;
        CCDrawNode BackgroundDrawNode;
        /// <summary>
        /// Set when DronesFound gains or loses a name during a poll, so the list nodes are rebuilt
        /// only on a change.
        /// </summary>
        bool DroneTableChanged;
        /// <summary>
        /// Device names seen by the poll, each paired with a signal value; entries are matched by
        /// string equality of the name.
        /// </summary>
        List<KeyValuePair<string, int>> DronesFound = new List<KeyValuePair<string, int>>();
        /// <summary>
        /// Item nodes currently drawn for DronesFound, kept so they can be removed and disposed
        /// before a rebuild.
        /// </summary>
        List<DroneConnectTableItem> DronesFoundList;
        CCLabel BluetoothLabel;
        CCLabel LocationServiceLabel;

        public DroneConnectTable()
        {
            DronesFoundList = new List<DroneConnectTableItem>();

            // Drops any current connection when the table is created, before scanning starts in
            // AddedToScene.
            App.BluetoothLE.DisconnectDevice();
        }
        protected override void AddedToScene()
        {
            base.AddedToScene();

            AddAssets();
            AddButtons();

            // Needs Parent to be set, so it runs here rather than in the constructor; pausing the
            // parent's actions and listeners leaves this overlay as the only thing taking input.
            DisableParentLayerButtons();

            // HandleSearchByRangeClick unschedules this poll so the list stops updating while a
            // range connect runs.
            Schedule(ScheduleDroneSearch, 0.2f);
            GlobalVariables.IsSearchingForDrone = true;

            StartBluetoothSearch();
        }

        void AddAssets()
        {
            BackgroundDrawNode = new CCDrawNode();
            CCRect rect = new CCRect(VisibleBoundsWorldspace.MinX, VisibleBoundsWorldspace.MinY,
                VisibleBoundsWorldspace.MaxX, VisibleBoundsWorldspace.MaxY);
            BackgroundDrawNode.DrawRect(rect, new CCColor4B(0, 0, 0, 200));
            AddChild(BackgroundDrawNode);

            ConnectDroneLabel = LabelCreator.CreateLabel(AppResources.ConnectDrone.ToUpper(),
                "fonts/Montserrat-SemiBold.ttf", 45);
            ConnectDroneLabel.Position = new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MaxY - 75);
            AddChild(ConnectDroneLabel);

            SearchByRangeSprite = new CCSprite("CONNECT/connect.png");
            SearchByRangeSprite.Position = VisibleBoundsWorldspace.Center;
            SearchByRangeSprite.Visible = false;
            SearchByRangeSprite.Scale = 0.5f;
            AddChild(SearchByRangeSprite);

            BluetoothLabel = LabelCreator.CreateLabel(AppResources.BluetoothIsTurnedOff.Replace("\\n","\n").ToUpper(),
                "fonts/Montserrat-SemiBold.ttf", 20);
            BluetoothLabel.Position = VisibleBoundsWorldspace.Center;
            BluetoothLabel.Visible = false;
            AddChild(BluetoothLabel);

            LocationServiceLabel = LabelCreator.CreateLabel(AppResources.TurnOnLocationServices.Replace("\\n", "\n").ToUpper(),
                "fonts/Montserrat-SemiBold.ttf", 20);
            LocationServiceLabel.Position = new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MinY + 50);
            AddChild(LocationServiceLabel);

            // Checks the Bluetooth state once a second for as long as the layer lives.
            Schedule(ScheduleBluetoothOff, 1);
        }

        void AddButtons()
        {
            BackspaceButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon, "images/APKA DATA/BUTTON ICONS/exit", 1f);
            BackspaceButton.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 45, VisibleBoundsWorldspace.MaxY - 55);
            BackspaceButton.Click_ended += HandleBackspaceClick;
            AddChild(BackspaceButton);

            RefreshButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon, "images/APKA DATA/BUTTON ICONS/refresh.png", 1f);
            RefreshButton.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 45, VisibleBoundsWorldspace.MaxY - 55);
            RefreshButton.Click_ended += HandleRefreshClick;
            AddChild(RefreshButton);

            SearchByRangeButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon, "images/APKA DATA/BUTTON ICONS/connectdrone", 0.6f);
            SearchByRangeButton.Scale = 1.8f;
            SearchByRangeButton.Position = new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MinY + 75);
            SearchByRangeButton.Click_ended += HandleSearchByRangeClick;
            AddChild(SearchByRangeButton);
        }

        private void HandleBackspaceClick(object sender, EventArgs args)
        {
            GlobalVariables.IsSearchingForDrone = false;
            // Resumes the parent first, while Parent is still set on this layer.
            EnableParentLayerButtons();
            RemoveFromParent(true);
            Dispose();
        }

        private void HandleRefreshClick(object sender, EventArgs args)
        {
            StartBluetoothSearch();

            // Spins the refresh icon one full turn over 2 s and keeps the button disabled for the
            // same 2 s, so repeated taps cannot overlap.
            CCRotateBy rotate = new CCRotateBy(2, 360);
            RefreshButton.AddIconAction(rotate);
            RefreshButton.Disable();
            ScheduleOnce((float delta) => { 
                RefreshButton.Enable();
            }, 2);
        }

        private void HandleSearchByRangeClick(object sender, EventArgs args)
        {
            // Nothing happens while Bluetooth is off.
            if (App.BluetoothLE.IsOn)
            {
                SearchByRangeSprite.Visible = true;
                // Stops the list poll so no rows are rebuilt while ScheduleConnectByRange retries
                // every 0.5 s; nothing in this layer re-enables the range button afterwards.
                Unschedule(ScheduleDroneSearch);

                StartBluetoothSearch();

                Schedule(ScheduleConnectByRange, 0.5f);

                RefreshButton.Disable();
                SearchByRangeButton.Disable();

                foreach (DroneConnectTableItem item in DronesFoundList)
                {
                    item.RemoveFromParent(true);
                    item.Dispose();
                }
            }
        }

        private void StartBluetoothSearch()
        {
            // Starts a scan only when none is running, so Refresh and the range timer can call
            // this repeatedly.
            if (!App.BluetoothLE.IsScanning)
            {
                App.BluetoothLE.StartScanning();
            }
        }

        void DisableParentLayerButtons()
        {
            Parent.Pause();
            Parent.PauseListeners(true);
        }

        void EnableParentLayerButtons()
        {
            Parent.Resume();
            Parent.ResumeListeners(true);
        }

        void ScheduleDroneSearch(float delta)
        {
            foreach (string device in App.BluetoothLE.DiscoveredDevices)
            {
                // Find returns a default pair with a null key when no entry matches, which is how
                // a newly seen name is detected.
                if (DronesFound.Find(x => x.Key.Equals(device)).Key == null)
                {
                    // Only names starting with TEST or DNB, ignoring case, are listed; names
                    // starting with HM are added too when the current player has DevPasswordSet.
                    if (device.StartsWith("TEST", StringComparison.OrdinalIgnoreCase) || device.StartsWith("DNB", StringComparison.OrdinalIgnoreCase)
                        || (GlobalVariables.CurrentPlayer.DevPasswordSet && device.StartsWith("HM", StringComparison.OrdinalIgnoreCase)))
                    {
                        DronesFound.Add(new KeyValuePair<string, int>(device,50)); //Temp RSSI value - 50
                        DroneTableChanged = true;
                    }
                }
            }

            // Walks backwards so RemoveAt does not shift entries still to be checked; any name no
            // longer in DiscoveredDevices is dropped.
            for(int i = DronesFound.Count-1; i >= 0; i--)
            {
                bool RemoveTrigger = true;
                foreach (string device in App.BluetoothLE.DiscoveredDevices)
                {
                    if (DronesFound[i].Key.Equals(device))
                    {
                        RemoveTrigger = false;
                    }
                }

                if (RemoveTrigger)
                {
                    DronesFound.RemoveAt(i);
                    DroneTableChanged = true;
                }
            }

            if (DroneTableChanged)
            {
                foreach(DroneConnectTableItem item in DronesFoundList)
                {
                    item.RemoveFromParent(true);
                    item.Dispose();
                }
                DronesFoundList.Clear();

                // Sorting ascending and then reversing puts the highest value first, and only the
                // first row is built with the flag i == 0. With every entry at 50,
                // CalculateSignalFromRssi(50) gives 5 for each row.
                DronesFound.Sort((x,y) => x.Value.CompareTo(y.Value));
                DronesFound.Reverse();

                for(int i = 0; i < DronesFound.Count; i++)
                {
                    DroneConnectTableItem item = new DroneConnectTableItem(DronesFound[i].Key, 
                        CalculateSignalFromRssi(DronesFound[i].Value), 
                        i == 0);
                    item.PositionX = VisibleBoundsWorldspace.MidX;
                    // Rows step down 100 units below the title: the first sits at MaxY - 195, the
                    // second at MaxY - 295.
                    item.PositionY = VisibleBoundsWorldspace.MaxY - 95 - 100 * (i + 1);
                    item.Scale = 0.6f;
                    // The button's Name carries the device name, so ConnectClicked can tell which
                    // drone was tapped.
                    item.ConnectButton.Name = DronesFound[i].Key;
                    item.ConnectButton.Click_ended += ConnectClicked;
                    AddChild(item);
                    DronesFoundList.Add(item);
                }

                DroneTableChanged = false;
            }
        }

        private void ConnectClicked(object sender, EventArgs args)
        {
            // Expects the sender to be a Button whose Name was set to the device name when its row
            // was built.
            string name = (sender as Button).Name;
            ConnectDrone(name);
        }

        void ConnectDrone(string name)
        {
            GlobalVariables.IsSearchingForDrone = false;

            // Ends up holding the last position in DiscoveredDevices whose name equals the tapped
            // one.
            int index = 0;

            for (int i = 0; i < App.BluetoothLE.DiscoveredDevices.Count; i++)
            {
                if(App.BluetoothLE.DiscoveredDevices[i].Equals(name))
                {
                    index = i;
                }
            }

            // Connects only when at least one device is known; scanning is stopped before
            // connecting and the name is stored on the current player.
            if (App.BluetoothLE.DiscoveredDevices.Count > 0)
            {
                App.BluetoothLE.StopScanning();
                App.BluetoothLE.ConnectDevice(App.BluetoothLE.DiscoveredDevices[index]);
                GlobalVariables.CurrentPlayer.Drone = name;
            }

            // Saves data whether or not a connection was attempted.
            Data.Write();

            EnableParentLayerButtons();
            RemoveFromParent(true);
            Dispose();

        }

        private void ScheduleConnectByRange(float delta)
        {
            // Retried every 0.5 s; on success the layer saves and closes as ConnectDrone does,
            // otherwise scanning is restarted if it has stopped.
            if (App.BluetoothLE.ConnectByRange())
            {
                GlobalVariables.IsSearchingForDrone = false;
                Data.Write();

                EnableParentLayerButtons();
                RemoveFromParent(true);
                Dispose();
            }
            else
            {
                StartBluetoothSearch();
            }
        }

        /// <summary>
        /// Maps an RSSI in dBm to 1 to 5 bars in 10 dB bands: -55 gives 5, -75 gives 3, -95 gives
        /// 1.
        /// </summary>
        int CalculateSignalFromRssi(int rssi)
        {
            if (rssi >= -60)
            {
                return 5;
            } else if (rssi >= -70)
            {
                return 4;
            } else if (rssi >= -80)
            {
                return 3;
            } else if (rssi >= -90)
            {
                return 2;
            } else
            {
                return 1;
            }
        }

        void ScheduleBluetoothOff(float delta)
        {
            // The off label follows the Bluetooth state on each tick; while Bluetooth is off, the
            // range sprite is hidden and the list items are removed and disposed.
            BluetoothLabel.Visible = !App.BluetoothLE.IsOn;
            if (BluetoothLabel.Visible)
            {
                SearchByRangeSprite.Visible = false;
                foreach(DroneConnectTableItem item in DronesFoundList)
                {
                    item.RemoveFromParent(true);
                    item.Dispose();
                }
            }
        }
    }
}

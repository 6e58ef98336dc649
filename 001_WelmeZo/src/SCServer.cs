/*
 * Runs the hosting side of shared control as one process-wide instance on the shared control port.
 * Client messages are routed by prefix: an announcement adds a player once per sender address, a
 * cancel removes that player, and a control message writes roll, pitch, yaw and action values into
 * Values. Four timers drive the outgoing side: a 200 ms team broadcast while the team is open, a
 * 50 ms tick that fills host-owned axes from local BLE data and sends drone status, a 50 ms yaw
 * reset burst, and a 500 ms resend of each player's assignment. The receive handler and the timers
 * both touch the connected player list, so each access locks it and outside readers get a copy.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Timers;

namespace WelmeZo
{
    public class SCServer : IDisposable
    {
        #region Singleton
        public static SCServer Server { get; private set; }

        public static void StartServer()
        {
            if (Server == null)
            {
                Server = new SCServer();
            }
        }

        public static void StopServer()
        {
            if (Server != null)
            {
                Server.Dispose();
                Server = null;
            }
        }
        #endregion

        const string SERVER_DETECT = "SCServer";
        const string RESET_YAW = "SCResetYaw";
        const string DRONE_STATUS = "SCDroneStatus";
        const string CLIENT_DETECT = "SCClient";
        const string CANCEL = "SCCancel";
        const string DRONE_CONTROL = "SCDroneControl";

        NewServer ControlServer;

        Timer BroadcastTimer;
        Timer ControlTimer;
        Timer ResetYawTimer;
        Timer PlayerControlTimer;

        /// <summary>
        /// Entries are matched by sender IP address. The same type also serves as the event
        /// arguments for PlayerAdded and PlayerRemoved.
        /// </summary>
        List<SCPlayerInfoEventArgs> _ConnectedPlayerList = new List<SCPlayerInfoEventArgs>();

        /// <summary>
        /// Set by the creation screen. While it is null, the 500 ms tick sends nothing.
        /// </summary>
        public List<SCControlInfo> PlayerControlList { get; set; }
        public List<SCPlayerInfoEventArgs> ConnectedPlayerList { get { lock (_ConnectedPlayerList) { return _ConnectedPlayerList.ToList(); } } }
        public event EventHandler<SCPlayerInfoEventArgs> PlayerAdded;
        public event EventHandler<SCPlayerInfoEventArgs> PlayerRemoved;
        public SCValues Values { get; private set; } = new SCValues();
        /// <summary>
        /// Controls the host supplies itself. The 50 ms tick reads roll, pitch and yaw for these
        /// from local BLE data and ignores other types.
        /// </summary>
        public List<SCControlType> ControlTypeList { get; set; }
        public bool IsRace { get; set; }
        /// <summary>
        /// Counts the sends in the current yaw reset burst.
        /// </summary>
        int ResetYawCount;

        private SCServer()
        {
            ControlServer = new NewServer(CommunicationConstants.SHARED_CONTROL_PORT);
            ControlServer.MessageReceived += MessageReceived;

            BroadcastTimer = new Timer(200);
            BroadcastTimer.Elapsed += BroadcastElapsed;
            BroadcastTimer.AutoReset = true;

            ControlTimer = new Timer(50);
            ControlTimer.Elapsed += ControlElapsed;
            ControlTimer.AutoReset = true;
            // The control tick and the assignment resend start at once. Broadcasting waits for
            // StartBroadcast, and the yaw burst waits for SendResetYaw.
            ControlTimer.Start();

            ResetYawTimer = new Timer(50);
            ResetYawTimer.Elapsed += ResetYawElapsed;
            ResetYawTimer.AutoReset = true;

            PlayerControlTimer = new Timer(500);
            PlayerControlTimer.Elapsed += PlayerControlElapsed;
            PlayerControlTimer.AutoReset = true;
            PlayerControlTimer.Start();
        }

        void MessageReceived(object sender, MessageReceivedEventArgs e)
        {
            if (e.MessageReceived.StartsWith(CLIENT_DETECT, StringComparison.OrdinalIgnoreCase))
            {
                lock (_ConnectedPlayerList)
                {
                    var items = e.MessageReceived.Split('#');
                    if (items.Length > 1)
                    {
                        //Check whether connect clients already contains these IP
                        var foundItem = _ConnectedPlayerList.Find((x) => (x.ClientIP).Equals(e.SenderIPAddress));
                        // A repeated announcement from a known address is ignored, so a player
                        // keeps its first name and PlayerAdded fires once per address. Events are
                        // raised while the list is locked.
                        if (foundItem == null)
                        {
                            _ConnectedPlayerList.Add(new SCPlayerInfoEventArgs(items[1], e.SenderIPAddress));
                            PlayerAdded?.Invoke(this, new SCPlayerInfoEventArgs(items[1], e.SenderIPAddress));
                        }
                    }
                }
            }
            else if (e.MessageReceived.StartsWith(CANCEL, StringComparison.OrdinalIgnoreCase))
            {
                lock (_ConnectedPlayerList)
                {
                    var foundItem = _ConnectedPlayerList.Find((x) => (x.ClientIP).Equals(e.SenderIPAddress));
                    if (foundItem != null)
                    {
                        _ConnectedPlayerList.Remove(foundItem);
                        // The removal event carries an empty name, so only the address identifies
                        // the player.
                        PlayerRemoved?.Invoke(this, new SCPlayerInfoEventArgs(string.Empty, e.SenderIPAddress));
                    }
                }
            }
            else if (e.MessageReceived.StartsWith(DRONE_CONTROL, StringComparison.OrdinalIgnoreCase))
            {
                // A payload such as "SCDroneControl#R:130,P:120,A:True," is split on ',' and then
                // on ':'. Blank entries, like the one after the trailing comma, are skipped,
                // unknown keys are ignored, and a later entry for the same key overwrites an
                // earlier one.
                var items = e.MessageReceived.Split('#');
                if (items.Length > 1 && !string.IsNullOrWhiteSpace(items[1]))
                {
                    var subItems = items[1].Split(',');
                    foreach (var subItem in subItems)
                    {
                        if (!string.IsNullOrWhiteSpace(subItem))
                        {
                            var subSubItem = subItem.Split(':');
                            if (subSubItem[0] == "R")
                            {
                                Values.Roll = byte.Parse(subSubItem[1]);
                            }
                            else if (subSubItem[0] == "P")
                            {
                                Values.Pitch = byte.Parse(subSubItem[1]);
                            }
                            else if (subSubItem[0] == "Y")
                            {
                                Values.Yaw = byte.Parse(subSubItem[1]);
                            }
                            else if (subSubItem[0] == "A")
                            {
                                // Setting true runs the attached action inside SCValues, which
                                // then clears the flag.
                                Values.ActionAInvoked = Convert.ToBoolean(subSubItem[1], CultureInfo.InvariantCulture);
                            }
                            else if (subSubItem[0] == "B")
                            {
                                Values.ActionBInvoked = Convert.ToBoolean(subSubItem[1], CultureInfo.InvariantCulture);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The announced size adds 1 for the host. With two connected players the message is
        /// "SCServer#&lt;name&gt;#3", which the join button compares against 5.
        /// </summary>
        void BroadcastElapsed(object sender, ElapsedEventArgs e)
        {
            //Broadcast party information
            ControlServer.BroadcastData(SERVER_DETECT + "#" + GlobalVariables.CurrentPlayer.Name + "#" + (1 + ConnectedPlayerList.Count));
        }

        public void StartBroadcast()
        {
            BroadcastTimer.Start();
        }

        public void StopBroadcast()
        {
            BroadcastTimer.Stop();
        }

        public void SendMessageToClient(string message, IPAddress ip)
        {
            ControlServer.SendData(message, ip);
        }

        void ControlElapsed(object sender, ElapsedEventArgs e)
        {
            // Host-owned axes are rewritten on every tick. Each write restarts that axis's
            // stopwatch in SCValues, so those axes do not fall back to neutral while this timer
            // runs.
            if (ControlTypeList != null)
            {
                foreach (var type in ControlTypeList)
                {
                    switch (type)
                    {
                        case SCControlType.Roll:
                            Values.Roll = App.BLEMessage.MwGui.dnb_roll;
                            break;
                        case SCControlType.Pitch:
                            Values.Pitch = App.BLEMessage.MwGui.dnb_pitch;
                            break;
                        case SCControlType.Yaw:
                            Values.Yaw = App.BLEMessage.MwGui.dnb_yaw;
                            break;
                        default:
                            break;
                    }
                }
            }
            // Drone status goes to every connected address on each tick, and clients use it to
            // keep their flying flag current.
            lock (_ConnectedPlayerList)
            {
                var allIPS = _ConnectedPlayerList.Select((x) => x.ClientIP).ToList();
                ControlServer.SendDataToClients(DRONE_STATUS + "#" + App.BLEMessage.MwGui.IsFlying.ToString() + "#" + IsRace.ToString(CultureInfo.InvariantCulture), allIPS);
            }
        }

        void ResetYawElapsed(object sender, ElapsedEventArgs e)
        {
            lock (_ConnectedPlayerList)
            {
                var allIPS = _ConnectedPlayerList.Select((x) => x.ClientIP).ToList();
                ControlServer.SendDataToClients(RESET_YAW, allIPS);
            }
            // Five ticks make one burst, so a reset is sent five times about 50 ms apart.
            ResetYawCount++;
            if (ResetYawCount >= 5)
            {
                ResetYawTimer.Stop();
            }
        }

        public void SendResetYaw()
        {
            // Calling this during a burst resets the count instead of starting a second timer,
            // which stretches the burst to five more sends.
            ResetYawCount = 0;
            if (!ResetYawTimer.Enabled)
            {
                ResetYawTimer.Start();
            }
        }

        void PlayerControlElapsed(object sender, ElapsedEventArgs e)
        {
            if (PlayerControlList != null)
            {
                foreach (var playerControl in PlayerControlList)
                {
                    // Each entry's message goes only to that player's address.
                    Server.SendMessageToClient(playerControl.MessageString, playerControl.ClientIP);
                }
            }
        }

        /// <summary>
        /// The timers are stopped and unhooked before the socket closes. Values is then disposed to
        /// stop its reset timer. Each member is set to null, so a repeated call skips it.
        /// </summary>
        public void Dispose()
        {

            if (BroadcastTimer != null)
            {
                BroadcastTimer.Stop();
                BroadcastTimer.Elapsed -= BroadcastElapsed;
                BroadcastTimer.Dispose();
                BroadcastTimer = null;
            }

            if (ControlTimer != null)
            {
                ControlTimer.Stop();
                ControlTimer.Elapsed -= ControlElapsed;
                ControlTimer.Dispose();
                ControlTimer = null;
            }

            if (ResetYawTimer != null)
            {
                ResetYawTimer.Stop();
                ResetYawTimer.Elapsed -= ResetYawElapsed;
                ResetYawTimer.Dispose();
                ResetYawTimer = null;
            }

            if (PlayerControlTimer != null)
            {
                PlayerControlTimer.Stop();
                PlayerControlTimer.Elapsed -= PlayerControlElapsed;
                PlayerControlTimer.Dispose();
                PlayerControlTimer = null;
            }

            if (ControlServer != null)
            {
                ControlServer.MessageReceived -= MessageReceived;
                ControlServer.Close();
                ControlServer = null;
            }

            if (Values != null)
            {
                Values.Dispose();
                Values = null;
            }
        }

  
    }
}

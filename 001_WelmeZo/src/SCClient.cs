/*
 * Runs the joining side of shared control as one process-wide instance that listens on the shared
 * control port. Incoming text messages are split on '#' and routed by prefix in MessageReceived,
 * which fills the list of servers heard, the assigned control types and the drone status. Two
 * repeating timers drive the outgoing side: after StartServerMessage one announces the player
 * every 200 ms, and after StartSendingDroneControlData the other sends the assigned control values
 * every 50 ms. The receive handler rebuilds the control type list while the send timer reads it,
 * so both take a lock on it. The join screen calls BindToServer before StartServerMessage.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Timers;
using Xamarin.Forms;

namespace WelmeZo
{
	public class SCClient : IDisposable
	{
		#region Singleton
		/// <summary>
		/// Null until StartClient runs, and null again after StopClient.
		/// </summary>
		public static SCClient Client { get; private set; }

		/// <summary>
		/// Creates an instance only when none exists, so repeated calls keep the same port listener
		/// and timers.
		/// </summary>
		public static void StartClient()
		{
			if (Client == null)
			{
				Client = new SCClient();
			}
		}

		public static void StopClient()
		{
			if (Client != null)
			{
				Client.Dispose();
				// Cleared after disposal so that a later StartClient builds a fresh instance.
				Client = null;
			}
		}
		#endregion

		/// <summary>
		/// Neutral value that Yaw sends until something sets it.
		/// </summary>
		const byte DEFAULT_VALUE = 127;
		const string SERVER_DETECT = "SCServer";
		const string CONTROL_TYPE = "SCControl";
		const string RESET_YAW = "SCResetYaw";
		const string DRONE_STATUS = "SCDroneStatus";
		const string CLIENT_DETECT = "SCClient";
		const string CANCEL = "SCCancel";
		const string DRONE_CONTROL = "SCDroneControl";

		NewClient ControlClient;

		System.Timers.Timer ServerMessageTimer;
		System.Timers.Timer DroneControlTimer;

		Timeout FlyTimeout;
		public bool IsRace { get; private set; }
		SCAvailableServer AvailableServer = new SCAvailableServer();

		public List<SCAvailableItem> AvailableControlServers { get { return AvailableServer.ServerItemList; } }

		List<SCControlType> _ControlTypeList = new List<SCControlType>();
		/// <summary>
		/// Returns a copy taken under the lock, so callers can iterate over it while the receive
		/// handler rebuilds the list.
		/// </summary>
		public List<SCControlType> ControlTypeList { get { lock (_ControlTypeList) { return _ControlTypeList.ToList(); } } }

		public byte Yaw { get; set; } = DEFAULT_VALUE;

		public bool DroneIsFlying { get; private set; }



		private SCClient()
		{
			ControlClient = new NewClient(CommunicationConstants.SHARED_CONTROL_PORT);
			ControlClient.MessageReceived += MessageReceived;

			ServerMessageTimer = new System.Timers.Timer(200);
			ServerMessageTimer.AutoReset = true;
			ServerMessageTimer.Elapsed += ServerMessageElapsed;

			DroneControlTimer = new System.Timers.Timer(50);
			DroneControlTimer.AutoReset = true;
			DroneControlTimer.Elapsed += DroneControlElapsed;


			// Each drone status message restarts this timeout. FlyTimeoutReached clears
			// DroneIsFlying when the messages stop.
			FlyTimeout = new Timeout(3000);
			FlyTimeout.TimeoutReached += FlyTimeoutReached;
			FlyTimeout.StartCheckingTimeout();
		}

		void MessageReceived(object sender, MessageReceivedEventArgs e)
		{
			// A server announcement such as "SCServer#Host#3" carries the server name in items[1]
			// and its player count in items[2]. The count falls back to 1 when it does not parse.
			if (e.MessageReceived.StartsWith(SERVER_DETECT, StringComparison.OrdinalIgnoreCase))
			{
				var items = e.MessageReceived.Split('#');
				if (items.Length > 2)
				{
					int num = 0;
					if (!int.TryParse(items[2], out num))
					{
						num = 1;
					}

					AvailableServer.AddOrRefresh(items[1], e.SenderIPAddress, num);
				}
			}
			else if (e.MessageReceived.StartsWith(CONTROL_TYPE, StringComparison.OrdinalIgnoreCase))
			{
				// The list is cleared before parsing, so an empty or unparsable assignment leaves
				// this client with no controls. For example, "SCControl#0,2" yields the types with
				// values 0 and 2, and entries that are not integers are skipped.
				lock (_ControlTypeList)
				{
					_ControlTypeList.Clear();
					var items = e.MessageReceived.Split('#');
					if (items.Length > 1 && !string.IsNullOrWhiteSpace(items[1]))
					{
						var subItems = items[1].Split(',');
						for (int i = 0; i < subItems.Length; i++)
						{
							int num = 0;
							if (int.TryParse(subItems[i], out num))
							{
								_ControlTypeList.Add((SCControlType)num);
							}
						}
					}
				}

			}
			else if (e.MessageReceived.StartsWith(RESET_YAW, StringComparison.OrdinalIgnoreCase))
			{
				// Queues the yaw reset on the main thread instead of running it on the thread that
				// raised the message.
				Device.BeginInvokeOnMainThread(GlobalVariables.imu.FirstTouchDiff);
			}
			else if (e.MessageReceived.StartsWith(DRONE_STATUS, StringComparison.OrdinalIgnoreCase))
			{
				// A status such as "SCDroneStatus#True#False" carries the flying state first and
				// the race flag second. FlyTimeout restarts only when the flying flag parses.
				var items = e.MessageReceived.Split('#');
				if (items.Length > 1)
				{
					bool flying = false;
					if (bool.TryParse(items[1], out flying))
					{
						DroneIsFlying = flying;
						FlyTimeout.ResetTimeout();
					}

					// The flying local is reused as the out target for the race flag.
					if (items.Length > 2 && bool.TryParse(items[2], out flying))
					{
						IsRace = flying;
					}
				}
			}
		}

		public void BindToServer(IPAddress serverIP)
		{
			ControlClient.BindClientToServer(serverIP);
		}

		public void FreeClientFromServer()
		{
			ControlClient.FreeClientFromServer();
		}

		/// <summary>
		/// Sends "SCClient#&lt;player name&gt;" on every tick so the server adds this device to its
		/// player list.
		/// </summary>
		void ServerMessageElapsed(object sender, ElapsedEventArgs e)
		{
			ControlClient.SendDataToServer(CLIENT_DETECT + '#' + GlobalVariables.CurrentPlayer.Name);
		}

		public void StartServerMessage()
		{
			ServerMessageTimer.Start();
		}

		public void StopServerMessage()
		{
			// The cancel message asks the server to drop this player before the announcements
			// stop.
			ControlClient.SendDataToServer(CANCEL);
			ServerMessageTimer.Stop();
		}

		public void SendMessageToServer(string message)
		{
			ControlClient.SendDataToServer(message);
		}

		public void StartSendingDroneControlData()
		{
			DroneControlTimer.Start();
		}

		public void StopSendingDroneControlData()
		{
			DroneControlTimer.Stop();
		}

		public bool ActionA { get; set; }
		public bool ActionB { get; set; }

		void DroneControlElapsed(object sender, ElapsedEventArgs e)
		{
			// Builds, for example, "SCDroneControl#R:130,Y:127,A:False," with one entry for each
			// assigned type, in list order. The server skips the empty entry after the trailing
			// comma.
			string message = DRONE_CONTROL + "#";
			lock (_ControlTypeList)
			{
				foreach (SCControlType type in _ControlTypeList)
				{
					switch (type)
					{
						case SCControlType.Roll:
							message += "R:" + App.BLEMessage.MwGui.dnb_roll + ",";
							break;
						case SCControlType.Pitch:
							message += "P:" + App.BLEMessage.MwGui.dnb_pitch + ",";
							break;
						case SCControlType.Yaw:
							// Yaw comes from the settable property, while roll and pitch come from
							// the BLE data.
							message += "Y:" + Yaw + ",";
							break;
						case SCControlType.ActionA:
						// The action flag is sent once as True and then cleared, so one press
						// produces one True entry.
						var actionA = ActionA.ToString(CultureInfo.InvariantCulture);
							message += "A:" + actionA + ",";
							//Reset action so that it will not trigger twice
							ActionA = false;
							break;
						case SCControlType.ActionB:
							message += "B:" + ActionB.ToString(CultureInfo.InvariantCulture) + ",";
							//Reset action so that it will not trigger twice
							ActionB = false;
							break;
						default:
							break;
					}
				}
			}
			ControlClient.SendDataToServer(message);
		}

		/// <summary>
		/// Checking starts again after each expiry so the timeout keeps watching for a later
		/// silence.
		/// </summary>
		void FlyTimeoutReached(object sender, EventArgs e)
		{
			DroneIsFlying = false;
			FlyTimeout.StartCheckingTimeout();
		}

		/// <summary>
		/// Each member is stopped and unhooked before it is disposed, then set to null, so a second
		/// Dispose call skips it.
		/// </summary>
		public void Dispose()
		{

			if (ServerMessageTimer != null)
			{
				ServerMessageTimer.Stop();
				ServerMessageTimer.Elapsed -= ServerMessageElapsed;
				ServerMessageTimer.Dispose();
				ServerMessageTimer = null;
			}

			if (DroneControlTimer != null)
			{
				DroneControlTimer.Stop();
				DroneControlTimer.Elapsed -= DroneControlElapsed;
				DroneControlTimer.Dispose();
				DroneControlTimer = null;
			}

			if (ControlClient != null)
			{
				ControlClient.MessageReceived -= MessageReceived;
				ControlClient.Dispose();
				ControlClient = null;
			}

			if (FlyTimeout != null)
			{
				FlyTimeout.StopCheckingTimeout();
				FlyTimeout.TimeoutReached -= FlyTimeoutReached;
				FlyTimeout.Dispose();
				FlyTimeout = null;
			}

			if (AvailableServer != null)
			{
				AvailableServer.Dispose();
				AvailableServer = null;
			}
		}


	}
}

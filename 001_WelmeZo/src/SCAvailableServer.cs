/*
 * Tracks recently heard servers. AddOrRefresh inserts one entry per new IP or renews an existing
 * one. A 200 ms auto-reset timer drops entries whose availability window has lapsed. Both paths
 * lock the list because System.Timers.Timer raises Elapsed on a thread-pool thread.
 */
using System;
using System.Timers;
using System.Net;
using System.Collections.Generic;

namespace WelmeZo
{
	public class SCAvailableServer : IDisposable
	{
		private Timer RefreshTimer;
		public List<SCAvailableItem> ServerItemList { get; private set; } = new List<SCAvailableItem>();

		public SCAvailableServer()
		{
			RefreshTimer = new Timer(200);
			RefreshTimer.AutoReset = true;
			RefreshTimer.Elapsed += RefreshElapsed;
			RefreshTimer.Start();
		}

		public void AddOrRefresh(string name, IPAddress serverIP, int count)
		{
			lock (ServerItemList)
			{
				// Entries are matched by IP only, so a new name for a known IP is not stored.
				SCAvailableItem item = ServerItemList.Find(x => x.ServerIP.Equals(serverIP));

				if (item == null)
				{
					SCAvailableItem newItem = new SCAvailableItem(name, serverIP, count);
					ServerItemList.Add(newItem);
				}
				else
				{
					item.Refresh(count);
				}
			}
		}

		private void RefreshElapsed(object sender, ElapsedEventArgs e)
		{
			lock (ServerItemList)
			{
				// Walking backwards lets RemoveAt run without skipping the element that shifts
				// into the removed slot.
				for (int i = ServerItemList.Count - 1; i >= 0; i--)
				{
					if (!ServerItemList[i].Available)
					{
						ServerItemList.RemoveAt(i);
					}
				}
			}
		}

		public void Dispose()
		{
			if (RefreshTimer != null)
			{
				RefreshTimer.Stop();
				RefreshTimer.Elapsed -= RefreshElapsed;
				RefreshTimer.Dispose();
				RefreshTimer = null;
			}

			// The public ServerItemList is the same instance the timer edits under its lock.
			foreach (var item in ServerItemList)
			{
				item.Dispose();
			}

			ServerItemList.Clear();
		}
	}
}

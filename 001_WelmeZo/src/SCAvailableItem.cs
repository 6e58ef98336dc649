/*
 * Discovered server entry holding a name, an IP and a player count. It counts as available for
 * 3000 ms after creation or after its last Refresh.
 */
using System;
using System.Diagnostics;
using System.Net;

namespace WelmeZo
{
	public class SCAvailableItem : IDisposable
	{
		public bool Available { get { return AvailableStopwatch.ElapsedMilliseconds < 3000; } }
		public string Name { get; private set; }
		public IPAddress ServerIP { get; private set; }
		public int PlayerCount { get; private set; } = 1;

		private Stopwatch AvailableStopwatch = new Stopwatch();

		public SCAvailableItem(string name, IPAddress serverIP, int count)
		{
			Name = name;
			ServerIP = serverIP;
			PlayerCount = count;
			AvailableStopwatch.Restart();
		}

		/// <summary>
		/// Restarting the stopwatch renews the 3000 ms window; the name and IP stay as first given.
		/// </summary>
		public void Refresh(int count)
		{
			AvailableStopwatch.Restart();
			PlayerCount = count;
		}

		public void Dispose()
		{
			AvailableStopwatch.Stop();
			// With the stopwatch set to null, Available must not be read after Dispose.
			AvailableStopwatch = null;
		}
	}
}

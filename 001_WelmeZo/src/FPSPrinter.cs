/*
 * Frame counter: call Check once per frame. After each interval longer than 1000 ms, the count so
 * far is stored in FPS and both the counter and the stopwatch restart.
 */
using System.Diagnostics;
using CocosSharp;

namespace WelmeZo
{
	public class FPSPrinter
	{
		public int FPS { get; private set; }
		private int FPSCount;
		private string Message = string.Empty;
		private Stopwatch FPSStopwatch = new Stopwatch();

		public FPSPrinter(string message)
		{
			this.Message = message;
			this.FPSStopwatch.Start();
		}

		public void Check()
		{
			FPSCount++;
			if (FPSStopwatch.ElapsedMilliseconds > 1000)
			{
				FPS = FPSCount;
				FPSCount = 0;
				FPSStopwatch.Restart();
			}
		}
	}
}

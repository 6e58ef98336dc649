/*
 * Trick that, 2000 ms after its button is clicked, sends MSP query 177 if batteryPercentage is
 * above 10 and isFlying is 0. It then calls the IMU's FirstTouchDiff on the main thread.
 */
using System;
using System.Timers;

namespace WelmeZo
{
	[Serializable]
	public class HandStartEffect : TrickBase
	{
		/// <summary>
		/// Excluded from serialization; a timer exists only between a click and its elapse.
		/// </summary>
		[NonSerialized]
		private Timer StartTimer;
		public override int Cost => 1000;
		public override string Description => "Hand Start".ToUpper();
        public override string ButtonLogo => "images/MissionSystemImages/TrickLogos/frontLed.png";
		public override string TrickName { get; } = "HandStart";
        public override void ClickEndedActionEvent(object sender, EventArgs args)
		{
			// Each click creates a fresh timer. The handler stops and disposes its own sender,
			// which makes the timer fire once even when several clicks overlap.
			StartTimer = new Timer(2000);
			StartTimer.Elapsed += StartTimerElapsed;
			StartTimer.Start();
		}

        
		private void StartTimerElapsed(object sender, ElapsedEventArgs e)
		{
			if (App.BLEMessage.MwGui.batteryPercentage > 10 && App.BLEMessage.MwGui.isFlying == 0)
			{
				App.BLEMessage.MSPquery(177);
				System.Console.WriteLine("Hand start on");
				Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
				{                                                 
					GlobalVariables.imu.FirstTouchDiff();
				});
			}

			var timer = (Timer)sender;
			timer.Stop();
			timer.Elapsed -= StartTimerElapsed;
			timer.Dispose();
			// StartTimer is cleared only if it still refers to this timer, because a later click
			// may already have replaced it.
			if (StartTimer == timer)
				StartTimer = null;
           
		}

		public override void DisableTrick()
		{
			
		}
	}
}

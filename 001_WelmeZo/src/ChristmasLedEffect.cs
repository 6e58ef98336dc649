/*
 * LED effect that cycles the drone colour red, green, blue, holding each colour for five
 * SendLedData calls and flipping the front LED at each colour change.
 */
using CocosSharp;

namespace WelmeZo
{
	public class ChristmasLedEffect : LedEffect
	{
		private int Ticks;
		private int Phase = 0;
        private bool LedPhase;

		/// <summary>
		/// The ticks argument goes to SetLifespan, not to the Ticks counter.
		/// </summary>
		public ChristmasLedEffect(int ticks)
		{
			this.SetLifespan(ticks);
		}

		protected override void SendLedData()
		{
			// The front LED is sent only on the first call of each five-call block. For example,
			// calls 1 to 5 show red with the LED off, then Phase becomes 1 and LedPhase flips to
			// on.
			if(Ticks == 0)
            {
                App.BLEMessage.SetFrontLed(LedPhase ? (byte)0x01 : (byte)0x00);
            }

			if (Phase == 0)
			{
				DroneDevice.SetDroneColor(CCColor3B.Red);
			}
			else if (Phase == 1)
			{
				DroneDevice.SetDroneColor(CCColor3B.Green);
			}
			else if (Phase == 2)
			{
				DroneDevice.SetDroneColor(CCColor3B.Blue);
			}

			Ticks++;
			if (Ticks == 5)
			{
				Phase++;
				Ticks = 0;
                LedPhase = !LedPhase;
            }

			if (Phase == 3)
			{
				Phase = 0;
			}
		}
	}
}

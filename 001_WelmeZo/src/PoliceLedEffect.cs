/*
 * Makes a police-style flash on the drone's LEDs: on each tick, SendLedData picks colors from
 * TicksLeft and sends them.
 */
using CocosSharp;

namespace WelmeZo
{
	public class PoliceLedEffect : LedEffect
	{
		public PoliceLedEffect() : base()
		{
			SetLifespan();
		}

		public PoliceLedEffect(int lifespanTics) : base()
		{
			SetLifespan(lifespanTics);
		}

		public PoliceLedEffect(float lifespanSeconds) : base()
		{

			SetLifespan(lifespanSeconds);
		}
		protected override void SendLedData()
		{
			// Odd ticks turn both LEDs off. On even ticks, TicksLeft mod 8 of 0 or 2 lights the
			// left LED red, and 4 or 6 lights the right LED blue. For example, ticks 6 to 2 go
			// blue, off, blue, off, red.
			if (TicksLeft % 2 == 1)
				DroneDevice.SetDroneColor(CCColor3B.Black);
			else if (TicksLeft % 8 < 4)
			{
				DroneDevice.SetLeftDroneLEDToColor(CCColor3B.Red);
				DroneDevice.SetRightDroneLEDToColor(CCColor3B.Black);
			}
			else
			{
				DroneDevice.SetLeftDroneLEDToColor(CCColor3B.Black);
				DroneDevice.SetRightDroneLEDToColor(CCColor3B.Blue);
			}
			App.BLEMessage.send_dnb_color();
			// With no lifespan the ticks count up, so the pattern still turns
			if (!HasLifespan)
				TicksLeft++;
		}
	}
}

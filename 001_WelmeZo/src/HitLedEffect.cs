/*
 * Flashes the whole drone orange on alternating ticks for five ticks (black, orange, black,
 * orange, black), then Tick falls back to the default effect.
 */
using CocosSharp;
namespace WelmeZo
{
	public class HitLedEffect : LedEffect
	{
		bool phase;

		public HitLedEffect() : base()
		{
			SetLifespan(4);
		}

		protected override void SendLedData()
		{
			if(phase)
				DroneDevice.SetDroneColor(CCColor3B.Orange);
			else
				DroneDevice.SetDroneColor(CCColor3B.Black);
			phase = !phase;
			App.BLEMessage.send_dnb_color();
		}

	}
}

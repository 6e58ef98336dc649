/*
 * Blinks both drone LEDs together, alternating the given color with black on each tick and sending
 * every change over the BLE message link.
 */
using CocosSharp;

namespace WelmeZo
{
	public class BlickLedEffect : LedEffect
	{
		CCColor3B color;
		/// <summary>
		/// Starts false, so the first tick shows black and the second shows the color.
		/// </summary>
		bool BlickTick;

		public BlickLedEffect(float lifespanSeconds, CCColor3B blickColor, bool hasLifeSpan=true) : base() 
		{
			if (GlobalVariables.CurrentPlayer != null)
				color = blickColor;
			else
				color = CCColor3B.DarkGray;

			if (hasLifeSpan)
				SetLifespan(lifespanSeconds);
			else
				SetLifespan();

		}

		protected override void SendLedData()
		{
			if(BlickTick)
			{
				DroneDevice.SetRightDroneLEDToColor(color);
				DroneDevice.SetLeftDroneLEDToColor(color);
				BlickTick = false;
			}
			else
			{
				DroneDevice.SetRightDroneLEDToColor(CCColor3B.Black);
				DroneDevice.SetLeftDroneLEDToColor(CCColor3B.Black);
				BlickTick = true;
			}
			App.BLEMessage.send_dnb_color();

		}
	}
}

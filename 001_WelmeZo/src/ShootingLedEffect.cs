/*
 * Alternates a color between the left and right LEDs on each tick for a set number of ticks, using
 * the player color captured at construction or dark gray.
 */
using System;
using CocosSharp;

namespace WelmeZo
{
	public class ShootingLedEffect : LedEffect
	{
		[NonSerialized]
		public CCColor3B color;

		public ShootingLedEffect(int lifespanTicks) : base()
		{
			if (GlobalVariables.CurrentPlayer != null)
				color = GlobalVariables.CurrentPlayer.GetColor();
			else
				color = CCColor3B.DarkGray;
			SetLifespan(lifespanTicks);
		}

		protected override void SendLedData()
		{
			if (TicksLeft % 2 == 0)
			{
				DroneDevice.SetLeftDroneLEDToColor(color);
				DroneDevice.SetRightDroneLEDToColor(CCColor3B.Black);
			}
			else
			{
				DroneDevice.SetLeftDroneLEDToColor(CCColor3B.Black);
				DroneDevice.SetRightDroneLEDToColor(color);
			}
			App.BLEMessage.send_dnb_color();
		}
	}

}

/*
 * Shows the current player's color, re-read on every tick, or dark gray when no player is set.
 */
using System;
using CocosSharp;

namespace WelmeZo
{
	[Serializable]
	public class DefaultLedEffect : LedEffect
	{
		CCColor3B color;

		public DefaultLedEffect() : base()
		{
			SetLifespan();
			if (GlobalVariables.CurrentPlayer != null)
				color = GlobalVariables.CurrentPlayer.GetColor();
			else
			{
				color = CCColor3B.DarkGray;
				// Lasts four ticks, after which Tick returns a fresh default that checks for a
				// player again.
				TicksLeft    = 3;
				HasLifespan  = true;	
			}

		}

		protected override void SendLedData()
		{
			CCColor3B color = GlobalVariables.CurrentPlayer != null ? GlobalVariables.CurrentPlayer.GetColor() : CCColor3B.DarkGray;
			DroneDevice.SetDroneColor(color);
		}
	}
}

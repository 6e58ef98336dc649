/*
 * Toggleable trick. A click while no ChristmasLedEffect is active plays a jingle and installs one
 * with lifespan 600. A click while it is active stops all sounds, restores the default LED effect
 * and sends 0x00 to the front LED.
 */
using System;
using CocosSharp;

namespace WelmeZo
{
	[Serializable]
	public class ChristmasEffect : TrickBase
	{
		public override int Cost => 1000;
		public override string Description => "Christmas";
		public override string ButtonLogo => "images/MissionSystemImages/TrickLogos/christmasTree.png";
		public override string TrickName { get; } = "Christmas";

		public override void ClickEndedActionEvent(object sender, EventArgs args)
		{
			if (DroneDevice.Effect is ChristmasLedEffect)
			{
				DisableTrick();
			}
			else
			{
				GlobalVariables.AudioEngine.PlayLongSound("JingleBells.mp3");
				DroneDevice.Effect = new ChristmasLedEffect(600);
			}
		}

		public override void DisableTrick()
		{
			GlobalVariables.AudioEngine.StopPlayingSounds();

			DroneDevice.Effect = new DefaultLedEffect();

			App.BLEMessage.SetFrontLed(0x00);
		}
	}
}

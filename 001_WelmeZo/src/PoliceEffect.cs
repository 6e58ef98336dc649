using System;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
	#if DEBUG
	[Serializable]
	#endif
	public class PoliceEffect : TrickBase
	{
		public override string TrickName { get; } = "Police";
		public override int Cost { get { return 5000; } }
		public override string Description { get { return AppResources.PoliceEffectDescription.Replace("\\n","\n"); } }
        public override string ButtonLogo { get { return "images/MissionSystemImages/TrickLogos/cop.png"; } }
        public override void ClickEndedActionEvent(object sender, EventArgs args)
		{
			if (DroneDevice.Effect is PoliceLedEffect)
				DisableTrick();
			else
			{
				DroneDevice.Effect = new PoliceLedEffect(50);
				GlobalVariables.AudioEngine.PlaySound("PoliceEffect.mp3");
			}
		}

		public override void DisableTrick()
		{
			DroneDevice.Effect = new DefaultLedEffect();
			GlobalVariables.AudioEngine.StopPlayingSounds();
		}
	}
}

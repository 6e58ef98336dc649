using System;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
	#if DEBUG
	[Serializable]
	#endif
	public class FlipBack : TrickBase
	{
 		public override string TrickName { get; } = "FlipBack";
		public override int Cost { get { return 5000; } }
		public override string Description { get { return AppResources.FlipBackDescription; } }
        public override string ButtonLogo { get { return "images/MissionSystemImages/TrickLogos/backFlip.png"; } }
        public override void ClickEndedActionEvent(object sender, EventArgs args)

		{
			DroneDevice.DoFlip(Flip.Back);
		}
		public override void DisableTrick()
		{
		}
	}
}

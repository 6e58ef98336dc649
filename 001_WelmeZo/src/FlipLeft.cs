using System;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
	#if DEBUG
	[Serializable]
	#endif
	public class FlipLeft : TrickBase
	{
		public override string TrickName { get; } = "FlipLeft";
		public override int Cost { get { return 10000; } }
		public override string Description { get { return AppResources.FlipLeftDescription; } }
        public override string ButtonLogo { get { return "images/MissionSystemImages/TrickLogos/sideFlipLeft.png"; } }
        public override void ClickEndedActionEvent(object sender, EventArgs args)

		{
			DroneDevice.DoFlip(Flip.Left);
		}
		public override void DisableTrick()
		{
		}
	}
}

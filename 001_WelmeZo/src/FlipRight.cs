using System;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
	#if DEBUG
	[Serializable]
	#endif
	public class FlipRight : TrickBase
	{
		public override string TrickName { get; } = "FlipRight";
		public override int Cost { get { return 10000; } }
		public override string Description { get { return AppResources.FlipRightDescription; } }
        public override string ButtonLogo { get { return "images/MissionSystemImages/TrickLogos/sideFlipRight.png"; } }
        public override void ClickEndedActionEvent(object sender, EventArgs args)

		{
			DroneDevice.DoFlip(Flip.Right);
		}
		public override void DisableTrick()
		{
		}
	}
}

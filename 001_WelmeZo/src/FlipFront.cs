using System;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
	#if DEBUG
	[Serializable]
	#endif
	public class FlipFront : TrickBase
	{
		public override string TrickName { get; } = "FlipFront";
		public override int Cost { get { return 100; } }
		public override string Description { get { return AppResources.FlipFrontDescription; } }
        public override string ButtonLogo { get { return "images/MissionSystemImages/TrickLogos/frontFlip.png"; } }

        public override void ClickEndedActionEvent(object sender, EventArgs args)

		{
			DroneDevice.DoFlip(Flip.Front);
		}

		public override void DisableTrick()
		{
		}
	}
}

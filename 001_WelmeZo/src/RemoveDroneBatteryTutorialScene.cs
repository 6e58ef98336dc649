/*
 * Tutorial page reminding the player to remove the drone battery. It shows one illustration above
 * the shared label, scaled to 0.75 on 4:3 and 16:10 screens.
 */
using System;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
	public class RemoveDroneBatteryTutorialScene : TutorialScene
	{
		private CCSprite Sprite;
		public RemoveDroneBatteryTutorialScene()
		{
		}

		protected override void AddedToScene()
		{
			base.AddedToScene();

			Label.Text = AppResources.RemoveBatteryAfterPlaying.ToUpper();

			Sprite = new CCSprite("TUTORIALS/BASIC/drone_remove_battery.png");
			// The bottom-centre anchor makes the sprite grow upward from 45 above the label, so
			// the gap holds at any scale.
			Sprite.AnchorPoint = new CCPoint(CCPoint.AnchorMiddle.X, CCPoint.AnchorLowerLeft.Y);
			Sprite.Position = new CCPoint(Bounds.Center.X, Label.PositionY + 45f);
			AddChild(Sprite);

			if (GlobalVariables.ScreenResolution == Resolution.Res4x3
			    || GlobalVariables.ScreenResolution == Resolution.Res16x10)
			{
				Sprite.Scale = 0.75f;
			}
		}
	}
}

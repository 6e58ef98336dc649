/*
 * Tutorial page for connecting the drone. It sets the shared label and shows two illustrations at
 * scale 0.7. They are stacked vertically by default and placed side by side on 4:3 and 16:10
 * screens.
 */
using System;
using CocosSharp;
using System.Timers;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
	public class ConnectDroneTutorialScene : TutorialScene
	{
		private CCSprite Connect1;
		private CCSprite Connect2;

		public ConnectDroneTutorialScene()
		{
		}

		protected override void AddedToScene()
		{
			base.AddedToScene();

			Label.Text = AppResources.ConnectDrone.ToUpper();

			Connect1 = new CCSprite("TUTORIALS/BASIC/connect_drone1");
			Connect1.Scale = 0.7f;
			Connect1.Position = VisibleBoundsWorldspace.Center + new CCPoint(0, -75);
			AddChild(Connect1);

			Connect2 = new CCSprite("TUTORIALS/BASIC/connect_drone2");
			Connect2.Scale = 0.7f;
			Connect2.Position = VisibleBoundsWorldspace.Center + new CCPoint(0, 200);
			AddChild(Connect2);

            if (GlobalVariables.ScreenResolution == Resolution.Res4x3
                || GlobalVariables.ScreenResolution == Resolution.Res16x10)
            {
                // On those screens the earlier positions are overwritten. Instead of 75 below and
                // 200 above centre, the sprites sit 220 right and 220 left of centre, with
                // Connect2 on the left.
                Connect1.Position = VisibleBoundsWorldspace.Center + new CCPoint(220f, 0f);
                Connect2.Position = VisibleBoundsWorldspace.Center + new CCPoint(-220f, 0f);
            }
        }
	}
}

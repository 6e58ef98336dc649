/*
 * Tutorial page that puts the upper-cased localized base-conquer hint in the shared label and
 * shows one illustration 110 points above the visible centre.
 */
using System;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
	public class BaseConquerDontCharge : TutorialScene
	{
		private CCSprite DontChargeBase;
		protected override void AddedToScene()
		{
			base.AddedToScene();

			Label.Text = AppResources.BaseConquerDontCharge.ToUpper();

			DontChargeBase = new CCSprite("TUTORIALS/BASE CONQUER/base_conquer_dont_charge.png");
			DontChargeBase.Position = VisibleBoundsWorldspace.Center + new CCPoint(0, 110);
			AddChild(DontChargeBase);

			if (GlobalVariables.ScreenResolution == Resolution.Res4x3
			    || GlobalVariables.ScreenResolution == Resolution.Res16x10)
			{
				// On 4:3 and 16:10 screens the picture shrinks to 0.8 and drops by 30, so it ends
				// up 80 above centre.
				DontChargeBase.Scale = 0.8f;
				DontChargeBase.PositionY -= 30f;
			}
		}
	}
}

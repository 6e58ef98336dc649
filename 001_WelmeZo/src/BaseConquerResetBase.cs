/*
 * Tutorial page that shows a yellow base with its turn-on button made visible, plus a hand sprite
 * beside it, under the upper-cased localized reset hint.
 */
using System;
using CocosSharp;
using WelmeZo.Localization.Resx;
using Device = Xamarin.Forms.Device;

namespace WelmeZo
{
	public class BaseConquerResetBase : TutorialScene
	{
		private CCSprite HandRight;
		private BaseCircle Base;
		protected override void AddedToScene()
		{
			base.AddedToScene();

			Label.Text = AppResources.BaseConquerResetBase.ToUpper();

			Base = new BaseCircle(CCColor3B.Yellow, "TUTORIALS/BASIC/base.png");
			Base.Position = VisibleBoundsWorldspace.Center + new CCPoint(0, 50);
			AddChild(Base);
            Base.TurnOnButton.Visible = true;

			HandRight = new CCSprite("TUTORIALS/MULTIPLAYER/RACE/hand right.png");

			// The hand's offset of 410 right and 140 down is taken from the base's already-set
			// position, so the base must be placed first.
			HandRight.Position = new CCPoint(Base.PositionX + 410, Base.PositionY - 140);
			AddChild(HandRight);
		}

		void StartAnimation()
		{
		}
	}
}

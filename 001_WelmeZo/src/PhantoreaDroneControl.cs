/*
 * Tutorial scene showing a hand holding a drone beside a tablet. The drone on the tablet traces a
 * loop while the held drone's picture changes with each leg. The sprites are placed by chained
 * offsets from the hand, which sits near the top-right corner.
 */
using System;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
	public class PhantoreaDroneControlScene : TutorialScene
	{
        public PhantoreaDroneControlScene() {}
		CCSprite HandSprite;
		CCSprite DroneHandSprite;
		CCSprite TabletSprite;
		CCSprite DroneSprite;

		protected override void AddedToScene()
		{
			base.AddedToScene ();

            Label.Text = AppResources.UseDroneForControl.ToUpper();

            // The hand sits 135 units below the top edge on Res19x10 screens and 220 units below
            // on all others.
            var screenSpecialY = GlobalVariables.ScreenResolution == Resolution.Res19x10 ? 135f : 220f;

			HandSprite = new CCSprite ("PHANTOREA/hand.png");
			HandSprite.Position = new CCPoint (VisibleBoundsWorldspace.MaxX - 125, VisibleBoundsWorldspace.MaxY - screenSpecialY);
			base.AddChild (HandSprite);

			DroneHandSprite = new CCSprite ("PHANTOREA/drone_front.png");
			DroneHandSprite.Position = HandSprite.Position + new CCPoint (-140, -135);
			base.AddChild (DroneHandSprite);

			TabletSprite = new CCSprite ("PHANTOREA/tablet.png");
			TabletSprite.Position = DroneHandSprite.Position + new CCPoint (-400, 0);
			base.AddChild (TabletSprite);

			DroneSprite = new CCSprite ("PHANTOREA/drone_top_game.png");
			DroneSprite.Position = TabletSprite.Position + new CCPoint (125, 75);
			base.AddChild (DroneSprite);

			StartAnimation ();
		}

		void StartAnimation()
		{
			
			var moveLeft = new CCMoveBy (1f, new CCPoint(-250,0));
			var moveLeftCallback = new CCCallFunc (() => {
				DroneHandSprite.Texture = new CCTexture2D("PHANTOREA/drone_front.png");
			});

			var moveDown = new CCMoveBy (1f, new CCPoint (0, -150));
			var moveDownCallback = new CCCallFunc (() => {
				DroneHandSprite.Texture = new CCTexture2D("PHANTOREA/drone_left.png");
			});

			var moveRight = new CCMoveBy (1f, new CCPoint(250,0));
			var moveRightCallback = new CCCallFunc (() => {
				DroneHandSprite.Texture = new CCTexture2D("PHANTOREA/drone_back.png");
			});

			var moveTop = new CCMoveBy (1f, new CCPoint (0, 150));
			var moveTopCallback = new CCCallFunc (() => {
				DroneHandSprite.Texture = new CCTexture2D("PHANTOREA/drone_right.png");
			});
				

			// Each callback swaps the held drone's image instantly, just before its leg. The legs
			// run left, down, right and up, 250 by 150 units over four seconds, and end where they
			// began, so the loop repeats without drift.
			var seq = new CCSequence (new CCFiniteTimeAction[] { moveLeftCallback, moveLeft, moveDownCallback, moveDown, moveRightCallback, moveRight, moveTopCallback, moveTop });

			DroneSprite.RepeatForever (seq);
		}


	}
}

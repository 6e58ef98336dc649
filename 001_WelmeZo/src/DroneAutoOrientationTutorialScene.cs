/*
 * Tutorial scene that draws a person seen from above with a drone placed above them, and loops the
 * drone's rotation to show it turning itself around. The drone starts turned by Angle degrees. It
 * turns back to zero over one second, holds for a second, snaps back to Angle, and holds again
 * before the next cycle.
 */
using System;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
	public class DroneAutoOrientationTutorialScene:TutorialScene
	{
		CCSprite PlayerSprite;
		CCSprite DroneSprite;

		/// <summary>
		/// Starting rotation of the drone sprite in degrees; StartAnimation rotates by its negative
		/// so each cycle ends at zero.
		/// </summary>
		float Angle = 60;

		public DroneAutoOrientationTutorialScene ()
		{
		}

		protected override void AddedToScene ()
		{
			base.AddedToScene ();

			Label.Text = AppResources.DroneAutoOrient.ToUpper ();

			PlayerSprite = new CCSprite ("YAW CALIBRATION TUTORIAL/man_top.png");
			PlayerSprite.Scale = 0.75f;
			PlayerSprite.Position = VisibleBoundsWorldspace.Center + new CCPoint (0f, -75f);
			AddChild (PlayerSprite,0);

			DroneSprite = new CCSprite ("YAW CALIBRATION TUTORIAL/drone top_rotate.png");
			DroneSprite.Rotation = Angle;
			DroneSprite.Scale = 0.5f;
			DroneSprite.Position = VisibleBoundsWorldspace.Center + new CCPoint (0f, 150f);
			AddChild (DroneSprite, 0);

			StartAnimation ();

		}

		void StartAnimation(){
			// CCScaleTo targets the 0.5 scale the drone already has, so it only adds a one-second
			// pause. The sequence runs 60 → 0 over 1 s, holds 1 s, jumps to 60 at once, then holds
			// 1 s.
			CCRotateBy rotateBy = new CCRotateBy (1f, -Angle);
			CCScaleTo scaleTo = new CCScaleTo (1f, 0.5f);
			CCRotateTo rotateTo = new CCRotateTo (0f, Angle);

			CCSequence sequenceAction = new CCSequence (rotateBy, scaleTo, rotateTo, scaleTo);

			DroneSprite.RepeatForever (sequenceAction);
		}
	}
}

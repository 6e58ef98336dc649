/*
 * Tutorial scene that shows matching the app's drone orientation to the real drone. It draws a
 * tablet at the centre with an orientation tool on its left and a virtual drone on its right. A
 * real drone sits above the tablet, turned by Angle. An arrow on a pivot node and the virtual
 * drone both rotate from 0 to Angle, pause, then snap back to 0. At the end of each turn they line
 * up with the real drone.
 */
using System;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
	public class MatchOrientationTutorialScene:TutorialScene
	{
		CCSprite TabletSprite;
		CCSprite JoystickSprite;
		CCSprite ArrowSprite;
		CCNode OrientationNode;
		CCSprite VirtualDroneSprite;
		CCSprite RealDroneSprite;

		/// <summary>
		/// The real drone is drawn at this rotation, and the animated sprites rotate by the same
		/// amount so they end up matching it.
		/// </summary>
		float Angle = 60f;

		public MatchOrientationTutorialScene ()
		{
		}

		protected override void AddedToScene ()
		{
			base.AddedToScene ();

			Label.Text = AppResources.MatchDroneOrient.ToUpper ();

			TabletSprite = new CCSprite ("YAW CALIBRATION TUTORIAL/tablet.png");
			TabletSprite.Position = VisibleBoundsWorldspace.Center;
			AddChild (TabletSprite, 10);

			JoystickSprite = new CCSprite ("YAW CALIBRATION TUTORIAL/orientation_tool.png");
			JoystickSprite.Position = VisibleBoundsWorldspace.Center + new CCPoint (-100f, 0f);
			AddChild (JoystickSprite, 20);

			OrientationNode = new CCNode ();
			// The node sits at the tool's centre, and the arrow is offset 58 to its left, so
			// turning the node swings the arrow around the tool.
			OrientationNode.Position = JoystickSprite.Position;
			AddChild (OrientationNode, 20);

			ArrowSprite = new CCSprite ("YAW CALIBRATION TUTORIAL/orientation_arrow.png");
			ArrowSprite.Position = new CCPoint (-58f, 0f);
			OrientationNode.AddChild (ArrowSprite);

			VirtualDroneSprite = new CCSprite ("YAW CALIBRATION TUTORIAL/drone top_ground_small.png");
			VirtualDroneSprite.Position = TabletSprite.Position + new CCPoint (100f, 0);
			AddChild (VirtualDroneSprite, 20);

			RealDroneSprite = new CCSprite ("YAW CALIBRATION TUTORIAL/drone top_ground_small.png");
			RealDroneSprite.Position = TabletSprite.Position + new CCPoint (0f, 205f);
			RealDroneSprite.Rotation = Angle;
			// Z order 0 puts the real drone below the tablet at 10 and the tool and virtual drone
			// at 20.
			AddChild (RealDroneSprite, 0);

			StartAnimation ();
		}

		void StartAnimation ()
		{
			CCRotateBy rotateBy = new CCRotateBy (1f, Angle);
			// Scaling to 1, which the sprites already have, only produces a one-second pause
			// before the rotation resets.
			CCScaleTo scaleTo = new CCScaleTo (1f, 1f);
			CCRotateTo rotateTo = new CCRotateTo (0f, 0f);


			CCSequence sequenceAction = new CCSequence (rotateBy, scaleTo, rotateTo);

			OrientationNode.RepeatForever (sequenceAction);
			VirtualDroneSprite.RepeatForever (sequenceAction);

		}
	}
}

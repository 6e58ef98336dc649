/*
 * Reuses the climb tutorial's looping timeline to show a descent: the drone starts above the lines
 * with the bar at 50%, the joystick is pushed down, the drone eases below the lines, and the bar
 * ends at 100%. The base class's RunAnimation calls these overridden stages, so their order and
 * timing come from there.
 */
using System;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo {
	public class ReachDownAutoAltitudeScene : ReachUpAutoAlitudeScene{
		protected override void AddedToScene() {
			base.AddedToScene();
			Label.Text = AppResources.ReachMinAltitude.ToUpper();
			JoystickMoving = new CCSprite("TUTORIALS/ACADEMY 4/joystick_down.png");
			JoystickMoving.AnchorPoint = new CCPoint(0.5f, 0f);
			// Anchored at its bottom edge. This sprite replaces the up sprite that the base just
			// created; that sprite stays a child, but the Stage0 run inside base.AddedToScene has
			// already hidden it.
			JoystickMoving.PositionY = Joystick.PositionY - Joystick.ScaledContentSize.Height;
			AddChild(JoystickMoving);
		}

		protected override void Stage0() {
			Joystick.Position = new CCPoint(220, Bounds.Center.Y + 40);
			Joystick.Visible = true;
			JoystickMoving.Visible = false;
			//thumb
			Thumb.Position = (Joystick.Position + new CCPoint(36, 58 + Joystick.ScaledContentSize.Height / 2));
			Thumb.Visible = true;
			//dron			
			Drone.Position = Lines.Position;
			Drone.PositionY += Lines.ScaledContentSize.Height * 0.7f;
			//progress bar
			ProgressBar.Percentage = 50f;
		}

		protected override void Stage1(float delta) {
			Joystick.Visible = false;
			JoystickMoving.Visible = true;
			//joystick
			JoystickMoving.Position = Joystick.Position - new CCPoint(0, Joystick.ScaledContentSize.Height / 2);
			var joyMoving = new CCEaseSineInOut(new CCMoveBy(delta, new CCPoint(0, -100)));
			JoystickMoving.AddAction(joyMoving);
			//thumb
			Thumb.AddAction(joyMoving);
		}

		protected override void Stage2(float delta) {
			Drone.AddAction(new CCEaseSineIn(new CCMoveTo(delta,
				new CCPoint(
					Drone.PositionX,
					Lines.PositionY - Lines.ScaledContentSize.Height * 0.7f))));
		}

		protected override void Stage3(float delta) {
			base.Stage3(delta);
			//progress bar
			ProgressBar.Percentage = 100f;
		}
	}
}

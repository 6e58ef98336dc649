/*
 * Loops a tutorial in which a thumb pushes a joystick up and a drone rises from the horizontal
 * lines by 0.7 of their height while a bar fills to 50%. The constructor places the lasting
 * sprites, and AddedToScene adds the moving joystick and starts a repeating timer. RunAnimation
 * resets everything through Stage0, then schedules Stage1 to Stage3 at fixed offsets. Subclasses
 * override the virtual stages to change direction and bar values while keeping this timeline.
 */
using System;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo {
	public class ReachUpAutoAlitudeScene : TutorialScene{
		protected CCSprite Joystick;
		protected CCSprite JoystickMoving;
		protected CCSprite Thumb;
		protected CCSprite Lines;
		protected CCSprite ProgressOutline;
		protected CCProgressTimer ProgressBar;
		protected CCSprite Drone;

		public ReachUpAutoAlitudeScene() {
			//Progress bar
			ProgressOutline = new CCSprite("TUTORIALS/Progress bar outline.png");
			ProgressOutline.Position = new CCPoint(Bounds.Center.X + 137, Bounds.Height - 136);
			AddChild(ProgressOutline);
			ProgressBar = new CCProgressTimer("TUTORIALS/Progress bar inside.png");
			ProgressBar.Type = CCProgressTimerType.Bar;
			ProgressBar.Midpoint = new CCPoint(0, 0);
			ProgressBar.BarChangeRate = new CCPoint(1, 0);
			ProgressBar.Percentage = 0f;
			ProgressBar.Position = ProgressOutline.Position;
			AddChild(ProgressBar);
			//Joystick
			Joystick = new CCSprite("TUTORIALS/ACADEMY 4/joystick");
			AddChild(Joystick);
			//Thumb
			Thumb = new CCSprite("TUTORIALS/ACADEMY 4/palec.png");
			AddChild(Thumb, 10);
			Thumb.AnchorPoint = new CCPoint(1, 1);
			//Drone
			Drone = new CCSprite("TUTORIALS/ACADEMY 4/drone_back smaller.png");
			Drone.Position = new CCPoint(Bounds.Center.X + 137, 404);
			AddChild(Drone);
			// On 4:3 and 16:10 screens the drone is lowered by 80 and the bar raised by 20. Lines
			// is created afterwards, so it picks up the adjusted drone position.
			if (GlobalVariables.ScreenResolution == Resolution.Res4x3 || GlobalVariables.ScreenResolution == Resolution.Res16x10) {
				Drone.PositionY -= 80;
				ProgressOutline.PositionY += 20;
				ProgressBar.PositionY += 20;
			}
			//lines
			Lines = new CCSprite("TUTORIALS/between_horizontal.png");
			Lines.Position = Drone.Position;
			AddChild(Lines);
		}

		protected override void AddedToScene() {
			Label.Text = AppResources.ReachMaxAltitude.ToUpper();

			base.AddedToScene();
			JoystickMoving = new CCSprite("TUTORIALS/ACADEMY 4/joystick_up.png");
			JoystickMoving.AnchorPoint = new CCPoint(0.5f, 1f);
			// Joystick is only placed by Stage0, which runs after this line, and Stage1
			// re-positions this sprite anyway.
			JoystickMoving.Position = Joystick.Position - new CCPoint(0, Joystick.ScaledContentSize.Height / 2);
			AddChild(JoystickMoving);
			var rate = 0.6f;
			var time = RunAnimation(rate);
			// The first cycle runs right away, then the schedule repeats it every cycle length,
			// which is 3.12 s at rate 0.6.
			Schedule(obj => { RunAnimation(rate); }, time);
		}


		protected virtual float RunAnimation(float rate) {
			Stage0();
			var start = rate * 0.2f;
			var stage1delta = rate * 2f;
			var stage2delta = rate * 2f;
			var stage3delta = rate * 2f;
			var currentTime = start;
			ScheduleOnce(obj => { Stage1(stage1delta); }, currentTime); //ustawia pozycje kciuka i strzałki
			// Stage2 starts one rate before Stage1's move ends, so the joystick and drone motions
			// overlap. At rate 0.6 the stages start at 0.12, 0.72 and 1.92 s, and the returned
			// cycle length is 3.12 s.
			currentTime += stage1delta - 1 * rate;
			ScheduleOnce(obj => { Stage2(stage2delta); }, currentTime); //ustawia dron
			currentTime += stage2delta;
			ScheduleOnce(obj => { Stage3(stage3delta); }, currentTime); //ustawia na pozycję wyjściową i zmienia procenty paska
			currentTime += stage3delta;
			return currentTime;
		}

		protected virtual void Stage0() {
			Joystick.Position = new CCPoint(220, Bounds.Center.Y + 40);
			Joystick.Visible = true;
			JoystickMoving.Visible = false;
			//thumb
			Thumb.Position = (Joystick.Position + new CCPoint(36, 58 + Joystick.ScaledContentSize.Height / 2));
			Thumb.Visible = true;
			//dron
			Drone.Position = Lines.Position;
			//progress bar
			ProgressBar.Percentage = 0f;
		}

		protected virtual void Stage1(float delta) {
			Joystick.Visible = false;
			JoystickMoving.Visible = true;
			//joystick
			JoystickMoving.Position = Joystick.Position + new CCPoint(0, Joystick.ScaledContentSize.Height / 2);
			var joyMoving = new CCEaseSineInOut(new CCMoveBy(delta, new CCPoint(0, 100)));
			JoystickMoving.AddAction(joyMoving);
			//thumb
			Thumb.Visible = true;
			Thumb.AddAction(joyMoving);
		}

		protected virtual void Stage2(float delta) {
			Drone.AddAction(new CCEaseSineIn(new CCMoveTo(delta,
				new CCPoint(Drone.PositionX, Lines.PositionY + Lines.ScaledContentSize.Height * 0.7f))));
		}

		/// <summary>
		/// Stage3 ignores its duration. The drone stays up until the next Stage0 puts it back on
		/// the lines.
		/// </summary>
		protected virtual void Stage3(float delta) {
			Joystick.Position = new CCPoint(220, Bounds.Center.Y + 40);
			Joystick.Visible = true;
			JoystickMoving.Visible = false;
			//progress bar
			ProgressBar.Percentage = 50f;
			//thumb
			Thumb.Visible = false;
		}
	}
}

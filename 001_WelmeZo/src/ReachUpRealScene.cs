/*
 * Shows a side-view drone rising from the horizontal lines by 0.7 of their height and then
 * hovering, while the bar goes from 0% to 50%, in a loop. AddedToScene builds the bar, swaps in
 * the side drone and the lines, and starts the loop. Each cycle, RunAnimation resets through
 * Stage0 and schedules Stage1.
 */
using System;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo {
	public class ReachUpRealScene : DroneAndPersonScene {
		protected CCSprite Lines;
		protected CCSprite ProgressOutline;
		protected CCProgressTimer ProgressBar;

		protected override void AddedToScene() {
			base.AddedToScene();
			//Progress bar
			ProgressOutline = new CCSprite("TUTORIALS/Progress bar outline.png");
			ProgressOutline.Position = new CCPoint(Bounds.Center.X - 137, Bounds.Height - 136);
			AddChild(ProgressOutline);
			ProgressBar = new CCProgressTimer("TUTORIALS/Progress bar inside.png");
			ProgressBar.Type = CCProgressTimerType.Bar;
			ProgressBar.Midpoint = new CCPoint(0, 0);
			ProgressBar.BarChangeRate = new CCPoint(1, 0);
			ProgressBar.Percentage = 0f;
			ProgressBar.Position = ProgressOutline.Position;
			AddChild(ProgressBar);
			//Label
			Label.Text = AppResources.ReachMaxAltitude.ToUpper();
			// The existing Drone sprite is removed and replaced by the side-view one that the
			// stages move.
			RemoveChild(Drone, true);
			Drone = new CCSprite("TUTORIALS/ACADEMY 2/Drone_side.png");
			Drone.Position = new CCPoint(Bounds.Center.X - 137, 380);
			AddChild(Drone);
			if (GlobalVariables.ScreenResolution == Resolution.Res4x3 || GlobalVariables.ScreenResolution == Resolution.Res16x10) {
				Drone.PositionY -= 80;
			}
			//lines
			Lines = new CCSprite("TUTORIALS/between_horizontal.png");
			Lines.Position = Drone.Position;
			AddChild(Lines);
			var rate = 1.0f;
			// With rate 1, RunAnimation returns 1.2 s, so the cycle repeats every 2.0 s and leaves
			// 0.8 s of hovering at the top.
			var time = RunAnimation(rate) + 0.8f;
			Schedule(obj => { RunAnimation(rate); }, time);
		}

		protected virtual float RunAnimation(float rate) {
			Stage0();
			var start = rate * 0.2f;
			var stage1delta = rate * 1f;
			var currentTime = start;
			ScheduleOnce(obj => { Stage1(stage1delta); }, currentTime); //ustawia dron
			currentTime += stage1delta;
			return currentTime;
		}

		protected virtual void Stage0() {
			Drone.Position = new CCPoint(Bounds.Center.X - 137, 380);
			if (GlobalVariables.ScreenResolution == Resolution.Res4x3 || GlobalVariables.ScreenResolution == Resolution.Res16x10) {
				Drone.PositionY -= 80;
			}
            //stopping animation
            Drone.StopAllActions();
			//progress bar
			ProgressBar.Percentage = 0f;
		}

		protected virtual void Stage1(float delta) {
			Drone.AddAction(new CCEaseSineInOut(new CCMoveBy(delta,
				new CCPoint(0, Lines.ScaledContentSize.Height * 0.7f))));
			var moveUp = new CCEaseSineInOut(new CCMoveBy(1f, new CCPoint(0, 9)));
			// The hover runs alongside the rise, so both moves add up. It goes 9 up and back over
			// 2 s and never ends on its own.
			Drone.RepeatForever(new CCSequence(moveUp, moveUp.Reverse()));
			//progress bar
			ScheduleOnce(obj => { ProgressBar.Percentage = 50f; }, delta);
		}
	}
}

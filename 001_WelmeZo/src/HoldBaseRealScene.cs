/*
 * Loops a side-view demo of flying to the base. The drone rises, tilts and glides sideways until
 * it is over the base, then hovers while a progress bar fills. The setup scene's horizontal
 * distance graphic is replaced with a vertical one, and a bar outline with a left-to-right filling
 * timer is added above. Each cycle first resets the sprites, then schedules the three stages at
 * offsets worked out from one duration.
 */
using System;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
	public class HoldBaseRealScene : HoldBaseSetupScene
	{
		CCSprite ProgressBar;
		CCProgressTimer Timer;
		CCPoint DroneDefaultPosition;

		protected override void AddedToScene()
		{
			base.AddedToScene();

			Label.Text = AppResources.ReachTheBaseInstruction.ToUpper();

			// The start point is 100 above where the setup scene placed the drone, and each cycle
			// resets to it.
			DroneDefaultPosition = Drone.Position + new CCPoint(0, 100);

			RemoveChild(Distance);
			Distance = new CCSprite("TUTORIALS/ACADEMY 3/between_vertical.png");

			Distance.AnchorPoint = new CCPoint(0, 0);
			Distance.Position = new CCPoint(136, 216);

			// On 4:3 and 16:10 screens the graphic is centred on the base and lowered by 20,
			// instead of sitting at the fixed (136, 216).
			if (GlobalVariables.ScreenResolution == Resolution.Res4x3 || GlobalVariables.ScreenResolution == Resolution.Res16x10)
			{
				Distance.AnchorPoint = new CCPoint(0.5f, 0);
				Distance.PositionX = Base.PositionX;
				Distance.PositionY -= 20;
			}
			AddChild(Distance, 0);

            ProgressBar = new CCSprite("TUTORIALS/Progress bar outline.png");
            ProgressBar.Position = new CCPoint(Bounds.Center.X, Bounds.Height - 136);
            AddChild(ProgressBar, 0);

            Timer = new CCProgressTimer("TUTORIALS/Progress bar inside.png");
			Timer.Type = CCProgressTimerType.Bar;
			// A zero midpoint with an x-only change rate makes the bar fill horizontally from its
			// left end.
			Timer.Midpoint = new CCPoint(0, 0);
			Timer.BarChangeRate = new CCPoint(1, 0);
			Timer.Percentage = 0;
			Timer.Position = ProgressBar.Position;
			AddChild(Timer, 0);

			RunAnimation(4f);
			// The 4 s repeat matches the cycle length given to RunAnimation.
			Schedule(obj => RunAnimation(obj), 4);
		}

		protected void RunAnimation(float duration)
		{
			// Any running hover or move is stopped before the drone is reset, so stacked actions
			// do not carry over between cycles.
			Drone.StopAllActions();
            ProgressBar.Visible = false;
            Drone.Position = DroneDefaultPosition;
			Distance.Visible = true;
			Timer.Visible = false;
            ProgressBar.Visible = false;

			// With duration 4: Stage1 lasts 0.8 s, and its rise runs for 0.96 s. Stage2 starts at
			// 0.4 s and glides for 2 s. Stage3 starts at 0.4 + 2 - 0.3 = 2.1 s and fills the bar
			// over 1.6 s, ending at 3.7 s, before the next reset at 4 s.
			var stage1dur = duration * 0.2f;
			var stage2dur = duration * 0.5f;
			var stage3dur = duration * 0.4f;

			Stage1(stage1dur);
			ScheduleOnce(dur => Stage2(stage2dur), stage1dur*0.5f);
			ScheduleOnce(dur => Stage3(stage3dur), stage1dur * 0.5f+stage2dur-0.3f);

		}

		public void Stage1(float duration)
		{
			Timer.Visible = false;
			Drone.AddAction(new CCEaseSineOut(new CCMoveBy(duration*1.2f, new CCPoint(0, 100))));
            ProgressBar.Visible = false;
        }

		public void Stage2(float duration)
		{
			Drone.AddAction(new CCEaseSineInOut(new CCRotateTo(0.1f, -25f)));
			// The shift is measured from the default X, so it brings the drone over the base only
			// because RunAnimation has reset the position first.
			Drone.AddAction(new CCEaseSineInOut(new CCMoveBy(duration, new CCPoint(Base.PositionX - DroneDefaultPosition.X, 0))));
			// The tilt is undone 0.3 s before the glide ends.
			ScheduleOnce(obj => Drone.AddAction(new CCEaseSineInOut(new CCRotateTo(0.1f, 0))),duration-0.3f);
		}

		public void Stage3(float duration)
		{
			Distance.Visible = false;
            ProgressBar.Visible = true;
			Timer.Visible = true;
			Timer.AddAction(new CCProgressFromTo(duration,0,100));

			var stage0 = new CCEaseSineInOut(new CCMoveBy(0.6f, new CCPoint(0, 10)));
			var stage1 = new CCEaseSineInOut(new CCMoveBy(0.8f, new CCPoint(17, 0)));

			Drone.RepeatForever(new CCSequence(stage0, stage0.Reverse()));
			Drone.RepeatForever(new CCSequence(stage1, stage1.Reverse()));
		}


	}
}

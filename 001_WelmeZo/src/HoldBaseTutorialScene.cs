/*
 * Loops a top-down demo of reaching the base. The drone stays centred above the base in draw order
 * while the base slides up to it. Once the base arrives, a progress bar is shown, the base's
 * circle marker is hidden, and the drone hovers. Stage0 resets the layout on every cycle, Stage1
 * moves the base, and Stage2 is scheduled for the moment Stage1's move ends.
 */
using System;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
	public class HoldBaseTutorialScene : TutorialScene
	{
		protected CCSprite Base, BaseCircle, Drone, ProgressBar;
		protected CCProgressTimer Timer;


		protected override void AddedToScene()
		{
			Label.Text = AppResources.ReachTheBaseInstruction.ToUpper();

			Drone = new CCSprite("TUTORIALS/ACADEMY 2/Drone top.png");
			Drone.Position = Bounds.Center;
			// Z-order 50 keeps the drone drawn over the base.
			AddChild(Drone, 50);

			Base = new CCSprite("TUTORIALS/ACADEMY 2/Base top.png");
			Base.Position = Drone.Position + new CCPoint(0, 1000f);

			BaseCircle = new CCSprite("TUTORIALS/ACADEMY 2/Base circle.png");
			// As a child of the base, the circle is placed at the base's own content centre and
			// moves with it.
			BaseCircle.Position = Base.ScaledContentSize.Center;
			Base.AddChild(BaseCircle, 0);

			AddChild(Base, 0);

			ProgressBar = new CCSprite("TUTORIALS/Progress bar outline.png");
			ProgressBar.Position = new CCPoint(Bounds.Center.X, Bounds.Height - 136);

			Timer = new CCProgressTimer("TUTORIALS/Progress bar inside.png");
			Timer.Type = CCProgressTimerType.Bar;
			Timer.Midpoint = new CCPoint(0, 0);
			Timer.BarChangeRate = new CCPoint(1, 0);
			Timer.Percentage = 0;
			Timer.Position = ProgressBar.Position;

			// The timer is drawn above the outline because of its higher z-order.
			AddChild(Timer, 1);
			AddChild(ProgressBar, 0);

			RunAnimation(3f);
			Schedule(obj => RunAnimation(obj), 3);
		}

		protected virtual void RunAnimation(float delta)
		{
			Stage0();

			// With delta 3, the base slides for 2.1 s. Stage2 then starts at 2.1 s and sets a bar
			// fill of 2 × 0.9 = 1.8 s.
			var d = delta * 0.7f;
			var stage2delta = delta - d;

			Stage1(d);
			ScheduleOnce(obj => Stage2(stage2delta), d);
		}

		protected virtual void Stage0()
		{
			Drone.Position = Bounds.Center;
			Base.Position = Drone.Position + new CCPoint(0, 800);
			ProgressBar.Visible = false;
			Timer.Visible = false;
			BaseCircle.Visible = true;

			// Only the drone's actions are stopped, which clears the previous cycle's hover loops.
			Drone.StopAllActions();
		}

		protected void Stage1(float duration)
		{
			Base.AddAction(new CCEaseSineOut(new CCMoveTo(duration, Drone.Position)));
		}

		protected void Stage2(float duration)
		{
			ProgressBar.Visible = true;
			Timer.Visible = true;
			Timer.AddAction(new CCProgressFromTo(2f * duration, 0, 100));

			BaseCircle.Visible = false;

			var stage0 = new CCEaseSineInOut(new CCMoveBy(1, new CCPoint(0, 9)));
			var stage1 = new CCEaseSineInOut(new CCMoveBy(1.3f, new CCPoint(14, 0)));

			Drone.RepeatForever(new CCSequence(stage0, stage0.Reverse()));
			Drone.RepeatForever(new CCSequence(stage1, stage1.Reverse()));
		}
	}
}

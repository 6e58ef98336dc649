/*
 * Simulates the altitude exercise on screen with a sprite. A takeoff click eases the sprite to
 * mid-screen over 2 s; only then does it start joystick-driven movement and a 0.1 s altitude
 * check. Crossing above the top line and below the bottom line each add 50 percent, in either
 * order. A land click stops both schedules and the timer, moves the sprite to the ground at 200
 * units per second, and then ends the level.
 */
using System;
using CocosSharp;

namespace WelmeZo
{
	public class DroneAcademyAutoAltitudeSimulator : LevelLayer
	{
		Joystick Joystick;

		CCSprite DroneSprite;

		/// <summary>
		/// Used only by Reset to zero the progress bar.
		/// </summary>
		int CurrentScore = 0;

		/// <summary>
		/// Floor height for the sprite: movement is clamped to it and landing targets it.
		/// </summary>
		float GroundPosition = 150;

		TimerLabel TimeLabel;

		bool TopReached = false;
		bool BottomReached = false;

		float TopPosition;
		float BottomPosition;

		CCDrawNode AltitudeLinesDrawNode;

		public DroneAcademyAutoAltitudeSimulator()
		{
		}

		protected override void AddedToScene()
		{
			base.AddedToScene();



			// The target lines are 200 units below the visible top and 250 above the visible
			// bottom; DrawAltitudeLines needs both values, so they are set just before it runs.
			TopPosition = VisibleBoundsWorldspace.MaxY - 200;
			BottomPosition = VisibleBoundsWorldspace.MinY + 250;

			DrawAltitudeLines();
		}

		protected override void AddAssets()
		{
			base.AddAssets();


			AltitudeLinesDrawNode = new CCDrawNode();
			AddChild(AltitudeLinesDrawNode, 0);


			TimeLabel = new TimerLabel("00:00:00", "fonts/Montserrat-SemiBold.ttf", 20);
			TimeLabel.AnchorPoint = new CCPoint(0, 0.5f);
			TimeLabel.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 200 - TimeLabel.ContentSize.Width / 2, VisibleBoundsWorldspace.MaxY - 50);
			AddChild(TimeLabel, 0);

			DroneSprite = new CCSprite("images/DroneAndBaseImages/DroneBack.png");
			// The starting height matches GroundPosition (150).
			DroneSprite.Position = new CCPoint(VisibleBoundsWorldspace.MidX, 150);
			DroneSprite.Scale = 0.6f;
			AddChild(DroneSprite, 0);


			LevelProgressBar.Visible = true;
			LevelProgressBar.Position = new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MaxY - 50);
		}
		void DrawAltitudeLines()
		{
			CCPoint PointLeftTop = new CCPoint(VisibleBoundsWorldspace.MinX, TopPosition);
			CCPoint PointRightTop = new CCPoint(VisibleBoundsWorldspace.MaxX, TopPosition);

			AltitudeLinesDrawNode.DrawLine(PointLeftTop, PointRightTop, CCColor4B.Green, CCLineCap.Butt);


			CCPoint PointLeftBottom = new CCPoint(VisibleBoundsWorldspace.MinX, BottomPosition);
			CCPoint PointRightBottom = new CCPoint(VisibleBoundsWorldspace.MaxX, BottomPosition);

			AltitudeLinesDrawNode.DrawLine(PointLeftBottom, PointRightBottom, CCColor4B.Green, CCLineCap.Butt);
		}

		protected override void AddButtons()
		{
			base.AddButtons();
			AutoStartButton = Button.GetAutoStartButton(VisibleBoundsWorldspace, true);
			AutoStartButton.Click_ended += HandleAutoTakeoffClick;
			AddChild(AutoStartButton, 0);

			AutoLandButton = Button.GetAutoStartButton(VisibleBoundsWorldspace, false);
			AutoLandButton.Click_ended += HandleAutoLandClick;

			AddChild(AutoLandButton, 0);

			AutoLandButton.Disable();
			AutoLandButton.Visible = false;



			Joystick = new Joystick(false, 85);
			// Only the vertical axis is enabled, and it is bidirectional, so the stick reads above
			// and below its midpoint.
			Joystick.EnableBidirectionalThrottle = true;
			Joystick.EnableSlot = false;
			Joystick.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 200, VisibleBoundsWorldspace.MidY);
			Joystick.ZOrder = 10;
			Joystick.EnableX = false;
			Joystick.EnableY = true;
			AddChild(Joystick, 0);

		}

		void HandleAutoTakeoffClick(object sender, EventArgs e)
		{
			// Takeoff takes 2 s with an ease-in at rate 0.4, to the screen center, which lies
			// between the two target lines.
			CCMoveTo autoStart = new CCMoveTo(2, new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MidY));
			CCEaseIn autoStartEased = new CCEaseIn(autoStart, 0.4f);

			// Movement and altitude checks start only after the takeoff move ends, so the joystick
			// cannot steer during takeoff.
			CCCallFunc jumpToFlying = new CCCallFunc(() =>
			{
				Schedule(ScheduleDroneFlying, 0.01f);
				Schedule(ScheduleAltitudeCheck, 0.1f);
			});

			CCSequence action = new CCSequence(autoStartEased, jumpToFlying);

			DroneSprite.RunAction(action);

			AutoStartButton.Disable();
			AutoStartButton.Visible = false;

			AutoLandButton.Enable();
			AutoLandButton.Visible = true;

			TimeLabel.startTimer();
		}

		void HandleAutoLandClick(object sender, EventArgs e)
		{
			float distance = DroneSprite.PositionY - GroundPosition;

			// Descent time is proportional to height: from y = 550, distance 400 gives 2 s, and a
			// sprite already on the ground takes 0 s.
			float timeFactor = distance / 200;

			CCMoveTo autoLand = new CCMoveTo(timeFactor, new CCPoint(VisibleBoundsWorldspace.MidX, GroundPosition));

			CCCallFunc endLevel = new CCCallFunc(() =>
			{
				EndLevelProcedure();
			});

			CCSequence action = new CCSequence(autoLand, endLevel);

			DroneSprite.RunAction(action);

			AutoStartButton.Enable();
			AutoStartButton.Visible = true;

			AutoLandButton.Disable();
			AutoLandButton.Visible = false;



			// Stopping both schedules freezes progress at the moment of the click, and the timer
			// stops with them.
			Unschedule(ScheduleAltitudeCheck);
			Unschedule(ScheduleDroneFlying);


			TimeLabel.stopTimer();

            AutoLandButton.StopAllActions();
            AutoLandButton.Scale = 1;
		}

		void ScheduleDroneFlying(float delta)
		{
			// With a deadzone of 10, the sprite rises when the stick reads above 137 and falls
			// when it reads below 117, by 2 units per tick.
			int deadzone = 10;

			if (Joystick.GetPositionY(true) > 127+deadzone)
			{
				DroneSprite.PositionY += 2;
			}
			else if (Joystick.GetPositionY(true) < 127-deadzone)
			{
				DroneSprite.PositionY -= 2;
			}

			// Only the floor is clamped; there is no ceiling.
			DroneSprite.PositionY = DroneSprite.PositionY < GroundPosition ? GroundPosition : DroneSprite.PositionY;
		}

		void ScheduleAltitudeCheck(float delta)
		{
			// Each line counts once, through its flag, and crossing must be strict: being exactly
			// on a line does not count.
			if (DroneSprite.PositionY > TopPosition && !TopReached)
			{
				LevelProgressBar.Percentage += 50;
				TopReached = true;

				GlobalVariables.AudioEngine.PlaySound("enter.mp3");
			}

			if (DroneSprite.PositionY < BottomPosition && !BottomReached)
			{
				LevelProgressBar.Percentage += 50;
				BottomReached = true;

				GlobalVariables.AudioEngine.PlaySound("enter.mp3");
			}

			// Runs on every 0.1 s tick once both flags are set.
			if (TopReached && BottomReached)
			{
				StartPulsatingEffect();
			}
		}

		void EndLevelProcedure()
		{
			// Success passes the stopped timer's value; otherwise Int32.MaxValue is passed, which
			// CalculateScore turns into 0 stars.
			if (TopReached && BottomReached)
			{
				EndLevel(TimeLabel.Time, false, false);
			}
			else
			{
				EndLevel(Int32.MaxValue, false, false);
			}
            Joystick.ReturnJoystickToDefault();
		}

		protected override int CalculateScore(int time)
		{
			// Thresholds here are 20, 40 and 60 seconds: 45 000 ms gives 45 and 1 star.
			time = time / 1000;
			int starsScore = 0;
			if (time < 20)
				starsScore = 3;
			else if (time < 40)
				starsScore = 2;
			else if (time < 60)
				starsScore = 1;

			return starsScore;

		}

		public override void Reset()
		{
			CurrentScore = 0;
			LevelProgressBar.Percentage = CurrentScore;

			TopReached = false;
			BottomReached = false;

			// Puts the sprite back on the ground and zeroes the bar and flags for a new attempt.
			DroneSprite.Position = new CCPoint(VisibleBoundsWorldspace.MidX, GroundPosition);
			TimeLabel.resetTimer();
		}

		public override void PopOut()
		{
			RemoveFromParent(true);
			Dispose();
		}
	}
}

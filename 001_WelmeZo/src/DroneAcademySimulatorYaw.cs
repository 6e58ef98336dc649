/*
 * Simulated yaw exercise. After auto take-off, a 0.05 s loop turns the drone by the joystick's X
 * deflection and fills the progress bar with the share of a full 360° turn. When the bar first
 * reaches 100 the player is prompted to land. HandleAutoLandClick then lands, waits for the
 * drone's actions and ends the level. Angle is shared between the loop, Drone.Rotation and Reset.
 */
using System;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
    public class DroneAcademySimulatorYaw : AcademySimulatorLayer
    {
        TimerLabel TimeLabel;

        /// <summary>
        /// Counts turning ticks so the sound plays on every second one.
        /// </summary>
        int Counter;

        Joystick Joystick;

        public DroneAcademySimulatorYaw()
        {

        }

        protected override void AddedToScene()
        {

            // Sprite frames go into the shared cache before base.AddedToScene runs.
            CCSpriteFrameCache.SharedSpriteFrameCache.AddSpriteFrames("images/DroneAndBaseImages/SpriteSheetRalveVo.plist", "images/DroneAndBaseImages/SpriteSheetRalveVo.png");


            base.AddedToScene();
        }

        protected override void AddButtons()
        {
            base.AddButtons();
            Joystick = new Joystick(false, 100);
            Joystick.EnableSlot = false;
            Joystick.Position = new CCPoint(200, 200);
            Joystick.Scale = 0.5f;
            Joystick.ZOrder = 10;
            Joystick.EnableX = true;
            // Only horizontal stick movement is read; it sets the turn direction and rate.
            Joystick.EnableY = false;
            AddChild(Joystick);

            AutoLandButton.Visible = false;
            AutoLandButton.Disable();
        }
        protected override void AddAssets()

        {
            base.AddAssets();

            TimeLabel = new TimerLabel("00:00:00", "fonts/Montserrat-SemiBold.ttf", 45);
            TimeLabel.AnchorPoint = new CCPoint(0, 0.5f);
            TimeLabel.Position = new CCPoint(VisibleBoundsWorldspace.MidX - TimeLabel.ContentSize.Width / 2, VisibleBoundsWorldspace.MaxY - 80);

            AddChild(TimeLabel);

            Base.Visible = false;
            // The base is hidden, and the drone starts at its position.
            SetPosition(Base.PositionX, Base.PositionY);

            LevelProgressBar.Visible = true;
            LevelProgressBar.PositionX = VisibleBoundsWorldspace.MidX;
            LevelProgressBar.PositionY = TimeLabel.PositionY - 75;
        }
        protected override void HandleAutoTakeoffClick(object sender, EventArgs args)
        {
            base.HandleAutoTakeoffClick(sender, args);

            Schedule(ScheduleTurning, 0.05f);
            AutoLandButton.Enable();
            AutoLandButton.Visible = true;

            AutoStartButton.Disable();
            AutoStartButton.Visible = false;

            TimeLabel.resetTimer();
            TimeLabel.startTimer();

            Speaker.speak(AppResources.TurnYourDroneBy360);
        }

        protected override void HandleAutoLandClick(object sender, EventArgs args)
        {
            // Landing is refused until a full turn is recorded.
            if (LevelProgressBar.Percentage >= 100)
            {
                StopAutolandPulsate();
                AutoLand(this.X, this.Y, 0);
                // Cancels ScheduleTurning so the angle and bar stop changing during landing.
                UnscheduleAll();
                AutoLandButton.Disable();
                TimeLabel.stopTimer();

                StopAutolandPulsate();

                Schedule(t =>
                {
                    if (Drone.NumberOfRunningActions == 0)
                    {
                        StopAllProp();
                        UnscheduleAll();
                        EndLevel(TimeLabel.Time, false);
                    }

                }, 0.1f);
            }
        }

        void ScheduleTurning(float delta)
        {
            float positionX = Joystick.GetPositionX();

            // Captured before this tick's update, so the landing prompt fires only on the tick the
            // bar crosses 100.
            bool wasBelowFull = LevelProgressBar.Percentage < 100;

            float deltaPosition = Math.Abs(positionX - 127);

            float AngleSpeedDegrees = 0;

            // Deflection is measured from 127. Under 20 is a dead zone, 20 to 49 turns 1°, 50 to
            // 74 turns 2°, and 75 or more turns 3° per tick. At 3° per 0.05 s, a full turn takes
            // 120 ticks (6 s).
            if (deltaPosition < 50 && deltaPosition >= 20)
            {
                AngleSpeedDegrees = 1;
            }
            else if (deltaPosition < 75 && deltaPosition >= 50)
            {
                AngleSpeedDegrees = 2;
            }
            else if (deltaPosition >= 75)
            {
                AngleSpeedDegrees = 3;
            }

            if (AngleSpeedDegrees != 0 && LevelProgressBar.Percentage < 100)
            {
                Counter++;
                if (Counter == 2)
                {
                    GlobalVariables.AudioEngine.PlaySound("Charged.mp3");
                    Counter = 0;
                }
            }

            // Stick left of centre raises Angle and right of centre lowers it; the sprite rotation
            // is the negated angle.
            Angle = positionX < 127 ? Angle + AngleSpeedDegrees : Angle - AngleSpeedDegrees;

            if (LevelProgressBar.Percentage < 100)
            {
                // The absolute value lets either direction count, so an Angle of −180 gives 50 %.
                // Once at 100 the bar stops updating, though the drone keeps turning.
                float percentage = Math.Abs((Angle / 360) * 100);
                CCProgressFromTo progressFromTo = new CCProgressFromTo(delta, LevelProgressBar.Percentage, percentage);
                LevelProgressBar.ProgressBar.AddAction(progressFromTo);
                LevelProgressBar.Percentage = percentage;
            }

            Drone.Rotation = -Angle;

            if (wasBelowFull && LevelProgressBar.Percentage >= 100)
            {

                Speaker.speak(AppResources.YouCanLandNow);
                StartAutolandPulsate();
            }
        }

        public override void Reset()
        {
            AutoStartButton.Enable();
            AutoStartButton.Visible = true;


            AutoLandButton.Disable();
            AutoLandButton.Visible = false;

            BackspaceButton.Enable();

            TimeLabel.resetTimer();
            LevelProgressBar.Percentage = 0;
            Drone.Scale = baseScale;
            // Angle, rotation and position return to the start so progress begins again from 0.
            Angle = 0;
            Drone.Rotation = Angle;

            X = Base.PositionX;
            Y = Base.PositionY;
            SetPosition(X, Y);
        }

        protected override int CalculateScore(int time)
        {
            // For example, 24 000 ms becomes 24 s and 2 stars.
            time = time / 1000;

            int starsNumber = 0;



            if (time < 15)

            {

                starsNumber = 3;

            }

            else if (time < 25)

            {

                starsNumber = 2;

            }

            else if (time < 30)

            {

                starsNumber = 1;

            }

            return starsNumber;

        }
    }
}

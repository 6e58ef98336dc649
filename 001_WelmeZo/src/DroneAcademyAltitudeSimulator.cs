/*
 * Simulates a drone's vertical flight on screen from a joystick that reads only the Y axis, and
 * scores the player for holding the drone between two altitude lines. ScheduleDroneFlying runs
 * every 0.01 s: it low-pass filters the stick into thrust, integrates that into VelocityY and
 * FinalPositionY, and moves DroneSprite. ScheduleAltitudeCheck runs every 0.1 s and reads the
 * sprite's Y to add score. The level ends once the score is 100 and the drone is back on the
 * ground, which unschedules both loops; Reset schedules them again.
 */
using System;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
    public class DroneAcademyAltitudeSimulator : LevelLayer
    {
        Joystick Joystick;
        CCSprite DroneSprite;
        /// <summary>
        /// Eleven throttle-curve points, filled once by CalculateThrottleValues. GetRealThrottle
        /// reads entries i and i+1 for indexes up to 9, so the table must keep all 11 entries.
        /// </summary>
        readonly int[] LookUpThrottleRC = new int[11];
        CCDrawNode AltitudeDrawNode;

        /// <summary>
        /// Screen Y of the drone at zero simulated altitude. ScheduleAltitudeCheck compares
        /// PositionY to it with ==, which works because the ground clamp assigns this exact value.
        /// </summary>
        float GroundPosition = 25;
        int CurrentScore;
        TimerLabel TimeLabel;
        bool TimerStarted;
        float MinimalAltitude;
        float MaximalAltitude;

        const double g = 9.81; // [m/s 2 ] gravitational acceleration
        const double m = 0.07; // [kg] mass of your drone
        const double s = 0.0; // [m 2 ] surface area, << 0.0936 (upper surface of your drone)
        const double ro = 1.29; // [kg/m 3 ] air density, << 1.29 density of the air at Sea level)
        const double RC = 0.05;//value taken from Cleanflight documentation
        double Thrust;
        double VelocityY;
        double FinalPositionY;
        bool LandedSpoken;

        float rangeMinValue = 0;

        public DroneAcademyAltitudeSimulator()
        {

            CalculateThrottleValues();

        }
        protected override void AddedToScene()
        {

            base.AddedToScene();
            // Physics runs ten times as often as scoring, so sprite moves are integrated finely
            // while the score grows in coarser steps.
            Schedule(ScheduleDroneFlying, 0.01f);
            Schedule(ScheduleAltitudeCheck, 0.1f);
        }

        protected override void AddAssets()
        {
            base.AddAssets();

            TimeLabel = new TimerLabel("00:00:00", "fonts/Montserrat-SemiBold.ttf", 20);
            TimeLabel.AnchorPoint = new CCPoint(0, 0.5f);
            TimeLabel.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 200 - TimeLabel.ContentSize.Width / 2, VisibleBoundsWorldspace.MaxY - 50);

            AddChild(TimeLabel);

            DrawAltitudeLines();

            DroneSprite = new CCSprite("images/DroneAndBaseImages/DroneBack.png");
            DroneSprite.Position = new CCPoint(VisibleBoundsWorldspace.MidX, GroundPosition); //position down
            DroneSprite.Scale = 0.6f;

            AddChild(DroneSprite);

            LevelProgressBar.Visible = true;
            LevelProgressBar.Position = new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MaxY - 50);



        }

        private void DrawAltitudeLines()
        {
            // With a visible MaxY of 768, the scoring band spans Y 268 to 668, and the drone
            // scores only strictly between the two lines.
            MinimalAltitude = VisibleBoundsWorldspace.MaxY - 500;
            MaximalAltitude = VisibleBoundsWorldspace.MaxY - 100;

            AltitudeDrawNode = new CCDrawNode();
            AddChild(AltitudeDrawNode);

            AltitudeDrawNode.DrawLine(new CCPoint(VisibleBoundsWorldspace.MinX, MaximalAltitude), new CCPoint(VisibleBoundsWorldspace.MaxX, MaximalAltitude), CCColor4B.Green, CCLineCap.Butt);
            AltitudeDrawNode.DrawLine(new CCPoint(VisibleBoundsWorldspace.MinX, MinimalAltitude), new CCPoint(VisibleBoundsWorldspace.MaxX, MinimalAltitude), CCColor4B.Green, CCLineCap.Butt);


        }

        protected override void AddButtons()
        {
            base.AddButtons();
            Joystick = new Joystick(false, 85);
            Joystick.EnableSlot = true;
            Joystick.Position = new CCPoint(200, 200);
            Joystick.ZOrder = 10;
            Joystick.EnableX = false;
            Joystick.EnableY = true;

            AddChild(Joystick);
        }
        void ScheduleDroneFlying(float delta)
        {
            int input_throttle = 0;
            if (Joystick.GetPositionY() != 0)
            {
                // With rangeMinValue at 0 the factor is 1, so the stick's Y value becomes the
                // throttle unchanged. A Y of 0 skips the mapping and leaves the throttle at 0.
                input_throttle = (int)(Joystick.GetPositionY() * ((255 - rangeMinValue) / 255) + rangeMinValue);
            }

            double input_PWM = input_throttle / 255.0;
            // This is a first-order low-pass. With delta 0.01 and RC 0.05 the factor is 0.01/0.06
            // ≈ 0.167, so each step moves Thrust about a sixth of the way toward input_PWM and the
            // response lags the stick.
            double Thrust_Low_Pass_Re = (delta / (RC + delta));
            Thrust = input_PWM * Thrust_Low_Pass_Re + (1 - Thrust_Low_Pass_Re) * Thrust;

            

            // This represents the force pushing the actuators
            double F_Thrust = Thrust - 0.6867;

            //These are the forces N against the push of the actautors
            double F_Inflow_Thrust = Math.Sign(VelocityY) * (VelocityY * VelocityY / 2) * s * ro;
            // Thrust after taking inflo into account
            double Thrust_Real = (F_Thrust - F_Inflow_Thrust) / m;
            // 0.6867 equals m × g from the constants (0.07 × 9.81), so Thrust must exceed it
            // before acceleration turns upward. With s at 0.0 the inflow term is zero, and a held
            // PWM of 1.0 gives (1.0 − 0.6867) / 0.07 ≈ 4.48 units/s² of climb. Velocity and then
            // position advance by Euler steps of value × delta.
            VelocityY = VelocityY + Thrust_Real * delta;


            FinalPositionY = FinalPositionY + VelocityY * delta;
            // Positive altitude maps linearly to screen Y at MaxY / 2.5 pixels per unit, for
            // example 307.2 px for a 768-high view.
            if (FinalPositionY > 0)
            {
                DroneSprite.PositionY = GroundPosition + (float)FinalPositionY * (VisibleBoundsWorldspace.MaxY / 2.5f);
            }
            else
            {
                // At or below ground the state is clamped. Zeroing VelocityY keeps downward speed
                // from building up while landed, so lift-off starts from rest.
                VelocityY = 0;
                FinalPositionY = 0;
                DroneSprite.PositionY = GroundPosition;
            }


        }
        /// <summary>
        /// Builds one curve point per tenth of stick travel and scales each from 0..10000 to
        /// 1000..2048. At i=0, tmp is −68 and 6800 − 68 × 100 = 0, giving 1000. At i=7, 80 × 4 /
        /// 1024 truncates to 0 and 6800 + 2 × 20 = 6840, giving 1716. At i=10 the point is 10000,
        /// giving 2048.
        /// </summary>
        private void CalculateThrottleValues()
        {
            int thrMid8 = 68;
            int thrExpo8 = 80;

            int VMotor_Stop = 1000;
            int VMotor_Max = 2048;

            for (int i = 0; i < 11; i++)
            {
                int tmp = 10 * i - thrMid8;
                int y = thrMid8;
                // Above the midpoint the divisor becomes 32, the distance from 68 to 100, so the
                // curve meets its end at i=10 just as it does at i=0.
                if (tmp > 0)
                {
                    y = 100 - y;

                }

                LookUpThrottleRC[i] = 100 * thrMid8 + tmp * (thrExpo8 * (tmp * tmp) / (y * y) + 100 - thrExpo8);
                LookUpThrottleRC[i] = VMotor_Stop + (VMotor_Max - VMotor_Stop) * LookUpThrottleRC[i] / 10000; //find the real throttle
            }
        }

        /// <summary>
        /// Maps 0..255 to 1000..2000, clamps, and rescales to 0..2559 so that dividing by 256 gives
        /// an index of 0..9, then interpolates toward index+1. For example, 255 becomes 2000 after
        /// the clamp, then 2559, index 9, and 1844 + 255 × 204 / 256 = 2047, so it returns 261. An
        /// input of 0 returns 0.
        /// </summary>
        int GetRealThrottle(int inputThrottle)
        {
            //Change our input value (0 - 255)to the actual throttle command to be sent to the ESCs (1000-2000)
            inputThrottle = inputThrottle * 4 + 1000;

            //That value is clamped between 1000-2000;
            int VMotor_Stop = 1000; //In Beta Flights ESCs 0-1000 = off
            int VMotor_Max = 2000;

            int clampedThrottle = CCMathHelper.Clamp(inputThrottle, VMotor_Stop, VMotor_Max); // Throttle value we are using

            clampedThrottle = (clampedThrottle - VMotor_Stop) * 2559 / (VMotor_Max - VMotor_Stop);
            int indexValue = clampedThrottle / 256;

            int motorThrottle = LookUpThrottleRC[indexValue] + (clampedThrottle - (indexValue * 256)) * (LookUpThrottleRC[indexValue + 1] - LookUpThrottleRC[indexValue]) / 256;

            motorThrottle = ((motorThrottle - 1000) / 4);
            return motorThrottle;
        }

        void ScheduleAltitudeCheck(float delta)
        {
            // The timer starts on the first tick the stick is off zero, not when the scene is
            // entered.
            if (Joystick.GetPositionY() != 0 && !TimerStarted)
            {
                TimeLabel.startTimer();
                TimerStarted = true;
            }


            // Inside the band the score rises 2 per 0.1 s tick, so 50 ticks (5 s) take it from 0
            // to 100. The clamp then holds it there.
            if (DroneSprite.PositionY > MinimalAltitude && DroneSprite.PositionY < MaximalAltitude)
            {
                if (CurrentScore != 100)
                {
                    GlobalVariables.AudioEngine.PlaySound("Charged.mp3");
                    CurrentScore += 2;
                    CurrentScore = CCMathHelper.Clamp(CurrentScore, 0, 100);
                }
                else
                {
                    if (!LandedSpoken)
                    {
                        Speaker.speak(AppResources.YouCanLandNow);
                        LandedSpoken = true;
                    }
                }
            }
            else
            {
                // Ending needs both a full score and the sprite exactly on the ground, that is,
                // after the ground clamp has run.
                if (DroneSprite.PositionY == GroundPosition)
                {
                    if (CurrentScore == 100)
                    {
                        EndLevel(TimeLabel.Time, false, true);
                        // Both loops stop, so neither the drone nor the score changes after
                        // EndLevel.
                        Unschedule(ScheduleAltitudeCheck);
                        Unschedule(ScheduleDroneFlying);
                        TimeLabel.stopTimer();
                        Joystick.ReturnJoystickToDefault();

                    }
                }
            }


            // The bar animates from its old percentage to the new score over one check interval.
            CCProgressFromTo progressFromTo = new CCProgressFromTo(delta, LevelProgressBar.Percentage, CurrentScore);
            LevelProgressBar.ProgressBar.AddAction(progressFromTo);

            LevelProgressBar.Percentage = CurrentScore;
        }
        protected override int CalculateScore(int time)
        {
            // Time arrives in milliseconds. For example, 35 000 ms becomes 35 s and 2 stars, and
            // 60 s or more gives 0 stars.
            time = time / 1000;

            int starsNumber = 0;

            if (time < 20)
            {
                starsNumber = 3;
            }
            else if (time < 40)
            {
                starsNumber = 2;
            }
            else if (time < 60)
            {
                starsNumber = 1;
            }

            return starsNumber;
        }
        public override void Reset()
        {
            CurrentScore = 0;
            LevelProgressBar.Percentage = CurrentScore;

            Schedule(ScheduleAltitudeCheck, 0.1f);
            Schedule(ScheduleDroneFlying, 0.01f);

            TimeLabel.resetTimer();
            TimerStarted = false;
            LandedSpoken = false;
        }

        public override void PopOut()
        {

            RemoveFromParent(true);
            Dispose();
        }
    }

}

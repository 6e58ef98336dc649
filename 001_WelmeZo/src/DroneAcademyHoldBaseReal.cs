/*
 * Takes a real drone over Bluetooth LE through auto-start, altitude hold and landing, and scores
 * ticks where the drone reports a game hit while flying. HandleAutoStartClick sends queries, and
 * ScheduleBatteryCheck follows 0.1 s later to check levelling and start time, send centred sticks
 * and start ScheduleAutostart. That hands off after 0.9 s to ScheduleAltitudeSend, which starts
 * the 0.1 s ScheduleHold scoring loop. HandleAutoLandClick cancels those stages and runs
 * ScheduleLand, and either loop ends the level once the drone status is Disarmed.
 */
using System;
using CocosSharp;
using Emgu.CV;
using Emgu.CV.Util;
using Emgu.CV.CvEnum;
using Java.Lang;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
    public class DroneAcademyHoldBaseReal : LevelLayer, IDroneAcademyReal
    {
        /// <summary>
        /// Seconds accumulated by ScheduleAutostart and compared with AutoStartTimeDuration to end
        /// the climb phase.
        /// </summary>
        private float AutoStartTime;
        private float AutoStartTimeDuration;
        private int Score;
        private TimerLabel TimeLabel;
        private bool LandSpoken;

        protected override void AddedToScene()
        {

            base.AddedToScene();
			PopIn ();
        }

        protected override void AddButtons()
        {
            base.AddButtons();
			this.AutoStartButton = Button.GetAutoStartButton(VisibleBoundsWorldspace, true);
            AutoStartButton.Click_ended += HandleAutoStartClick;
            AddChild(AutoStartButton);

            AutoLandButton = Button.GetAutoStartButton(VisibleBoundsWorldspace, false);
            AutoLandButton.Click_ended += HandleAutoLandClick;
            AddChild(AutoLandButton);
            // The land button starts hidden and disabled; CheckDroneStatus and Reset decide when
            // it appears.
            AutoLandButton.Visible = false;
            AutoLandButton.Disable();
        }

        protected override void AddAssets()
        {
            TimeLabel = new TimerLabel("00:00:00", "fonts/Montserrat-SemiBold.ttf", 45);
            TimeLabel.AnchorPoint = new CCPoint(0, 0.5f);
            TimeLabel.Position = new CCPoint(VisibleBoundsWorldspace.MidX - TimeLabel.ContentSize.Width / 2, VisibleBoundsWorldspace.MidY + 250);

            AddChild(TimeLabel);

            base.AddAssets();
            LevelProgressBar.Visible = true;
        }

        private void HandleAutoStartClick(object sender, EventArgs args)
        {
            GlobalVariables.ControlScreenLayer.joystick.StartYawCompensation = 0;
            GlobalVariables.imu.SetStartYawAngle(0);
            App.BLEMessage.MSPquery(108);
			App.BLEMessage.MSPquery(102);

			App.BLEMessage.check_battery_status();
            ScheduleOnce(ScheduleBatteryCheck, 0.1f);
        }

        private void ScheduleBatteryCheck(float delta)
        {
            // If the drone is not level, the start is blocked entirely: the uncalibrated overlay
            // is added at int.MaxValue z-order and no flight state changes.
            if (!GlobalVariables.ControlScreenLayer.joystick.DroneLeveled)
            {
                GlobalVariables.ControlCocosSharpScene.AddChild(new DroneUncalibratedLayer(false), int.MaxValue);
                return;
            }
            AutoStartTimeDuration = CalculateAutoStartTime();

            // A duration of zero or less leads only to the spoken warning, and no RC values are
            // sent.
            if (AutoStartTimeDuration > 0)
            {
                Score = 0;
                AutoStartTime = 0;
                GlobalVariables.ControlScreenLayer.joystick.AutoStarting = true;
                // Throttle 0 and 127 on every other axis make the first raw RC frame a
                // centred-stick frame.
                App.BLEMessage.MwGui.dnb_throttle = 0;
                App.BLEMessage.MwGui.dnb_yaw = 127;
                App.BLEMessage.MwGui.dnb_roll = 127;
                App.BLEMessage.MwGui.dnb_pitch = 127;
                App.BLEMessage.MwGui.dnb_vert_spd = 127;
                App.BLEMessage.send_raw_rc();
                App.BLEMessage.MSPquery(151);
                App.BLEMessage.MSPquery(162);

                GlobalVariables.imu.FirstTouchDiff();
                Schedule(ScheduleAutostart, 0.1f);

                TimeLabel.resetTimer();
                TimeLabel.startTimer();
                Speaker.speak(AppResources.HoverOverBase);
                GlobalVariables.drone_status = GlobalVariables.droneStatus.Starting;
            }
            else
            {
                Speaker.speak(WelmeZo.Localization.Resx.AppResources.BatteryDepleted);
            }
        }

        private void ScheduleAutostart(float delta)
        {
            AutoStartTime += 0.1f;
            App.BLEMessage.MSPquery(109);
            // AutoStartTime grows by 0.1 per tick, so a duration of 2.0 ends the climb after about
            // 20 ticks. Vertical speed then returns to 127.
            if (AutoStartTime >= AutoStartTimeDuration)
            {
				App.BLEMessage.MwGui.dnb_vert_spd = 127;
                Unschedule(ScheduleAutostart);
                AutoStartTime = 0;
                ScheduleOnce(ScheduleAltitudeSend, 0.9f);
            }
        }

        private void ScheduleAltitudeSend(float delta)
        {
			App.BLEMessage.MwGui.dnb_alt_hold = 1000;
            App.BLEMessage.send_alt();
            // AutoStarting is cleared only here, after altitude hold is sent, so the joystick
            // layer keeps the whole climb flagged as automatic.
            GlobalVariables.ControlScreenLayer.joystick.AutoStarting = false;
            Schedule(ScheduleHold, 0.1f);
        }

        private void ScheduleHold(float delta)
        {
            App.BLEMessage.check_game();
            // Score counts only ticks where check_game reported a hit and isFlying is 1. At 1 per
            // 0.1 s, a full score needs 100 qualifying ticks (10 s).
            if (App.BLEMessage.MwGui.dnb_rcv_game != 0 && App.BLEMessage.MwGui.isFlying==1)
            {
				Score++;
            

				if (Score > 100)
				{
					Score = 100;
				}

				if (Score < 100)
				{
					GlobalVariables.AudioEngine.PlaySound("Charged.mp3");
				}


            	// Announcements fall on 20, 40, 60 and 80. Once clamped, the score stays at 100,
            	// and LandSpoken keeps the final prompt, timer stop and pulsing from repeating.
            	if (Score % 20 == 0 && Score < 100)
				{
					Speaker.speak(AppResources.YourScoreIs + " " + Score);
				}
				else if (Score == 100 && !LandSpoken)
				{
					Speaker.speak(AppResources.YourScoreIs + " 100 " + AppResources.YouCanLandNow);
					TimeLabel.stopTimer();
					AutoStartTime = 0;
					StartPulsatingEffect();
					LandSpoken = true;
				}

				CCProgressFromTo progressFromTo = new CCProgressFromTo(delta, LevelProgressBar.Percentage, Score);
				LevelProgressBar.ProgressBar.AddAction(progressFromTo);
				LevelProgressBar.Percentage = Score;


            }

            // A disarm during hold ends the level as a loss. int.MaxValue as the time maps to 0
            // stars in CalculateScore.
            if (GlobalVariables.drone_status == GlobalVariables.droneStatus.Disarmed)
            {
                Unschedule(ScheduleHold);
                Unschedule(ScheduleLand);
                GlobalVariables.ControlScreenLayer.joystick.AutoLanding = false;
                EndLevel(int.MaxValue, true);
                TimeLabel.stopTimer();
            }
        }

        private void HandleAutoLandClick(object sender, EventArgs args)
        {
            // Earlier stages are unscheduled so that none can resume and overwrite vertical speed
            // during landing.
            Unschedule(ScheduleBatteryCheck);
            Unschedule(ScheduleAutostart);
            Unschedule(ScheduleAltitudeSend);
            GlobalVariables.ControlScreenLayer.joystick.AutoStarting = false;
            Unschedule(ScheduleHold);
            Schedule(ScheduleLand, 0.1f);
            TimeLabel.stopTimer();
            // Stops the pulsing started at full score and restores the button's normal size.
            AutoLandButton.StopAllActions();
            AutoLandButton.Scale = 1;
            GlobalVariables.ControlScreenLayer.joystick.AutoLanding = true;
        }

        private void ScheduleLand(float delta)
        {
            if (GlobalVariables.drone_status != GlobalVariables.droneStatus.Disarmed)
            {
                // While armed, the landing speed is re-sent every 0.1 s.
                App.BLEMessage.MwGui.dnb_vert_spd = GlobalVariables.AutoLandSpeed;
                App.BLEMessage.send_vert_spd();
            }
            else
            {
				Unschedule(ScheduleLand);
				Unschedule(ScheduleHold);
				Unschedule(ScheduleAltitudeSend);
				GlobalVariables.ControlScreenLayer.joystick.AutoLanding = false;

				// A full score wins with the measured time; otherwise int.MaxValue yields 0 stars.
				if (Score == 100)
				{
					EndLevel(TimeLabel.Time, false);
				}
				else
				{
					//This means you lost the game
					EndLevel(int.MaxValue, true);
				}
            }
        }
        protected override int CalculateScore(int time)
        {
            // For example, 22 000 ms becomes 22 s and 2 stars, and 30 s or more gives 0 stars.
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

        public override void Reset()
        {
            Score = 0;
            LevelProgressBar.Percentage = Score;
            AutoStartButton.Visible = true;
            AutoStartButton.Enable();

            AutoLandButton.Visible = false;
            AutoLandButton.Disable();
            EmergencyStopButton.Visible = false;
            EmergencyStopButton.Disable();

            TimeLabel.stopTimer();
            TimeLabel.resetTimer();
            LandSpoken = false;
        }

        public override void PopIn()
        {
            GlobalVariables.ControlScreenLayer.PopInForAcademy();
        }



        public override void PopOut()
        {
            RemoveFromParent(true);
            Dispose();
        }

        public void CheckDroneStatus(float delta)
        {
	        App.BLEMessage.MSPquery(167); //this will query MSP for drone flying state, 1 if it's flying, 0 if it's not flying
            // Not flying and connected shows only the start button. When flying, the land button
            // shows unless auto-landing is active, in which case the emergency stop replaces it.
            // When disconnected, all three buttons are disabled.
            if (App.BLEMessage.MwGui.isFlying == 0 && App.BluetoothLE.Connected)
            {
                AutoStartButton.Enable();
                AutoStartButton.Visible = true;

                AutoLandButton.Disable();
                AutoLandButton.Visible = false;
                EmergencyStopButton.Disable();
                EmergencyStopButton.Visible = false;
            }
            else if (App.BluetoothLE.Connected)
            {
                AutoStartButton.Disable();
                AutoStartButton.Visible = false;

                if (GlobalVariables.ControlScreenLayer.joystick.AutoLanding==false)
                {
                    AutoLandButton.Enable();
                    AutoLandButton.Visible = true;
                    EmergencyStopButton.Disable();
                    EmergencyStopButton.Visible = false;
                }
                else
                {
                    AutoLandButton.Disable();
                    AutoLandButton.Visible = false;
                    EmergencyStopButton.Enable();
                    EmergencyStopButton.Visible = true;
                }
            }
            else
            {
                AutoLandButton.Disable();
                AutoStartButton.Disable();
                EmergencyStopButton.Disable();
                EmergencyStopButton.Visible = false;
            }
        }
    }
}

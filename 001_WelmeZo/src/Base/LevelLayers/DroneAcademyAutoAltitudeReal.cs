/*
 * Runs the altitude exercise on a real drone over BLE: the start click sends queries, and 0.1 s
 * later the layer checks leveling and computes a takeoff duration. If that duration is positive,
 * ScheduleAutostart counts up in 0.1 s ticks until it is reached, ScheduleAltitudeSend sends an
 * altitude hold after 0.9 s, and ScheduleHold then tracks joystick top and bottom progress until
 * the drone is disarmed. A land click cancels those schedules and starts ScheduleLand, which sends
 * vertical speed until disarm. The joystick's AutoStarting and AutoLanding flags are shared with
 * CheckDroneStatus, which uses AutoLanding to pick the visible buttons.
 */
namespace WelmeZo
{
	using CocosSharp;
	using System;

	public class DroneAcademyAutoAltitudeReal : LevelLayer, IDroneAcademyReal
	{
		/// <summary>
		/// Seconds of the takeoff phase, counted as a fixed 0.1 per tick rather than from delta; it
		/// is zeroed when takeoff starts, when it finishes and on a land click.
		/// </summary>
		float AutoStartTime = 0;

		float AutoStartTimeDuration = 0;

		/// <summary>
		/// Progress from 0 to 1 while holding the stick high; it grows by 0.1 per hold tick, so
		/// about ten ticks complete it.
		/// </summary>
		float TopReached = 0;

		/// <summary>
		/// Same scale as TopReached, but it only grows once the top part is complete, so the
		/// exercise must be done in top-then-bottom order.
		/// </summary>
		float BottomReached = 0;

		TimerLabel TimeLabel;

		/// <summary>
		/// These flags make each spoken message and LED effect fire once per attempt; Reset clears
		/// them.
		/// </summary>
		bool TopSpoken = false;

		bool BottomSpoken = false;

		bool LandSpoken = false;


		protected override void AddedToScene()
		{
			base.AddedToScene();
			PopIn();
			LevelProgressBar.Visible = true;
		}


		protected override void AddButtons()
		{
			base.AddButtons();

			// The same factory makes both buttons; the bool picks the start variant (true) or the
			// land variant (false).
			AutoStartButton = Button.GetAutoStartButton(VisibleBoundsWorldspace, true);
			AutoStartButton.Click_ended += HandleAutoStartClick;
			AddChild(AutoStartButton, 0);

			AutoLandButton = Button.GetAutoStartButton(VisibleBoundsWorldspace, false);
			AutoLandButton.Click_ended += HandleAutoLandClick;

			AddChild(AutoLandButton, 0);

			// The land button starts hidden and disabled until CheckDroneStatus sees the drone
			// flying.
			AutoLandButton.Visible = false;

            AutoLandButton.Disable();
		}

		protected override void AddAssets()
		{
			base.AddAssets();

			TimeLabel = new TimerLabel("00:00:00", "fonts/Montserrat-SemiBold.ttf", 45);
			TimeLabel.AnchorPoint = new CCPoint(0, 0.5f);
			// With the anchor at the left middle, subtracting half the initial width centers the
			// starting text, and later text grows to the right.
			TimeLabel.Position = new CCPoint(VisibleBoundsWorldspace.MidX - TimeLabel.ContentSize.Width / 2, VisibleBoundsWorldspace.MidY + 250);
			AddChild(TimeLabel, 0);
		}


		void HandleAutoStartClick(object sender, EventArgs args)
		{
			// Yaw compensation and the start yaw are zeroed before each takeoff so earlier flights
			// do not carry over.
			GlobalVariables.ControlScreenLayer.joystick.StartYawCompensation = 0;
			GlobalVariables.imu.SetStartYawAngle(0);

			//HANDLE AUTO STARTUP PROCEDURES (e.g. ARMED, ANGLE ETC.)
			App.BLEMessage.MSPquery(108);
            App.BLEMessage.MSPquery(102);
			App.BLEMessage.check_battery_status();

            // The leveling and duration checks run 0.1 s later, after the queries above have gone
            // out, rather than inside the click.
            ScheduleOnce(ScheduleBatteryCheck, 0.1f);
		}

        void ScheduleBatteryCheck(float delta)
        {
            // An unleveled drone gets the uncalibrated layer on top (z-order Int32.MaxValue) and
            // nothing is scheduled, so the start click can be retried.
            if(!GlobalVariables.ControlScreenLayer.joystick.DroneLeveled)
            {
                GlobalVariables.ControlCocosSharpScene.AddChild(new DroneUncalibratedLayer(false), Int32.MaxValue);

                return;
            }


            AutoStartTimeDuration = CalculateAutoStartTime();


            // A positive duration starts takeoff; zero or a negative value only speaks the
            // depleted message and sends nothing.
            if (AutoStartTimeDuration > 0)
            {
                // Throttle goes to 0 and the other axes go to 127, the neutral midpoint used
                // throughout, so the first raw RC frame commands no movement.
                App.BLEMessage.MwGui.dnb_throttle = 0;
                App.BLEMessage.MwGui.dnb_yaw = 127;
                App.BLEMessage.MwGui.dnb_roll = 127;
                App.BLEMessage.MwGui.dnb_pitch = 127;
                App.BLEMessage.MwGui.dnb_vert_spd = 127;
                App.BLEMessage.send_raw_rc();
                App.BLEMessage.MSPquery(151);
                App.BLEMessage.MSPquery(162);

                AutoStartTime = 0;

                // Stays true through the takeoff ramp and is cleared in ScheduleAltitudeSend or on
                // a land click.
                GlobalVariables.ControlScreenLayer.joystick.AutoStarting = true;

                GlobalVariables.imu.FirstTouchDiff();

                Schedule(ScheduleAutostart, 0.1f);

                TimeLabel.resetTimer();
                TimeLabel.startTimer();

                Speaker.speak(WelmeZo.Localization.Resx.AppResources.UseJoystcikToFlyUpAndDownWithDrone);

                GlobalVariables.drone_status = GlobalVariables.droneStatus.Starting;
            }
            else
            {
                Speaker.speak(WelmeZo.Localization.Resx.AppResources.BatteryDepleted);

            }
        }



		void ScheduleAutostart(float delta)
		{
			// Because the increment is fixed, a duration of 2.0 ends after about 20 ticks,
			// whatever the real frame delta is.
			AutoStartTime += 0.1f;
            App.BLEMessage.MSPquery(109);
			// The negated comparison ends the ramp once the counter equals or passes the duration.
			if (!(AutoStartTime < AutoStartTimeDuration))
			{
                App.BLEMessage.MwGui.dnb_vert_spd = 127;
				Unschedule(ScheduleAutostart);
				AutoStartTime = 0;

				// After the ramp there is a 0.9 s gap before the altitude hold is sent and hold
				// tracking begins.
				ScheduleOnce(ScheduleAltitudeSend, 0.9f);

			}
		}

		void ScheduleAltitudeSend(float delta)
		{
            App.BLEMessage.MwGui.dnb_alt_hold = 1000;
            App.BLEMessage.send_alt();
			Schedule(ScheduleHold, 0.1f);
			// Clearing AutoStarting here hands control from the takeoff ramp to the hold phase.
			GlobalVariables.ControlScreenLayer.joystick.AutoStarting = false;
		}

		void ScheduleHold(float delta)
		{
            // The thresholds below (227 and 27) sit 100 above and below the 127 midpoint, so only
            // a near-full deflection counts.
            int VerticalPosition = GlobalVariables.ControlScreenLayer.joystick.GetPositionY(true);
            // Progress accumulates only while the drone reports isFlying == 1; the clamps and
            // checks below still run on every tick.
            if (App.BLEMessage.MwGui.isFlying == 1)
            {
                if (VerticalPosition > 227 && TopReached < 1)
                {
                    TopReached += 0.1f;
                }
                else if (VerticalPosition < 27 && TopReached >= 1)
                {
                    BottomReached += 0.1f;
                }
            }

            TopReached = CCMathHelper.Clamp(TopReached, 0, 1);
 
			BottomReached = CCMathHelper.Clamp(BottomReached, 0, 1);

			// The bar is the average of both parts: for example Top 1 and Bottom 0.3 give (1.3 /
			// 2) × 100 = 65 percent.
			LevelProgressBar.Percentage = ((TopReached + BottomReached) / 2) * 100;

			if (TopReached >= 1 && !TopSpoken)
			{
				Speaker.speak(WelmeZo.Localization.Resx.AppResources.TopReached);
                DroneDevice.SetDroneEffect(new BlickLedEffect(0.2f, CCColor3B.Green, true));
                TopSpoken = true;
			}

			if (BottomReached >= 1 && !BottomSpoken)
			{
				Speaker.speak(WelmeZo.Localization.Resx.AppResources.BottomReached);
                BottomSpoken = true;
                DroneDevice.SetDroneEffect(new BlickLedEffect(0.2f, CCColor3B.Green, true));
            }

			// The timer stops when both parts are done, so the scored time excludes the landing.
			if (TopReached >= 1 && BottomReached >= 1 && !LandSpoken)
			{
				Speaker.speak(WelmeZo.Localization.Resx.AppResources.YouCanLandNow);
                TimeLabel.stopTimer();
                StartPulsatingEffect();
                LandSpoken = true;
			}



			// A disarm seen during hold, without a land click, ends the level here: with the timer
			// value on success, or with Int32.MaxValue otherwise.
			if (GlobalVariables.drone_status == GlobalVariables.droneStatus.Disarmed)
			{
				Unschedule(ScheduleHold);
				Unschedule(ScheduleLand);
				GlobalVariables.ControlScreenLayer.joystick.AutoLanding = false;

                if (TopReached >= 1 && BottomReached >= 1)
                {
                    EndLevel(TimeLabel.Time, false, false);
                }
                else
                {
                    EndLevel(Int32.MaxValue, true, false);
                }

                TimeLabel.stopTimer();
            }

		}




		/// <summary>
		/// Cancels every takeoff and hold schedule before landing, so no altitude hold or ramp tick
		/// can run alongside the descent.
		/// </summary>
		void HandleAutoLandClick(object sender, EventArgs args)
		{
			Unschedule(ScheduleHold);
			Unschedule(ScheduleAutostart);
			Unschedule(ScheduleAltitudeSend);
			GlobalVariables.ControlScreenLayer.joystick.AutoStarting = false;

			AutoStartTime = 0;

			Schedule( ScheduleLand, 0.1f);
            // Stops the button's running actions and restores its scale to 1.
            AutoLandButton.StopAllActions();
            AutoLandButton.Scale = 1;


			
			// With AutoLanding set, CheckDroneStatus swaps the land button for the emergency stop
			// button.
			GlobalVariables.ControlScreenLayer.joystick.AutoLanding = true;
		}

		void ScheduleLand(float delta)
		{
			// Every 0.1 s until the drone reports Disarmed, the configured AutoLandSpeed is sent
			// as vertical speed.
			if (GlobalVariables.drone_status != GlobalVariables.droneStatus.Disarmed)
			{
                App.BLEMessage.MwGui.dnb_vert_spd = GlobalVariables.AutoLandSpeed;
                App.BLEMessage.send_vert_spd();
            }
			else
			{
				// Both ScheduleLand and ScheduleHold unschedule each other on disarm, so EndLevel
				// is reached from only one tick.
				Unschedule(ScheduleLand);
				Unschedule(ScheduleHold);
                Unschedule(ScheduleAltitudeSend);
                GlobalVariables.ControlScreenLayer.joystick.AutoLanding = false;

                if (TopReached >= 1 && BottomReached >= 1)
                {
                    EndLevel(TimeLabel.Time, false, false);
                }
                else
                {
                    EndLevel(Int32.MaxValue, true, false);
                }
            }
		}


		protected override int CalculateScore(int time)
		{
			// Milliseconds are cut to whole seconds: 22 500 ms gives 22 and 2 stars, and the
			// Int32.MaxValue failure time gives 0.
			time = time / 1000;
			int starsScore = 0;
			if (time < 20)
				starsScore = 3;
			else if (time < 25)
				starsScore = 2;
			else if (time < 30)
				starsScore = 1;
			return starsScore;
		}


		/// <summary>
		/// Clears progress and spoken flags and returns the buttons and timer to their pre-takeoff
		/// state for another attempt.
		/// </summary>
		public override void Reset()
		{
			BottomReached = 0;
			TopReached = 0;

            TopSpoken = false;
            BottomSpoken = false;
            LandSpoken = false;

			AutoStartButton.Visible = true;
            AutoStartButton.Enable();

			AutoLandButton.Visible = false;
            AutoLandButton.Disable();


			TimeLabel.stopTimer();
			TimeLabel.resetTimer();
		}

        public override void PopIn()
        {
            // The exercise is vertical only, so the horizontal joystick axis is locked here and
            // unlocked in PopOut.
            GlobalVariables.ControlScreenLayer.joystick.EnableX = false;

            GlobalVariables.ControlScreenLayer.PopInForAcademy();

            GlobalVariables.ControlScreenLayer.joystick.PopInJoystick();
        }

        public override void PopOut()
        {
            GlobalVariables.ControlScreenLayer.joystick.EnableX = true;


            RemoveFromParent(true);
            // Dispose follows removal from the parent, so the layer cannot be reused after PopOut.
            Dispose();
        }

        /// <summary>
        /// Sends a status query, then picks one of three button layouts from the current isFlying
        /// value and the connection state; the reply is not awaited here.
        /// </summary>
        public void CheckDroneStatus(float delta)
        {

            App.BLEMessage.MSPquery(167);

            //CONNECTED
            if (App.BLEMessage.MwGui.isFlying == 0 && App.BluetoothLE.Connected)
            {
                GlobalVariables.ControlScreenLayer.joystick.IsEnable = true;
                AutoStartButton.Enable();
                AutoStartButton.Visible = true;

                AutoLandButton.Disable();
                AutoLandButton.Visible = false;

                EmergencyStopButton.Disable();
                EmergencyStopButton.Visible = false;
            }
            else if (App.BluetoothLE.Connected)
            {
                GlobalVariables.ControlScreenLayer.joystick.IsEnable = true;
                AutoStartButton.Disable();
                AutoStartButton.Visible = false;

                if (!GlobalVariables.ControlScreenLayer.joystick.AutoLanding)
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
                // Disconnected: every button and the joystick are disabled, but the visibility of
                // the start and land buttons is left as it was.
                AutoLandButton.Disable();
                AutoStartButton.Disable();

                EmergencyStopButton.Disable();
                EmergencyStopButton.Visible = false;

                GlobalVariables.ControlScreenLayer.joystick.IsEnable = false;
            }
            
        }
	}
}

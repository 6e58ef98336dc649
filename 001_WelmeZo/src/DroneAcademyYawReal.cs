/*
 * Runs a training level in which the drone takes off automatically and the player must turn it
 * through a full circle of yaw before landing. Control moves through a chain of scheduled
 * callbacks. The start click sends queries; 0.1 s later ScheduleBatteryCheck arms the drone;
 * ScheduleAutostart counts the climb time; ScheduleAltitudeSend sets the hold; and ScheduleHold
 * adds up heading change into the progress bar every 0.1 s. Landing, by the button or by the drone
 * disarming, stops these callbacks and ends the level, with a timed score only if the bar reached
 * 100 percent. Joystick, BLE message and drone status state are shared through GlobalVariables and
 * App.
 */
using System;
using CocosSharp;
using WelmeZo.Localization.Resx;
using System.Linq;
using static System.Math;

namespace WelmeZo
{
	public class DroneAcademyYawReal : LevelLayer,IDroneAcademyReal
	{
		/// <summary>
		/// Climb time counted so far, raised by 0.1 on each ScheduleAutostart tick.
		/// </summary>
		float AutoStartTime;
		/// <summary>
		/// Climb length from CalculateAutoStartTime; a value of 0 or less means the battery is
		/// reported depleted and nothing starts.
		/// </summary>
		float AutoStartTimeDuration;

		TimerLabel TimeLabel;


		/// <summary>
		/// Reference heading in degrees that ScheduleHold measures rotation from.
		/// </summary>
		int StartHeading=0;
		/// <summary>
		/// Wrapped relative heading from the previous ScheduleHold tick.
		/// </summary>
		int PreviousHeading;
		/// <summary>
		/// Running sum of per-tick heading changes; its magnitude over 360 gives the progress, so
		/// turning either way counts.
		/// </summary>
		int CurrentHeading;


		/// <summary>
		/// Initializes a new instance of the <see cref="WelmeZo.DroneAcademyYawReal"/> class.
		/// </summary>
		public DroneAcademyYawReal ()
		{
			StartHeading = 0;
			// Requires GlobalVariables.CurrentPlayer to be set when the level is built.
			GlobalVariables.CurrentPlayer.Autoaltitude = true;


		}



		protected override void AddedToScene()
		{
			base.AddedToScene();
			PopIn();

		}
			
	

		protected override void AddButtons()
		{
			base.AddButtons();



			//creating buttons , setting their position and associating them with event handlers
			AutoStartButton = Button.GetAutoStartButton(VisibleBoundsWorldspace,true);
			AutoStartButton.Click_ended += HandleAutoStartClick;
			AddChild(AutoStartButton);

			// With false the factory gives the land button; it starts hidden and disabled until
			// CheckDroneStatus sees the drone flying.
			AutoLandButton = Button.GetAutoStartButton(VisibleBoundsWorldspace,false);
			AutoLandButton.Click_ended += HandleAutoLandClick;
			AddChild(AutoLandButton);
			AutoLandButton.Visible = false;
			AutoLandButton.Disable();

		}

		protected override void AddAssets()
		{
			TimeLabel = new TimerLabel("00:00:00","fonts/Montserrat-SemiBold.ttf", 45);
			//positioning the label above the center of the screen
			TimeLabel.AnchorPoint= new CCPoint(0,0.5f);
			TimeLabel.Position = new CCPoint(VisibleBoundsWorldspace.MidX-TimeLabel.ContentSize.Width/2,VisibleBoundsWorldspace.MidY+250);
			AddChild(TimeLabel);

			base.AddAssets();
			// The bar is made visible after base.AddAssets; ScheduleHold fills it.
			LevelProgressBar.Visible = true;
		}
			
		void HandleAutoStartClick(object sender, EventArgs args)
		{
			// Yaw compensation and the IMU start angle are zeroed before each flight, so heading
			// tracking starts fresh; ScheduleBatteryCheck runs 0.1 s after these requests are
			// sent.
			GlobalVariables.ControlScreenLayer.joystick.StartYawCompensation= 0;
			GlobalVariables.imu.SetStartYawAngle (0);
			App.BLEMessage.MSPquery(108);
			App.BLEMessage.MSPquery(102);
			App.BLEMessage.check_battery_status();
			//check battery
			this.ScheduleOnce(ScheduleBatteryCheck,0.1f);
		}
			

		void ScheduleBatteryCheck(float delta)
		{
			// If the joystick reports the drone is not level, an uncalibrated-drone layer is put
			// on top at int.MaxValue and takeoff is abandoned.
			if (!GlobalVariables.ControlScreenLayer.joystick.DroneLeveled) 
			{
				GlobalVariables.ControlCocosSharpScene.AddChild(new DroneUncalibratedLayer(false),int.MaxValue);
				return;
			}  
				
			AutoStartTimeDuration = CalculateAutoStartTime();

			if (AutoStartTimeDuration > 0)
			{
				// Throttle is set to zero and the other channels to 127, the same value
				// ScheduleAutostart puts back on vertical speed when the climb ends.
				App.BLEMessage.MwGui.dnb_throttle = 0;
				App.BLEMessage.MwGui.dnb_yaw = 127;
				App.BLEMessage.MwGui.dnb_roll = 127;
				App.BLEMessage.MwGui.dnb_pitch = 127;
				App.BLEMessage.MwGui.dnb_vert_spd = 127;


				//start the drone
				App.BLEMessage.send_raw_rc();
				App.BLEMessage.MSPquery (151);
				App.BLEMessage.MSPquery (162);
				AutoStartTime = 0.0f;

				//tell joystick that it is time to enable yawcompensation on Y axis
				GlobalVariables.ControlScreenLayer.joystick.AutoStarting = true;

				//schedule periodic timer for autostart
				this.Schedule(ScheduleAutostart, 0.1f);

				//reset timelabel time
				TimeLabel.resetTimer();
				//start timelabel
				TimeLabel.startTimer();

				GlobalVariables.imu.FirstTouchDiff();
				Speaker.speak(AppResources.TurnYourDroneBy360);
				GlobalVariables.drone_status = GlobalVariables.droneStatus.Starting;

				//fetch data from flight controller

				//get heading as start
				App.BLEMessage.MSPquery(108);
				// A heading read right after the query may be older than the reply, so
				// ScheduleDelay reads it again 0.1 s later.
				StartHeading = App.BLEMessage.MwGui.heading;
				this.ScheduleOnce (ScheduleDelay,0.1f);
			} else {
				Speaker.speak(AppResources.BatteryDepleted);
			}
		}

		void ScheduleDelay(float delta)
		{
			StartHeading = App.BLEMessage.MwGui.heading;
		}
			

		/// <summary>
		/// Schedule autostart.
		/// </summary>
		/// <param name="delta">Delta.</param>
		void ScheduleAutostart(float delta) 
		{
			// Counts the fixed interval rather than delta, so the climb lasts a number of ticks: a
			// duration of 2 ends after about 20 ticks.
			AutoStartTime+=0.1f;
			App.BLEMessage.MSPquery(109);
			//check whether it is time to change vert_spd


			if (AutoStartTime >= AutoStartTimeDuration)
			{
				App.BLEMessage.MwGui.dnb_vert_spd = 127;
				this.Unschedule(ScheduleAutostart);
				AutoStartTime = 0.0f;
				// Altitude hold starts after a further 0.9 s pause.
				this.ScheduleOnce(ScheduleAltitudeSend, 0.9f);
			}
		}
			
		/// <summary>
		/// Schedule altitude send.
		/// </summary>
		/// <param name="delta">Delta.</param>
		void ScheduleAltitudeSend(float delta)
		{
			// Sends the hold altitude, starts heading tracking and ends the joystick's auto-start
			// mode.
			App.BLEMessage.MwGui.dnb_alt_hold = 1000;
			App.BLEMessage.send_alt();
			this.Schedule(ScheduleHold, 0.1f);
			GlobalVariables.ControlScreenLayer.joystick.AutoStarting = false;
		}

		/// <summary>
		/// Schedule hold.
		/// </summary>
		/// <param name="delta">Delta.</param>
		void ScheduleHold(float delta)
		{
			// The heading read here may still be from the previous reply; tracking works on
			// whatever value MwGui holds.
			App.BLEMessage.MSPquery(108);

			//calcualte the heading difference from the start of Altitude
			int newHeading = App.BLEMessage.MwGui.heading - StartHeading;

			// Wraps the relative heading into -180 to 180: a start of 350 and a reading of 10 give
			// -340, which becomes 20.
			if (newHeading > 180)
			{
				newHeading = -(360-newHeading);

			}
			else if (newHeading< -180)
			{
				
				newHeading = 360+newHeading;
			}
				
			// The per-tick change is previous minus new, so turning toward higher headings makes
			// it negative. When the plain difference jumps past 180 it is replaced by the sum:
			// previous 179 and new -179 give 358, which becomes 0.
			int headingDifference = PreviousHeading - newHeading;

			if (Math.Abs(headingDifference) > 180) {
				headingDifference = PreviousHeading + newHeading;
			}
				
			CurrentHeading += headingDifference ;
				
			//set the progress bar according to that heading
	
			if (Math.Abs(headingDifference) > 1 && LevelProgressBar.Percentage < 100) {
				// Plays on every tick where the heading moved more than 1 degree while the bar is
				// below 100.
				GlobalVariables.AudioEngine.PlaySound("Charged.mp3");
			}

			Console.WriteLine(this.CurrentHeading + " current");
			// Taken before the update, so the speech and pulsing fire only on the tick when the
			// bar first reaches 100.
			bool belowTarget = this.LevelProgressBar.Percentage < 100;
			if (belowTarget) {
				// Example: CurrentHeading -180 gives 50 percent; the bar animates from its old
				// value over one tick and can also fall if the drone turns back.
				float percentage = Abs(CurrentHeading / 360f * 100);
				CCProgressFromTo progresAction = new CCProgressFromTo (delta, LevelProgressBar.Percentage, percentage);
				LevelProgressBar.ProgressBar.AddAction (progresAction);
				LevelProgressBar.Percentage = percentage;
			}
			if (belowTarget && this.LevelProgressBar.Percentage >= 100) {
				Speaker.speak (AppResources.YouCanLandNow);
				this.StartPulsatingEffect ();
			}
				

			PreviousHeading = newHeading;

			//check whether level is finished
			if (GlobalVariables.drone_status == GlobalVariables.droneStatus.Disarmed)
			{
				// The drone disarming during the hold, outside auto-land, ends the level as a
				// failure with int.MaxValue as the time.
				this.Unschedule(ScheduleHold);
				this.Unschedule(ScheduleLand);
					
				GlobalVariables.ControlScreenLayer.joystick.AutoLanding = false;

				//load up level ending screen
				EndLevel(int.MaxValue,true,false);
				TimeLabel.stopTimer();
			}
		}



		/// <summary>
		/// Stops the takeoff and tracking callbacks, so progress is frozen from here, and starts
		/// ScheduleLand. AutoLanding makes CheckDroneStatus swap the land button for the emergency
		/// stop.
		/// </summary>
		void HandleAutoLandClick(object sender, EventArgs args)
		{
			//schedule auto land method
			this.Unschedule(ScheduleHold);
			this.Unschedule(ScheduleAutostart);
			this.Unschedule(ScheduleAltitudeSend);
			GlobalVariables.ControlScreenLayer.joystick.AutoStarting = false;
			this.Schedule(ScheduleLand, 0.1f);
			TimeLabel.stopTimer();

			AutoLandButton.StopAllActions();
			AutoLandButton.Scale = 1;

			GlobalVariables.ControlScreenLayer.joystick.AutoLanding = true;
		}
			
		/// <summary>
		/// Sends the landing vertical speed every 0.1 s until the status becomes Disarmed, then
		/// ends the level: with the timer's time if the bar reached 100, otherwise as a failure
		/// with int.MaxValue.
		/// </summary>
		void ScheduleLand(float delta)
		{
			

			if (GlobalVariables.drone_status != GlobalVariables.droneStatus.Disarmed) 
			{
				App.BLEMessage.MwGui.dnb_vert_spd = GlobalVariables.AutoLandSpeed;
				App.BLEMessage.send_vert_spd();
			} else {
				    
				Unschedule(ScheduleLand);
				Unschedule(ScheduleHold);
				Unschedule(ScheduleAltitudeSend);

				GlobalVariables.ControlScreenLayer.joystick.AutoLanding = false;

				if (LevelProgressBar.Percentage >= 100) {
					EndLevel (TimeLabel.Time, false, false);
				} else {
					EndLevel (int.MaxValue, true, false);
				}
			}
		}



		/// <summary>
		/// Score calcualtion.
		/// </summary>
		/// <returns>The score.</returns>
		/// <param name="time">Time.</param>
		protected override int CalculateScore(int time)
		{
			// Milliseconds to whole seconds by integer division: 14999 gives 14 and a score of 3,
			// 25000 gives 25 and a score of 1, and 30 s or more, including the int.MaxValue
			// failure time, gives 0.
			time/= 1000;
			int score =0;

			if (time < 15)
			{
				score = 3;
			} else if (time < 25)
			{
				score = 2;
			} else if (time < 30)
			{
				score = 1;
			}
			return score;
		}

		//reset level for replaying
		public override void Reset()
		{
			// Everything is zeroed so a replay starts with an empty bar and no heading carried
			// over.
			StartHeading= 0;
			CurrentHeading = 0;
			PreviousHeading = 0;
			LevelProgressBar.Percentage = 0;


			AutoStartButton.Enable();
			AutoStartButton.Visible = true;
			AutoLandButton.Disable();
			AutoLandButton.Visible = false;


			//reset time and stop the clock
			TimeLabel.stopTimer();
			TimeLabel.resetTimer();
		}
					

		/// <summary>
		/// Pops the in.
		/// </summary>
		public override void PopIn()
		{
			// The joystick's Y axis is off for this level; PopOut turns it back on before removing
			// and disposing the layer.
			GlobalVariables.ControlScreenLayer.joystick.EnableY = false;

			GlobalVariables.ControlScreenLayer.PopInForAcademy();
			//activate joystick popin
			GlobalVariables.ControlScreenLayer.joystick.PopInJoystick();
		}

		/// <summary>
		/// Pops the out.
		/// </summary>
		public override void PopOut()
		{
			GlobalVariables.ControlScreenLayer.joystick.EnableY = true;

			RemoveFromParent();
			Dispose();

		}

		/// <summary>
		/// Checks the status of the drone.
		/// </summary>
		/// <param name="delta">Delta.</param>
		public void CheckDroneStatus(float delta)
		{
			// isFlying 0 shows only auto start when connected. Any other value hides auto start
			// and shows auto land, or the emergency stop during auto landing. When disconnected,
			// all three buttons are disabled and the joystick is switched off, but auto start and
			// auto land keep their current visibility.
			App.BLEMessage.MSPquery(167);
			switch (App.BLEMessage.MwGui.isFlying) {
			case 0:
				if (App.BluetoothLE.Connected) 
				{
					GlobalVariables.ControlScreenLayer.joystick.IsEnable = true;
					AutoStartButton.Enable();
					AutoStartButton.Visible = true;
					AutoLandButton.Disable();
					AutoLandButton.Visible = false;
					EmergencyStopButton.Disable ();
					EmergencyStopButton.Visible = false;
				} else {
					AutoLandButton.Disable();
					AutoStartButton.Disable();
					EmergencyStopButton.Disable ();
					EmergencyStopButton.Visible = false;
					GlobalVariables.ControlScreenLayer.joystick.IsEnable = false;
				}
				
				break;

			default:
				if (App.BluetoothLE.Connected) 
				{
					GlobalVariables.ControlScreenLayer.joystick.IsEnable = true;
					AutoStartButton.Disable();
					AutoStartButton.Visible = false;

					if (!GlobalVariables.ControlScreenLayer.joystick.AutoLanding)
					{
						AutoLandButton.Enable();
						AutoLandButton.Visible = true;
						EmergencyStopButton.Disable ();
						EmergencyStopButton.Visible = false;
					}
					else
					{
						AutoLandButton.Disable();
						AutoLandButton.Visible = false;
						EmergencyStopButton.Enable ();
						EmergencyStopButton.Visible = true;
					}
				} 
				else 
				{
					AutoLandButton.Disable();
					AutoStartButton.Disable();
					EmergencyStopButton.Disable ();
					EmergencyStopButton.Visible = false;
					GlobalVariables.ControlScreenLayer.joystick.IsEnable = false;
				}
				break;
			}
				
		}



	}
}

/*
 * Turns touch input into flight commands for a drone and runs its timed start and landing
 * sequences. Touches on the stick fill ControlValues and write throttle, yaw and vertical speed
 * into the shared App.BLEMessage.MwGui fields, which are sent over Bluetooth. The start and land
 * buttons start repeating schedules that poll the drone's isFlying flag and stop themselves once
 * it changes. GlobalVariables.CurrentPlayer.Autoaltitude picks one of two modes: a hidden stick
 * driven by a screen region with altitude hold, or a visible stick driving raw throttle.
 * AddedToScene must run before PopIn, PopOut or ChangeJoystickType, because it creates the buttons
 * those methods use.
 */
using CocosSharp;
using WelmeZo.Localization.Resx;
using System;

namespace WelmeZo {
    public class ControlJoystick : Joystick {
        /// <summary>
        /// Origin captured when the node joins the scene. Both modes place their origin relative to
        /// this point.
        /// </summary>
        CCPoint StartPoint;

        /// <summary>
        /// Bottom centre of the parent's visible area, raised 72 units. Buttons slide here when
        /// shown.
        /// </summary>
        CCPoint AutoStartVisiblePosition => Parent != null ? new CCPoint(Parent.VisibleBoundsWorldspace.MidX, Parent.VisibleBoundsWorldspace.MinY + 72) : new CCPoint();
        /// <summary>
        /// 150 units below the bottom edge, so buttons parked here are off screen.
        /// </summary>
        CCPoint AutoStartHiddenPosition => Parent != null ? new CCPoint( Parent.VisibleBoundsWorldspace.MidX, Parent.VisibleBoundsWorldspace.MinY - 150 ) : new CCPoint();

        /// <summary>
        /// Origin of the current mode. PopInJoystick animates to it, and PopOut animates to its
        /// negative-X mirror.
        /// </summary>
        CCPoint InitialPosition;

        /// <summary>
        /// Seconds the takeoff phase runs. CalculateAutoStartTime sets it to 1 or 0.
        /// </summary>
        float AutoStartTimeDuration;
        /// <summary>
        /// Seconds already spent in the current timed phase, advanced 0.1 per tick.
        /// </summary>
        float AutoStartTime;

        public bool AutoStarting;
        public bool AutoLanding;
        bool AutoAltitudeOn;
        /// <summary>
        /// Set by PopInJoystick and cleared by PopOut. ChangeJoystickType uses it to snap a shown
        /// stick straight to its new spot.
        /// </summary>
        bool PoppedIn;

        bool joystickIsTouched;

        public JoystickValue ControlValues;

        /// <summary>
        /// Upper bound on the number of ScheduleNormalStart ticks spent waiting for the drone to
        /// report flight.
        /// </summary>
        int AutoStartRepetitions = 10;

        int MaxSpeed = 120;
        /// <summary>
        /// Throttle ramp value in hover mode. It grows by 10 per tick, up to MaxSpeed.
        /// </summary>
        byte HoverSpeed;

        public AutoStartButton AutoStartButton { get; private set; }
        public AutoStartButton AutoLandButton { get; private set; }
        public StopButton EmergencyStopButton { get; private set; }

        /// <summary>
        /// Axis that the first clear drag locks onto in altitude or auto modes. It goes back to
        /// None on touch end.
        /// </summary>
        JoystickDirection CurrentAxis;

        /// <summary>
        /// Where the current touch began. Axis locking measures drag distance from here.
        /// </summary>
        CCPoint StartLocation;

		/// <summary>
		/// True when no Bluetooth link is up, or when both reported tilt angles are under 20 in
		/// magnitude. Takeoff and manual touches refuse to proceed otherwise.
		/// </summary>
		public bool DroneLeveled => !App.BluetoothLE.Connected || (Math.Abs(App.BLEMessage.MwGui.angx) < 20 && Math.Abs(App.BLEMessage.MwGui.angy) < 20);
		/// <summary>
		/// A non-zero value scales the manual throttle by Limit/255. Zero means no scaling.
		/// </summary>
		public byte Limit { get; set; }
        /// <summary>
        /// Yaw offset in degrees. It is turned into radians for the IMU and later applied once by
        /// ScheduleYawCompensation.
        /// </summary>
        public short StartYawCompensation { get; set; }
        public bool DisableEnabling { get; set; }

        public ControlJoystick ( bool moveOnTouch = false, float radius = 127 ) : base ( moveOnTouch, radius ) {
            EnableX = true;
            EnableY = true;
        }

        /// <summary>
        /// The base setup has to run first, so that OriginPoint is valid when it is stored as
        /// StartPoint.
        /// </summary>
        protected override void AddedToScene () {
            base.AddedToScene ();

            StartPoint = OriginPoint;

            AddButtons ();
        }

        #region Button stuff
        /// <summary>
        /// Creates the three buttons, parks them off screen below, and places the stick parts at
        /// the mirror of their origin, so PopIn can slide everything in. It also hooks the touch
        /// handlers, so it must not run twice.
        /// </summary>
        void AddButtons () {
            AutoStartButton = Button.GetAutoStartButton ( VisibleBoundsWorldspace,true );
            AutoStartButton.Click_ended += HandleAutoStartClickEnded;
            Parent.AddChild ( AutoStartButton, 0 );
            AutoStartButton.Position = AutoStartHiddenPosition;
            AutoStartButton.Visible = true;
            AutoStartButton.Enable ();
            AutoLandButton = Button.GetAutoStartButton (VisibleBoundsWorldspace,false);
            AutoLandButton.Click_ended += HandleAutoLandClickEnded;
            Parent.AddChild ( AutoLandButton, 0 );
            AutoLandButton.Position = AutoStartHiddenPosition;
            AutoLandButton.Visible = false;
            AutoLandButton.Disable ();

            EmergencyStopButton = new StopButton( "STOP BUTTON/stop_button1.png" );
            EmergencyStopButton.Scale = 0.9f;
            EmergencyStopButton.Click_ended += ( o, s ) => {
                App.BLEMessage.EmergencyStop();
            };
            Parent.AddChild ( EmergencyStopButton, 0 );
            EmergencyStopButton.Visible = false;
            EmergencyStopButton.Position = AutoStartHiddenPosition;
            EmergencyStopButton.Disable ();

            InitialPosition = OriginPoint;
            // Needs InitialPosition and the buttons set up above. It may move the origin for the
            // current mode, and the negative-X placement below then uses that value.
            ChangeJoystickType ();

            JoystickWhite.Position = new CCPoint ( -InitialPosition.X, InitialPosition.Y );
            JoystickBackground.Position = new CCPoint ( -InitialPosition.X, InitialPosition.Y );
            JoystickRotatingWhite.Position = new CCPoint ( -InitialPosition.X, InitialPosition.Y );

            Position = new CCPoint ( -InitialPosition.X, InitialPosition.Y + (ScaledContentSize.Height / 2 ) );

            TouchListener.OnTouchBegan += NewOnTouchBegan;
            TouchListener.OnTouchMoved += NewOnTouchMoved;
            TouchListener.OnTouchEnded += NewOnTouchEnded;
        }

        /// <summary>
        /// Recolours every IVariableColor child of the parent and of both auto buttons. The null
        /// check returns early if the buttons have not been created yet.
        /// </summary>
        public void UpdateColors () {
            if ( AutoStartButton == null ) {//just to make sure 
                return;
            }

            UpdatePlayerSprites ( Parent );
            UpdatePlayerSprites ( AutoStartButton );
            UpdatePlayerSprites ( AutoLandButton );

			CalibrationButton.UpdatePlayerColor();
        }

        void UpdatePlayerSprites ( CCNode parent ) {
            if ( parent.Children == null ) {
                return;
            }

            foreach ( CCNode item in parent.Children )
            {
                if ( item is IVariableColor ) {
                    ( item as IVariableColor ).UpdatePlayerColor ();
                }
            }
        }

        void HandleAutoStartClickEnded ( object sender, EventArgs args )
        {
			StartAutoStart();
        }
        /// <summary>
        /// Asks the drone for fresh state and battery data. The decision then waits 0.1 s so the
        /// replies can arrive before ScheduleBatteryCheck reads them.
        /// </summary>
        public void StartAutoStart()
        {
			App.BLEMessage.MSPquery(108);
			App.BLEMessage.check_battery_status();

			ScheduleOnce(ScheduleBatteryCheck, 0.1f);
		}

		void ScheduleBatteryCheck(float delta)
		{
			// An unlevel drone stops the start here and shows a calibration prompt on top of
			// everything.
			if (!DroneLeveled)
			{
				GlobalVariables.ControlCocosSharpScene.AddChild(new DroneUncalibratedLayer(false), int.MaxValue);
				return;
			}

			if (GlobalVariables.CurrentPlayer.CurrentPlayerSettings != PlayerControlSettings.Hover)
			{
				// The counter is reset on each start, so ScheduleNormalStart gets up to ten 0.1 s
				// ticks to see the drone take off.
				AutoStartRepetitions = 10;
				Schedule(ScheduleNormalStart, 0.1f);
			}
			else
			{
				HoverStart();
			} 
		}

		/// <summary>
		/// On each tick while the drone is grounded, it resends a neutral command with zero
		/// throttle and marks the start as running. With battery at 10% or below, it speaks the
		/// depleted message instead, once per tick until the counter runs out. Once isFlying is
		/// non-zero, it applies the yaw angle and hands over to ScheduleAutostart.
		/// </summary>
		void ScheduleNormalStart(float delta)
		{
			if (App.BLEMessage.MwGui.isFlying == 0)
			{
				AutoStartTimeDuration = CalculateAutoStartTime();
				if (AutoStartTimeDuration > 0)
				{
					App.BLEMessage.MwGui.dnb_throttle = 0;
					App.BLEMessage.MwGui.dnb_YawDegrees = 0;
					App.BLEMessage.MwGui.dnb_yaw = 127;
					App.BLEMessage.MwGui.dnb_roll = 127;
					App.BLEMessage.MwGui.dnb_pitch = 127;
					App.BLEMessage.MwGui.dnb_vert_spd = 127;
					App.BLEMessage.send_raw_rc();
					App.BLEMessage.MSPquery(151);
					App.BLEMessage.MSPquery(162);
					AutoStartTime = 0;
					AutoStarting = true;

					GlobalVariables.imu.FirstTouchDiff();

					GlobalVariables.drone_status = GlobalVariables.droneStatus.Starting;
				}
				else
				{
					Speaker.speak(AppResources.BatteryDepleted);
				}
			}
			else
			{
				GlobalVariables.imu.SetStartYawAngle(StartYawCompensation * Math.PI / 180);
				Unschedule(ScheduleNormalStart);
				Schedule(ScheduleAutostart, 0.1f);
			}

			// The counter also decreases on the tick that hands over. Unscheduling an already
			// removed selector just repeats that removal.
			AutoStartRepetitions--;

			if (AutoStartRepetitions <= 0)
			{
				Unschedule(ScheduleNormalStart);
			}
		}

		/// <summary>
		/// Polls every 0.1 s until AutoStartTime exceeds the duration. It then applies the yaw
		/// offset at once, queues the altitude target 0.9 s later, and marks the drone as flying.
		/// </summary>
		void ScheduleAutostart(float delta)
		{
			AutoStartTime += 0.1f;

			App.BLEMessage.MSPquery(109);

			if (AutoStartTime > AutoStartTimeDuration)
			{
                ScheduleYawCompensation ( 0f );
                ScheduleOnce(ScheduleAltitudeSend, 0.9f);

                Unschedule(ScheduleAutostart);

				AutoStarting = false;

				GlobalVariables.drone_status = GlobalVariables.droneStatus.Flying;
			}
		}

		void ScheduleAltitudeSend(float delta)
		{
			// Altitude target sent after takeoff. Its unit is whatever send_alt expects.
			App.BLEMessage.MwGui.dnb_alt_hold = 1000;
			App.BLEMessage.send_alt();
		}

		/// <summary>
		/// Hover mode has no timed phase. It sends a neutral zero-throttle command and then ramps
		/// throttle in 0.15 s steps.
		/// </summary>
		void HoverStart()
		{
			App.BLEMessage.MwGui.dnb_throttle = 0;
			App.BLEMessage.MwGui.dnb_yaw = 127;
			App.BLEMessage.MwGui.dnb_roll = 127;
			App.BLEMessage.MwGui.dnb_pitch = 127;
			App.BLEMessage.send_raw_rc();
			App.BLEMessage.MSPquery(151);

			GlobalVariables.imu.FirstTouchDiff();

			HoverSpeed = 0;
			Schedule(ScheduleHoverStart, 0.15f);
		}

		/// <summary>
		/// The ramp gives 10, 20, … 120 over twelve ticks. If the drone still reports not flying at
		/// 120, the ramp stops and throttle drops to 0. If it is flying, throttle stays at 120 on
		/// every later tick until StartAutoLanding stops the schedule.
		/// </summary>
		void ScheduleHoverStart(float delta) {
			HoverSpeed = HoverSpeed < MaxSpeed ? (byte)(HoverSpeed + 10) : (byte)(MaxSpeed);
			HoverSpeed = (byte)CCMathHelper.Clamp(HoverSpeed, 0, MaxSpeed);
			App.BLEMessage.MwGui.dnb_throttle = HoverSpeed;
			if (HoverSpeed == MaxSpeed && App.BLEMessage.MwGui.isFlying == 0)
			{
				Unschedule(ScheduleHoverStart);
				HoverSpeed = 0;
				App.BLEMessage.MwGui.dnb_throttle = 0;
			}
		}

		/// <summary>
		/// Takeoff lasts 1 s when the battery is above 10%. Otherwise it returns 0, which
		/// ScheduleNormalStart treats as too low to start.
		/// </summary>
		public static float CalculateAutoStartTime()
		{
			if ( App.BLEMessage.MwGui.batteryPercentage > 10 ) {
				return 1f;
			}
			else {
				return 0f;
			}
		}

		void HandleAutoLandClickEnded(object sender, EventArgs args)
		{
			StartAutoLanding();
		}
		/// <summary>
		/// Hover mode stops at once. Altitude mode descends at AutoLandSpeed until the drone
		/// reports landing. Manual mode holds throttle at zero until then.
		/// </summary>
		public void StartAutoLanding()
		{
			if (GlobalVariables.CurrentPlayer.CurrentPlayerSettings == PlayerControlSettings.Hover)
			{
				Unschedule(ScheduleHoverStart);
				HoverSpeed = 0;
				App.BLEMessage.MwGui.dnb_throttle = 0;
				App.BLEMessage.EmergencyStop();
			}
			else
			{
				if (GlobalVariables.CurrentPlayer.Autoaltitude)
				{
					AutoStartTime = 0;
					Schedule(ScheduleLand, 0.1f);
					AutoLanding = true;
				}
				else
				{
					Schedule(ScheduleManualLand, 0.1f);
					AutoLanding = true;
				}
			}
		}

		/// <summary>
		/// Only an isFlying value of exactly 1 keeps the descent going. Any other value ends
		/// landing and marks the drone disarmed.
		/// </summary>
		void ScheduleLand(float delta)
		{
			AutoStartTime += 0.1f; 

			if (App.BLEMessage.MwGui.isFlying == 1)
			{
				App.BLEMessage.MwGui.dnb_vert_spd = GlobalVariables.AutoLandSpeed;
				System.Console.WriteLine("Landing");
			}
			else
			{
				Unschedule(ScheduleLand);
				GlobalVariables.drone_status = GlobalVariables.droneStatus.Disarmed;
				AutoLanding = false;
			}
		}

		/// <summary>
		/// Keeps throttle at zero every 0.1 s while isFlying is non-zero, then clears AutoLanding
		/// so touches are accepted again.
		/// </summary>
		void ScheduleManualLand(float delta)
		{
			if (App.BLEMessage.MwGui.isFlying != 0)
			{
				App.BLEMessage.MwGui.dnb_throttle = 0;
			}
			else
			{
				Unschedule(ScheduleManualLand);
				AutoLanding = false;
			}
		}
		#endregion

		/// <summary>
		/// In altitude mode the stick sits at StartPoint but is hidden, touches are read from a
		/// screen region, the auto-start button is shown, and throttle is bidirectional around 127.
		/// In manual mode the origin is 200 units lower, the stick is visible and both auto buttons
		/// are hidden. In both modes the node itself sits a third of its height above the origin.
		/// </summary>
		public void ChangeJoystickType () {
            AutoAltitudeOn = GlobalVariables.CurrentPlayer.Autoaltitude;

            if ( AutoAltitudeOn ) {
                OriginPoint = StartPoint;
                TemporaryOriginPoint = OriginPoint;
                InitialPosition = OriginPoint;
                PositionY = InitialPosition.Y + ( ContentSize.Height / 3 );
                JoystickWhite.PositionY = InitialPosition.Y;
                JoystickBackground.PositionY = InitialPosition.Y;

                if ( PoppedIn ) {
                    PositionY = InitialPosition.Y + ( ContentSize.Height / 3 );
                    PositionX = InitialPosition.X;
                    JoystickWhite.Position = InitialPosition;
                    JoystickBackground.Position = InitialPosition;
                    JoystickRotatingWhite.Position = InitialPosition;
                }

                Visible = false;
                ControlValues.Yaw = 127;
			    ControlValues.Throttle = 127;

                AutoStartButton.Visible = true;
			    AutoStartButton.Enable();

                MoveOnTouch = false;
                EnableBidirectionalThrottle = true;
                return;
            }

            OriginPoint = new CCPoint( StartPoint.X, StartPoint.Y - 200 );
            TemporaryOriginPoint = new CCPoint ( StartPoint.X, StartPoint.Y - 200 );
            InitialPosition = OriginPoint;
            PositionY = InitialPosition.Y + ( ContentSize.Height / 3 );
            JoystickWhite.PositionY = InitialPosition.Y;
            JoystickBackground.PositionY = InitialPosition.Y;
            JoystickRotatingWhite.PositionY = InitialPosition.Y;

            if (PoppedIn) {
                PositionY = InitialPosition.Y + ( ContentSize.Height / 3 );
                PositionX = InitialPosition.X;
                JoystickWhite.Position = InitialPosition;
                JoystickBackground.Position = InitialPosition;
                JoystickRotatingWhite.Position = InitialPosition;
            }

            Visible = true;

            AutoStartButton.Visible = false;
            AutoStartButton.Disable();

            AutoLandButton.Visible = false;
            AutoLandButton.Disable();

            MoveOnTouch = false;
            EnableBidirectionalThrottle = false;
        }

        #region Animations

        public bool IsEnable { 
            get {
                return TouchListener.IsEnabled;
            }
            set {
                // While DisableEnabling is set, even a true value goes to the disabling branch.
                if ( value && !DisableEnabling ) {
                    TouchListener.IsEnabled = true;
                    JoystickBackground.Color = new CCColor3B ( 255, 255, 255 );
                    JoystickWhite.Opacity = 255;
                    JoystickRotatingWhite.Opacity = 255;

                    CalibrationButton.Enable ();
                }
                else {
                    // This branch casts Parent to GameLayer, so it expects the joystick to sit on
                    // one.
                    if ( ( Parent as GameLayer ).GameLayerActive ) {
                        ReturnJoystickToDefault ();
                    }
                    TouchListener.IsEnabled = false;
                    // Clearing the flag makes later move and end events skip sending commands
                    // until a new touch begins.
                    joystickIsTouched = false;
                    JoystickBackground.Color = new CCColor3B ( 100, 100, 100 );
                    JoystickWhite.Opacity = 100;
                    JoystickRotatingWhite.Opacity = 100;
                    CalibrationButton.Disable ();
                }
            }
        }

        public bool JoystickIsTouched {
            get {
                return joystickIsTouched;
            }
        }

		public bool JoystickVisible {
			get {
				return JoystickWhite.Visible;
			}
			set {
				JoystickWhite.Visible = value;
				JoystickBackground.Visible = value;
				JoystickRotatingWhite.Visible = value;
			}
		}

        public CCColor3B JoystickColor {
            get {
                return JoystickWhite.Color;
            }
            set {
                JoystickWhite.Color = value;
                JoystickBackground.Color = value;
            }
        }

        /// <summary>
        /// The order matters here. ChangeJoystickType places the origin before the animations read
        /// InitialPosition, and touch input is switched on last.
        /// </summary>
        public void PopIn () {
            JoystickVisible = true;
            IsEnable = true;

            ChangeJoystickType ();

            PopInAutoStart ();
            PopInJoystick ();

            TouchListener.IsEnabled = true;
		}

		#region Joystick Animations

		public void PopInJoystick ()
		{
            PoppedIn = true;

            float poTransitionTime = 0.3f;

			JoystickVisible = true;
			IsEnable = true;

			// Launch the visual effect
			var joyToDefault = new CCMoveTo(poTransitionTime, new CCPoint(InitialPosition.X, InitialPosition.Y));
			var circlesPosition = new CCMoveTo(poTransitionTime, new CCPoint(InitialPosition.X, InitialPosition.Y));

			// The node goes half its scaled height above the origin, matching where AddButtons
			// placed it.
			var joyPosition = new CCMoveTo(poTransitionTime, new CCPoint(InitialPosition.X, InitialPosition.Y + (ScaledContentSize.Height / 2)));

			JoystickWhite.AddAction(joyToDefault, false);
			JoystickBackground.AddAction(circlesPosition, false);
			JoystickRotatingWhite.AddAction(circlesPosition, false);
			AddAction(joyPosition, false);
		}

		#endregion Handle Animations

		#region AutoStart Animations

		public void PopInAutoStart ()
		{
            // auto start zoom into position
            float poTransitionTime = 0.3f;

			var AutoStartPosition = new CCMoveTo(poTransitionTime,AutoStartVisiblePosition);
			AutoStartButton.AddAction(AutoStartPosition, false);
            AutoLandButton.AddAction ( AutoStartPosition, false );
            EmergencyStopButton.AddAction ( AutoStartPosition, false );
        }
        #endregion

        #endregion

        #region controller ControlJoystick
        /// <summary>
        /// Returning true claims the touch, so the move and end handlers receive it. Returning
        /// false lets other nodes handle it.
        /// </summary>
        bool NewOnTouchBegan ( CCTouch touch, CCEvent touchEvent ) {
			
			if (CalibrationButtonClicked)
			{
				return true;
			}

            CCPoint touchLocation = touch.StartLocation;
            StartLocation = touch.StartLocation;

            // if joystick should not be interactive
            if ( AutoAltitudeOn ) {
                // In altitude mode, a touch counts if it starts left of the screen middle minus
                // 100 and right of x = 50, and between 100 above the bottom and 150 below the top.
                if ( touchLocation.X < Parent.VisibleBoundsWorldspace.MaxX / 2 - 100 && touchLocation.X > 50 ) {
                    if ( touchLocation.Y < VisibleBoundsWorldspace.MaxY - 150 ) {
                        if ( touchLocation.Y > VisibleBoundsWorldspace.MinY + 100 ) {
							ControlValues.Yaw = 127;
							ControlValues.Throttle = 127;
                            joystickIsTouched = true;
                            return true;
						}
					}
				}
				return false;
			}
            else {
                // In manual mode, a touch counts only when it starts on the stick knob and no auto
                // start or landing is running.
                if ( JoystickWhite.BoundingBoxTransformedToWorld.ContainsPoint ( touch.Location ) && !AutoStarting && !AutoLanding) {

					if (DroneLeveled)
					{
						// to handle also the touch begin event
						joystickIsTouched = true;

						// Workaround - try to set default values as fast as possible
						App.BLEMessage.MwGui.dnb_throttle = 0;
						App.BLEMessage.MwGui.dnb_yaw = 127;
						App.BLEMessage.MwGui.dnb_roll = 127;
						App.BLEMessage.MwGui.dnb_pitch = 127;
						App.BLEMessage.send_raw_rc();
						App.BLEMessage.MSPquery(151);

						GlobalVariables.imu.FirstTouchDiff();

						// The yaw angle is set now, and the matching rotation is applied 1 s later
						// by ScheduleYawCompensation.
						GlobalVariables.imu.SetStartYawAngle(StartYawCompensation * Math.PI / 180);

						ScheduleOnce(ScheduleYawCompensation, 1f);

						// Processes the first contact at once, so the start position already
						// produces a throttle value.
						NewOnTouchMoved(touch, touchEvent);

						return true;
					}

                    // Marking the touch before running both end paths makes NewOnTouchEnded send
                    // zero throttle, and possibly an emergency stop, before the calibration prompt
                    // appears.
                    joystickIsTouched = true;
                    OnTouchEnded ( touch, touchEvent );

                    NewOnTouchEnded ( touch, touchEvent);

					GlobalVariables.ControlCocosSharpScene.AddChild(new DroneUncalibratedLayer(false), int.MaxValue);
					return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Manual mode maps the stick straight to throttle and yaw. Altitude and auto modes lock
        /// onto one axis and send small vertical-speed or yaw steps around the 127 neutral value.
        /// </summary>
        void NewOnTouchMoved ( CCTouch touch, CCEvent touchEvent ) {
			if (CalibrationButtonClicked)
			{
				return;
			}

			if (joystickIsTouched)
			{
				byte MinYaw = 50;

				ControlValues.Throttle = (byte)CCMathHelper.Clamp(GetPositionY(true), 0, 255);
				ControlValues.Yaw = (byte)CCMathHelper.Clamp(GetPositionX(), 0, 255);

				if (!AutoAltitudeOn && !AutoStarting && !AutoLanding)
				{
					int minimalStartThrottle = GlobalVariables.CurrentPlayer.MinimalStartThrottle;

					if (Limit > 0)
					{
						// The 0–255 stick range is squeezed into minimal..maximal throttle. For
						// example, with MaximalThrottle 200 and MinimalStartThrottle 50, a stick
						// value of 255 gives 255 × 150/200 + 50 = 241.25. A Limit of 128 then
						// divides that by 255/128, giving about 121.
						float CalcThrottle = ControlValues.Throttle * ((float)(GlobalVariables.CurrentPlayer.MaximalThrottle - minimalStartThrottle) / (float)GlobalVariables.CurrentPlayer.MaximalThrottle) + minimalStartThrottle;
						CalcThrottle = CalcThrottle / (255f / Limit);

						CalcThrottle = CCMathHelper.Clamp(CalcThrottle, 0, 255);

						App.BLEMessage.MwGui.dnb_throttle = (byte)CalcThrottle;
					}
					else
					{
						float CalcThrottle = ControlValues.Throttle * ((float)(GlobalVariables.CurrentPlayer.MaximalThrottle - minimalStartThrottle) / (float)GlobalVariables.CurrentPlayer.MaximalThrottle) + minimalStartThrottle;
						CalcThrottle = CCMathHelper.Clamp(CalcThrottle, 0, 255);

						App.BLEMessage.MwGui.dnb_throttle = (byte)CalcThrottle;
					}

					GlobalVariables.drone_status = GlobalVariables.droneStatus.Flying;

					// Yaw has a dead zone of ±50 around 127. Outside it, values move 50 toward the
					// centre, so 0 maps to 50 and 255 maps to 205.
					if (Helpers.IsBetween(ControlValues.Yaw, 127 - MinYaw, 127 + MinYaw, false))
					{
						ControlValues.Yaw = 127;
						App.BLEMessage.MwGui.dnb_yaw = 127;
					}
					else
					{
						ControlValues.Yaw = ControlValues.Yaw <= 127 ? (byte)(ControlValues.Yaw + MinYaw) : (byte)(ControlValues.Yaw - MinYaw);

						App.BLEMessage.MwGui.dnb_yaw = ControlValues.Yaw;
					}
				}
				else
				{
					if (CurrentAxis == JoystickDirection.None)
					{
						int distanceBeginingMove = 40;

						var distance = StartLocation - touch.Location;
						float distX = Math.Abs(distance.X);
						float distY = Math.Abs(distance.Y);

						if (distX > distanceBeginingMove || distY > distanceBeginingMove)
						{
							// The first drag of more than 40 units on either axis locks the larger
							// axis. Ties go to yaw.
							CurrentAxis = distX >= distY ? JoystickDirection.Yaw : JoystickDirection.Throttle;
						}
					}

					if (CurrentAxis == JoystickDirection.Throttle)
					{
						int MinThrottle = 1;


						if (Helpers.IsBetween(ControlValues.Throttle, 127 - MinThrottle, 127 + MinThrottle, false))
						{
							ControlValues.Throttle = 127;
							App.BLEMessage.MwGui.dnb_vert_spd = 127; 
						}
						else if (ControlValues.Throttle > 127)
						{
							// Vertical speed is reduced to an eighth of the offset and pushed 5
							// away from neutral. A stick value of 255 gives 127 + 16 + 5 = 148,
							// and 0 gives 127 − 15 − 5 = 107, since the integer division rounds
							// toward zero.
							ControlValues.Throttle = (byte)(127 + ((ControlValues.Throttle - 127) / 8) + 5);
							App.BLEMessage.MwGui.dnb_vert_spd = ControlValues.Throttle;
						}
						else if (ControlValues.Throttle < 127)
						{
							ControlValues.Throttle = (byte)(127 + ((ControlValues.Throttle - 127) / 8) - 5);
							App.BLEMessage.MwGui.dnb_vert_spd = ControlValues.Throttle; 
						}

						ControlValues.Yaw = 127;
						App.BLEMessage.MwGui.dnb_yaw = 127;
					}
					else if (CurrentAxis == JoystickDirection.Yaw)
					{
						if (Helpers.IsBetween(ControlValues.Yaw, 127 - MinYaw, 127 + MinYaw, false))
						{
							ControlValues.Yaw = 127;
							App.BLEMessage.MwGui.dnb_yaw = 127;
						}
						else
						{
							ControlValues.Yaw = ControlValues.Yaw <= 127 ? (byte)(ControlValues.Yaw + MinYaw) : (byte)(ControlValues.Yaw - MinYaw);

							App.BLEMessage.MwGui.dnb_yaw = ControlValues.Yaw;
						}

						ControlValues.Throttle = 127;
						App.BLEMessage.MwGui.dnb_vert_spd = 127;
					}
					else
					{
						ControlValues.Yaw = 127;
						App.BLEMessage.MwGui.dnb_yaw = 127;
						ControlValues.Throttle = 127;
						App.BLEMessage.MwGui.dnb_vert_spd = 127;
					}
				}
			}
		}

		/// <summary>
		/// Linearly maps value from the range from1..to1 onto from2..to2, then truncates the result
		/// to a byte.
		/// </summary>
		private byte Remap ( float value, float from1, float to1, float from2, float to2 ) {
            return (byte)( ( value - from1 ) / ( to1 - from1 ) * ( to2 - from2 ) + from2 );

        }

		void NewOnTouchEnded ( CCTouch touch, CCEvent touchEvent) {
			if (CalibrationButtonClicked)
			{
				return;
			}

			if (joystickIsTouched)
			{
				if (AutoAltitudeOn)
				{
					ControlValues.Throttle = 127;
					ControlValues.Yaw = 127;

					App.BLEMessage.MwGui.dnb_yaw = 127;
				} 
				else
				{
					App.BLEMessage.MwGui.dnb_throttle = 0;
					App.BLEMessage.MwGui.dnb_yaw = 127;
					App.BLEMessage.send_raw_rc();
                    // Releasing with JoystickEndValues.Throttle below 15 also sends an emergency
                    // stop, beyond the zero-throttle command.
                    if ( JoystickEndValues.Throttle < 15 ) {
                        App.BLEMessage.EmergencyStop();
                    }
				}

			}

			// These are reset on every touch end, even when the touch was never claimed.
			CurrentAxis = JoystickDirection.None; 
			joystickIsTouched = false;
		}

        /// <summary>
        /// Rotates by the pending offset and then zeroes it, so a later call does nothing until a
        /// new offset is set.
        /// </summary>
        private void ScheduleYawCompensation ( float delta )
        {
            DroneDevice.RotateBy(StartYawCompensation);
            StartYawCompensation = 0;
        }

		#endregion

		#region Popout animations
		/// <summary>
		/// Mirrors PopIn. Buttons drop below the screen, the stick slides to negative X, touches
		/// are turned off, and any yaw offset is cleared on both this object and the IMU.
		/// </summary>
		public void PopOut ()
		{
            PoppedIn = false;
            // auto start zoom out of position
            float poTransitionTime = 0.3f;

			var AutoStartPosition = new CCMoveTo(poTransitionTime,AutoStartHiddenPosition);
			AutoStartButton.AddAction(AutoStartPosition, false);
            AutoLandButton.AddAction ( AutoStartPosition, false );
            EmergencyStopButton.AddAction ( AutoStartPosition, false );

            var joyToDefault = new CCMoveTo ( poTransitionTime, new CCPoint ( -InitialPosition.X, InitialPosition.Y ) );
			var circlesPosition = new CCMoveTo ( poTransitionTime, new CCPoint ( -InitialPosition.X, InitialPosition.Y ) );

			var joyPosition = new CCMoveTo ( poTransitionTime, new CCPoint ( -InitialPosition.X, InitialPosition.Y + (ScaledContentSize.Height / 2 ) ) );

			JoystickWhite.AddAction ( joyToDefault, false );
			JoystickBackground.AddAction ( circlesPosition, false );
            JoystickRotatingWhite.AddAction(circlesPosition, false);
            AddAction ( joyPosition, false );

            TouchListener.IsEnabled = false;
            StartYawCompensation = 0;

            GlobalVariables.imu.SetStartYawAngle(0);
        }
		#endregion
	}
}

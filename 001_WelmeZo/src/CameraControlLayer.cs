/*
 * An abstract base for the camera control screen that builds the shared buttons and status
 * indicators and runs take-off and landing of the drone through timed callbacks. Adding the layer
 * to a scene sets global flags, creates the UI, and starts ScheduleButtonsCheck every 0.2 s, which
 * switches between the start and land buttons. A start click passes three guards, stores a yaw
 * offset 0.15 s later and runs ScheduleBatteryCheck after 0.2 s. ScheduleAutostart then ticks
 * every 0.1 s until the drone is flying, and landing ticks ScheduleLand until the drone is
 * disarmed. Commands are written to App.BLEMessage.MwGui fields and then sent with the matching
 * send or query call, and leaving the screen goes through ReplaceLayer.
 */
using System;
using System.Linq;
using WelmeZo.Localization.Resx;
using CocosSharp;
using Xamarin.Forms;

namespace WelmeZo
{
    /// <summary>
    /// Subclasses supply the back-button handler and usually call CloseLayer or ReplaceLayer from
    /// it. Every other shared field is set up in AddedToScene.
    /// </summary>
    public abstract class CameraControlLayer:CCLayer, IGameLayerInterface
    {
        protected Button BackspaceButton;
        Button SettingsButton;
        Button OpenCVSettingsButton;
        Button InfoButton;
        protected Button AutoStartButton;
        protected Button AutoLandButton;

        protected BatteryStatusIndicator BatteryIndicator;
        protected SignalStatusIndicator SignalIndicator;

        protected CCSprite TableSprite;
        protected CCLabel TextLabel;
        protected Button DialogButton1;

        protected CCColor3B PlayerColor;

        /// <summary>
        /// AutoStartTimeDuration comes from ControlJoystick.CalculateAutoStartTime in
        /// ScheduleBatteryCheck. AutoStartTime is set to 0 before a take-off or landing, and each
        /// ScheduleAutostart tick adds 0.1 to it.
        /// </summary>
        protected float AutoStartTimeDuration;
        protected float AutoStartTime;
        /// <summary>
        /// Stays empty until AddSettingsButtons fills it, so HandleInfoClick must not run before
        /// that.
        /// </summary>
        private string InfoText = "";


        protected CameraControlLayer()
        {

        }    

        protected abstract void HandleBackspaceClickEnded(object sender, EventArgs args);

        /// <summary>
        /// The buttons must exist before ScheduleButtonsCheck is scheduled, because each tick
        /// dereferences AutoStartButton, AutoLandButton and BackspaceButton. PlayerColor is
        /// captured here so that ReplaceLayer can restore it on exit.
        /// </summary>
        protected override void AddedToScene()
        {
            base.AddedToScene();

           

            GlobalVariables.ARRotation = true;


            AddSettingsButtons();
            AddFlightButtons();
            AddBattery();
            AddSignal();


            GlobalVariables.DroneAutopilot = true;

            Schedule(ScheduleButtonsCheck,0.2f);
            PlayerColor = GlobalVariables.CurrentPlayer.GetColor();

            GlobalVariables.HSVNoiseDetected = false;

            // Heading is forced to 0 while this screen is active, and ReplaceLayer later restores
            // it from the player's HeadfreeMode.
            App.BLEMessage.SetHeading(0);

        }

        protected void AddSettingsButtons()
        {
            BackspaceButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon, "images/APKA DATA/BUTTON ICONS/exit");
            // Positions are offsets from the corners of the visible bounds, so the buttons stay in
            // the corners on any screen size.
            BackspaceButton.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 45, VisibleBoundsWorldspace.MaxY - 55);

            BackspaceButton.Click_ended += HandleBackspaceClickEnded;
            AddChild(BackspaceButton, 0);

            SettingsButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon, "images/APKA DATA/BUTTON ICONS/settings");
            SettingsButton.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 45, VisibleBoundsWorldspace.MaxY - 55);
            SettingsButton.Click_ended += HandleSettingsClickEnded;

            AddChild(SettingsButton, 0);

            InfoButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon, "images/APKA DATA/BUTTON ICONS/info");
            InfoButton.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 140, VisibleBoundsWorldspace.MaxY - 55);
            InfoButton.Click_ended += HandleInfoClick;

            AddChild(InfoButton, 0);


            InfoText = "For augmented reality game you need approx.\n" +
                " 1.5 m (5 ft) wide and 2 m (7 ft) \nlong free space with hard non glossy flooring. Area has to be well and evenly\n" +
                "illuminated. Avoid colors similar to the trackers in the game area.\n" +
                "1. Put on the bumpers with trackers on the front side of the drone.\n" +
                "2. Put drone in the middle of a space for the\n game with the trackers pointing\ntoward you.\nWhite square should appear around the drone, indicating a successful detection.\n" +
                "If your drone is not detected or your framerate seems low, try using the tracker\n" +
                "calibration or clean your camera lens.";

            // This button appears only when a developer password is set, and it sits directly
            // below the settings button (150 instead of 55 from the top).
            if(GlobalVariables.CurrentPlayer.DevPasswordSet)
            {
                OpenCVSettingsButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon, "images/APKA DATA/BUTTON ICONS/settings");
                OpenCVSettingsButton.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 45, VisibleBoundsWorldspace.MaxY - 150);
                OpenCVSettingsButton.Click_ended += HandleCVSettingsClickEnded;

                AddChild(OpenCVSettingsButton, 0);
            }

        }

        protected virtual void HandleInfoClick(object sender, EventArgs args)
        {
            // At z-order 100 the window draws above the buttons and indicators, which use z-order
            // 0.
            AddChild(new TextWindow(InfoText),100);
        }

        protected virtual void AddFlightButtons()
        {
            AutoStartButton = Button.GetAutoStartButton(VisibleBoundsWorldspace);
            AddChild(AutoStartButton, 0);
            AutoStartButton.Click_ended += HandleAutoStartClickEnded;

            AutoLandButton = Button.GetAutoStartButton(VisibleBoundsWorldspace,false);
            AddChild(AutoLandButton, 0);
            AutoLandButton.Click_ended += HandleAutoLandClickEnded;

            // The land button starts hidden and disabled, and from then on ScheduleButtonsCheck
            // decides which of the two flight buttons is shown.
            AutoLandButton.Visible = false;
            AutoLandButton.Disable();
          
        }

        protected void AddBattery()
        {
            BatteryIndicator = new BatteryStatusIndicator();
            BatteryIndicator.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 250, VisibleBoundsWorldspace.MaxY - 50);
            AddChild(BatteryIndicator, 0);
        }

        protected void AddSignal()
        {
            SignalIndicator = new SignalStatusIndicator();
            SignalIndicator.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 200, VisibleBoundsWorldspace.MaxY - 50);
            AddChild(SignalIndicator, 0);
        }

        void StopIfDeviceIsSlow(float delta)
        {

           


        }


        /// <summary>
        /// Autopilot and yaw are reset here, then ReplaceLayer resets them again and disposes this
        /// layer. The final DisableFollowMe call therefore runs after this layer has been removed.
        /// </summary>
        protected void CloseLayer(CCLayer nextLayer)
        {
            

            GlobalVariables.DroneAutopilot = false;
            App.BLEMessage.MwGui.dnb_YawDegrees = 0;

            ReplaceLayer(nextLayer);

            DependencyService.Get<IARGame>().DisableFollowMe();

        }
        protected void HandleSettingsClickEnded(object sender, EventArgs args)
        {
            AddChild(new SettingsLayer(true), 1000);
        }
        protected void HandleCVSettingsClickEnded(object sender, EventArgs args)
        {
            AddChild(new OpenCVSettingsLayer(), 10000);
        }


        /// <summary>
        /// Must be the last thing a caller does with this layer, because it ends with
        /// RemoveFromParent and Dispose. Each scene child except new_layer is popped out, and
        /// new_layer is added only if it is absent, so it is never added twice.
        /// </summary>
        protected void ReplaceLayer(CCLayer new_layer)
        {
           
            GlobalVariables.CurrentPlayer.SetColor(PlayerColor);

            GlobalVariables.DroneAutopilot = false;
            App.BLEMessage.MwGui.dnb_YawDegrees = 0;

            App.BLEMessage.SetHeading(GlobalVariables.CurrentPlayer.HeadfreeMode ? (byte)1 : (byte)0);

            // The foreach casts each scene child to IGameLayerInterface, so a child that does not
            // implement it throws InvalidCastException. ToList copies the children so the scene
            // can change during the loop.
            foreach (IGameLayerInterface child in GlobalVariables.ControlCocosSharpScene.Children.ToList())
            {
                if (child != new_layer)
                {
                    child.PopOut();
                }
            }

            if (!GlobalVariables.ControlCocosSharpScene.Children.Contains(new_layer))
            {
                GlobalVariables.ControlCocosSharpScene.AddChild(new_layer, 0);
            }

            DependencyService.Get<IARGame>().DisableFollowMe();

            GlobalVariables.ControlScreenLayer.Visible = true;

            App.BLEMessage.send_dnb_color();

            GlobalVariables.ARRotation = false;

            RemoveFromParent(true);
            Dispose();
        }


        /// <summary>
        /// The guards run in a fixed order: noise, then tracking, then frame rate. Any failing
        /// guard returns before a single command reaches the drone.
        /// </summary>
        protected void HandleAutoStartClickEnded(object sender, EventArgs args)
        {

            

            if (GlobalVariables.HSVNoiseDetected)
            {
                Speaker.speak(AppResources.EnviromentTooCluttered);

                GlobalVariables.HSVOn = true;
                HSVNoiseWarning();
                return;
            }

            if (GlobalVariables.DroneIsTracked == false)
            {
                Speaker.speak(AppResources.TrackYourDrone);
                MessageIndicator.GenerateMessageIndicator(AppResources.TrackYourDrone.ToUpper());
                
                return;
            }



            // Below 17 FPS with HSV on, the first press only turns HSV off and returns. A second
            // press while still below 17 shows the low-FPS dialog instead.
            if (GlobalVariables.LastFPSPrint < 17)
            {
                if (GlobalVariables.HSVOn)
                {
                    GlobalVariables.HSVOn = false;
                    Speaker.speak(AppResources.DeviceTooSlowTurningOffHSV);
                    return;
                }
                Speaker.speak(AppResources.LowFps);
                LowFPSWarning();
                return;
                
            }

            
            App.BLEMessage.MSPquery(108);
            App.BLEMessage.MSPquery(102);

           


            // The IMU yaw references are reset now, and the delayed callback below reads the
            // resulting yaw 0.15 s later.
            GlobalVariables.imu.SetStartYawAngle(0);
            GlobalVariables.imu.FirstTouchDiff();

            // Stores device yaw minus drone heading (degrees converted to radians), wrapped once
            // into [-π, π]. For example, yaw -3.0 and heading 90 give -3.0 - 1.571 = -4.571, which
            // is below -π, so adding 2π yields 1.712.
            ScheduleOnce(obj =>
            {

                int Heading = App.BLEMessage.MwGui.heading;
                GlobalVariables.AugmentTakeoffDeviceYaw = GlobalVariables.yaw - (Heading * Math.PI / 180);

                if (GlobalVariables.AugmentTakeoffDeviceYaw > Math.PI)
                {
                    GlobalVariables.AugmentTakeoffDeviceYaw -= 2 * Math.PI;
                }
                else if (GlobalVariables.AugmentTakeoffDeviceYaw < -Math.PI)
                {
                    GlobalVariables.AugmentTakeoffDeviceYaw += 2 * Math.PI;
                }

                DependencyService.Get<IARGame>().ResetOutputRecorder(); 


            }, 0.15f);

            



            App.BLEMessage.check_battery_status();

            // Runs 0.2 s after the battery status request has been sent.
            this.ScheduleOnce(ScheduleBatteryCheck, 0.2f);

            App.BLEMessage.SetHeading(0);



            
        }


        /// <summary>
        /// If the joystick reports the drone is not level, a calibration layer is shown above
        /// everything (z-order Int32.MaxValue) and take-off stops. A duration of zero or less
        /// counts as a depleted battery.
        /// </summary>
        protected void ScheduleBatteryCheck(float delta)
        {
            if (GlobalVariables.ControlScreenLayer.joystick.DroneLeveled == false)
            {
                
                GlobalVariables.ControlCocosSharpScene.AddChild(new DroneUncalibratedLayer(false), Int32.MaxValue);

                return;
            }
            AutoStartTimeDuration = ControlJoystick.CalculateAutoStartTime();


            Console.WriteLine(AutoStartTimeDuration + " auto start time duration");

            if (AutoStartTimeDuration > 0)
            {
                GlobalVariables.ControlScreenLayer.joystick.AutoStarting = true;
                // Neutral sticks (127) and zero throttle are sent once before the timed ramp
                // starts.
                App.BLEMessage.MwGui.dnb_throttle = 0;
                App.BLEMessage.MwGui.dnb_yaw = 127;
                App.BLEMessage.MwGui.dnb_YawDegrees = 0;
                App.BLEMessage.MwGui.dnb_roll = 127;
                App.BLEMessage.MwGui.dnb_pitch = 127;
                App.BLEMessage.MwGui.dnb_vert_spd = 127;
                App.BLEMessage.send_raw_rc();

                App.BLEMessage.MSPquery(151);
                App.BLEMessage.MSPquery(162);

                AutoStartTime = 0;
                GlobalVariables.ControlScreenLayer.joystick.AutoStarting = true;
                // The interval of 0.1 s matches the 0.1 step in ScheduleAutostart, so the ramp
                // takes about duration/0.1 ticks. The strict > test and float rounding of the
                // repeated 0.1 steps can move the count by one.
                this.Schedule(ScheduleAutostart, 0.1f);

                GlobalVariables.drone_status = GlobalVariables.droneStatus.Starting;

                // Manual control stays off during the ramp, and ScheduleAutostart turns it back on
                // once the ramp ends.
                GlobalVariables.EnableDroneControl = false;
            }
            else
            {
                Speaker.speak(AppResources.BatteryDepleted);
            }
        }

        protected void ScheduleAutostart(float delta)
        {
            AutoStartTime += 0.1f;
            App.BLEMessage.MSPquery(109);
            // When the ramp ends the callback unschedules itself, sends neutral vertical speed,
            // and sends the altitude hold 0.9 s later.
            if (AutoStartTime > AutoStartTimeDuration)
            {
                App.BLEMessage.MwGui.dnb_vert_spd = 127;
                App.BLEMessage.send_vert_spd();
                this.ScheduleOnce(ScheduleAltitudeSend, 0.9f);
                this.Unschedule(ScheduleAutostart);
                GlobalVariables.ControlScreenLayer.joystick.AutoStarting = false;

                GlobalVariables.drone_status = GlobalVariables.droneStatus.Flying;

                GlobalVariables.EnableDroneControl = true;
            }
        }

        protected void ScheduleAltitudeSend(float delta)
        {
            App.BLEMessage.MwGui.dnb_alt_hold = 1000;
            App.BLEMessage.send_alt();
        }

        /// <summary>
        /// Starts ScheduleLand every 0.1 s and sends neutral roll, pitch and yaw once. Vertical
        /// speed is then set on every ScheduleLand tick.
        /// </summary>
        protected void HandleAutoLandClickEnded(object sender, EventArgs args)
        {
            AutoStartTime = 0;
            this.Schedule(ScheduleLand, 0.1f);
            GlobalVariables.ControlScreenLayer.joystick.AutoStarting = true;
            App.BLEMessage.MwGui.dnb_yaw = 127;
            App.BLEMessage.MwGui.dnb_roll = 127;
            App.BLEMessage.MwGui.dnb_pitch = 127;
            App.BLEMessage.send_raw_rc();

        }

        /// <summary>
        /// Keeps resending the landing speed and neutral sticks on every tick and stops only when
        /// drone_status reads Disarmed. Until then manual control stays off.
        /// </summary>
        protected void ScheduleLand(float delta)
        {
            if (GlobalVariables.drone_status != GlobalVariables.droneStatus.Disarmed)
            {

                GlobalVariables.EnableDroneControl = false;
                App.BLEMessage.MwGui.dnb_vert_spd = GlobalVariables.AutoLandSpeed;
                App.BLEMessage.send_vert_spd();
                App.BLEMessage.MwGui.dnb_YawDegrees = 0;
                App.BLEMessage.MwGui.dnb_roll = 127;
                App.BLEMessage.MwGui.dnb_pitch = 127;
                App.BLEMessage.MwGui.dnb_yaw = 127;
                App.BLEMessage.send_raw_rc();
                
            }
            else
            {
                this.Unschedule(ScheduleLand);
                GlobalVariables.drone_status = GlobalVariables.droneStatus.Disarmed;
                GlobalVariables.ControlScreenLayer.joystick.AutoStarting = false;
                DroneDevice.StopAllEffect();

            }
        }

        protected virtual  void ScheduleButtonsCheck(float delta)
        {
            App.BLEMessage.MSPquery(167);

            // There are three states. On the ground and connected, take-off and back are allowed.
            // In flight and connected, only landing is allowed. When disconnected, both flight
            // buttons are disabled but back stays enabled.
            if (App.BLEMessage.MwGui.isFlying == 0 && App.BluetoothLE.Connected)
            {
                AutoStartButton.Enable();
                AutoStartButton.Visible = true;

          
                AutoLandButton.Disable();
                AutoLandButton.Visible = false;

                BackspaceButton.Enable();
            }
            else if(App.BluetoothLE.Connected)
            {
                AutoStartButton.Disable();
                AutoStartButton.Visible = false;

                
                AutoLandButton.Enable();
                AutoLandButton.Visible = true;
                BackspaceButton.Disable();


                //if lost by detection
                if ((DateTime.Now - GlobalVariables.lastTimeDroneDetected).TotalMilliseconds > 2000 && App.BluetoothLE.Connected)
                {

                    Speaker.speak(AppResources.DroneLost);
                    this.Schedule(ScheduleLand, 0.1f);
                }
                
            }
            else
            {

                AutoStartButton.Disable(); ;
                AutoLandButton.Disable();

                BackspaceButton.Enable();
            }

        }


        public void PopIn()
        {
        }

       


        public void PopOut()
        {

        }


        public void Reset()
        {
            
        }


        /// <summary>
        /// Only one dialog exists at a time, because an existing table is removed first. The label
        /// and OK button are children of TableSprite, so scaling and removing the table also
        /// applies to them.
        /// </summary>
        public void ShowWarningDialog(string message, EventHandler HandleOkClickEnded,float textScale = 2.1f)
        {
            
            if (TableSprite != null)
            {
                RemoveTable();
            }
            TableSprite = new CCSprite("images/HDGraphic/Table/scoreTable");
            TableSprite.Position = VisibleBoundsWorldspace.Center;

            AddChild(TableSprite, 0);

            TextLabel = LabelCreator.CreateLabel(message.ToUpper(), "fonts/Montserrat-SemiBold.ttf");


            TextLabel.Scale = textScale;

            // With anchor (0, 0.5), x is half the table width minus half the scaled label width,
            // which centres the label. For example, a table 800 wide and a label 300 wide give x =
            // 250.
            TextLabel.Position = new CCPoint(TableSprite.ContentSize.Width / 2 - TextLabel.ScaledContentSize.Width / 2, TableSprite.ContentSize.Height/2+50);
            TextLabel.AnchorPoint = new CCPoint(0, 0.5f);
            TableSprite.AddChild(TextLabel, 0);

            DialogButton1 = new Button("images/HDGraphic/Table/OKButtonTable");
            DialogButton1.Position = new CCPoint(210,70);


            TableSprite.AddChild(DialogButton1, 0);
            DialogButton1.Click_ended +=HandleOkClickEnded;

            // The scale is applied after the children are added, and it halves the whole dialog,
            // label and button included.
            TableSprite.Scale = 0.5f;
        }


        protected void LowFPSWarning()
        {
            // The resource text holds a literal backslash followed by n, and Replace turns each
            // one into a real line break.
            var message = AppResources.ARDetectionSpeedSlow.Replace("\\n", "\n").ToUpper();

            ShowWarningDialog(message, HandleTryAgainButton);

        }

        protected virtual void HSVNoiseWarning()
        {
            var message = AppResources.ARNoiseDetectedCalibrate.Replace("\\n", "\n".ToUpper());

            ShowWarningDialog(message, HandleNoiseOkButton);
        }

        /// <summary>
        /// Closes the dialog and turns HSV off 5 s later. It was switched on when noise blocked the
        /// take-off.
        /// </summary>
        void HandleNoiseOkButton(object sender, EventArgs args)
        {
            RemoveTable();
            ScheduleOnce(TurnDroneVisionOff,5);
        }

        void TurnDroneVisionOff(float delta)
        {
            GlobalVariables.HSVOn = false;
        }

        /// <summary>
        /// TableSprite must be non-null here. ShowWarningDialog checks this, and the OK handlers
        /// exist only while a table is shown. Clearing the fields lets the next dialog be built
        /// from scratch.
        /// </summary>
        void RemoveTable()
        {
            TableSprite.RemoveFromParent();
            TableSprite.Dispose();

            TableSprite = null;
            TextLabel = null;
            DialogButton1 = null;

        }

        void HandleTryAgainButton(object sender, EventArgs args)
        {
            RemoveTable();

        }



    }
}

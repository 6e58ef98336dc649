/*
 * Runs a barometer calibration screen. It shows the live barometer temperature, lets the user
 * start a calibration run once the drone is cool enough, and tracks progress as the temperature
 * climbs to a target. When the layer is added it pauses the rest of the UI, sets the three nitro
 * values and schedules ScheduleTemperatureCheck every 0.1 s; that check swaps the Start, Stop,
 * Done and exit buttons based on connection, flight state and progress. HandleStartClick records
 * the starting temperature and schedules ScheduleProgressUpdate, which fills the bar and sends RC
 * data each tick. PopOut undoes the pausing and nitro changes, then removes and disposes the
 * layer.
 */
using CocosSharp;
using System;

namespace WelmeZo
{
    public class BarometerCalibrationLayer : CCLayer, IGameLayerInterface
    {
        MovingBackground Background;

        CCLabel CalibrationProgressLabel;
        PercentageProgressBar ProgressBar;

        FancyButton BackspaceButton;

        FancyButton StartButton;
        FancyButton DoneButton;
        StopButton StopCalibrationButton;

        CCLabel WarningLabel, ExplanationLabel, DroneCalibratedLabel;

        CCSprite HoldDroneSprite;

        /// <summary>
        /// Start is accepted only at or below this barometer temperature, and the temperature label
        /// turns green at the same threshold.
        /// </summary>
        const int MinRequiredTemperature = 35;
        /// <summary>
        /// This is the target temperature for a run. Progress is measured from MinTemperature up to
        /// this value, and the Done state needs BaroTemperature at or above it.
        /// </summary>
        int MaxTemperature = 40;
        /// <summary>
        /// Holds the barometer temperature captured when Start is accepted; it is the zero point of
        /// the progress bar.
        /// </summary>
        int MinTemperature;

        CCLabel TemperatureLabel, RequiredTemparatureLabel;
        /// <summary>
        /// This is true when the layer comes from AddLayerToTop. In that case it pauses every scene
        /// layer except TopIndicatorLayer instead of just its parent, and the exit button stays
        /// disabled until progress completes or the connection drops.
        /// </summary>
        bool ForcedUpdate;

        public BarometerCalibrationLayer(bool forcedUpdate = false)
        {
            ForcedUpdate = forcedUpdate;
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            AddAssets();
            AddButtons();

            // Only the parent is paused in the normal case. The forced case pauses whole scene
            // layers, so the same choice must be mirrored in PopOut.
            if (ForcedUpdate)
                PauseOtherLayers();
            else
            {
                Parent.Pause();
                Parent.PauseListeners(true);
            }

            // These values stay at 127 for as long as the layer is open; PopOut sets them back to
            // 0.
            App.BLEMessage.YawNitro = 127;
            App.BLEMessage.RollNitro = 127;
            App.BLEMessage.PitchNitro = 127;
            // The temperature check runs every 0.1 s from now until the layer is removed,
            // regardless of whether a run has started.
            Schedule(ScheduleTemperatureCheck, 0.1f);
        }

        void AddAssets()
        {
            Background = new MovingBackground();
            Background.Position = VisibleBoundsWorldspace.Center;
            AddChild(Background);

            //init Warning string
            WarningLabel = LabelCreator.CreateLabel(Localization.Resx.AppResources.BaroCalibrationWarning.Replace("\\n", "\n").ToUpper(),
                "fonts/Montserrat-SemiBold.ttf", 30f, CCTextAlignment.Center);
            WarningLabel.Position = new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MaxY - 75f);
            AddChild(WarningLabel);

            float explanationX = VisibleBoundsWorldspace.MidX - 450;

            //init Explanation string
            ExplanationLabel = LabelCreator.CreateLabel(Localization.Resx.AppResources.BaroCalibrationInstruction.Replace("\\n", "\n").ToUpper(),
                "fonts/Montserrat-SemiBold.ttf", 20f, CCTextAlignment.Left);
            ExplanationLabel.AnchorPoint = new CCPoint(0, .5f);
            ExplanationLabel.Position = new CCPoint(explanationX, VisibleBoundsWorldspace.MaxY - 215);
            AddChild(ExplanationLabel);

            //init hold drone image
            HoldDroneSprite = new CCSprite("BAROMETER CALIBRATION/hold.png");
            HoldDroneSprite.Scale = 0.3f;
            HoldDroneSprite.Position = new CCPoint(VisibleBoundsWorldspace.MidX + 250, VisibleBoundsWorldspace.MaxY - 185f);
            AddChild(HoldDroneSprite);

            //init DroneCalibrated string
            DroneCalibratedLabel = LabelCreator.CreateLabel(Localization.Resx.AppResources.BaroCalibrationSuccess.ToUpper(), 
                "fonts/Montserrat-SemiBold.ttf", 20f, CCTextAlignment.Left);
            DroneCalibratedLabel.AnchorPoint = new CCPoint(0, .5f);
            DroneCalibratedLabel.Position = new CCPoint(explanationX, HoldDroneSprite.PositionY - 150f);
            AddChild(DroneCalibratedLabel);

            //Init CalibrationProgress string
            CalibrationProgressLabel = LabelCreator.CreateLabel(Localization.Resx.AppResources.BaroCalibrationProgress.ToUpper(), 
                "fonts/Montserrat-SemiBold.ttf", 20f, CCTextAlignment.Left);
            CalibrationProgressLabel.AnchorPoint = new CCPoint(0, .5f);
            CalibrationProgressLabel.Position = new CCPoint(explanationX, DroneCalibratedLabel.PositionY - 75f);
            AddChild(CalibrationProgressLabel);

            //init Progress bar
            ProgressBar = new PercentageProgressBar("images/APKA DATA/PROGRESS BAR/progress_bar.png", "images/APKA DATA/PROGRESS BAR/progress_bar_background.png");
            ProgressBar.Position = new CCPoint(VisibleBoundsWorldspace.MidX + 150, DroneCalibratedLabel.PositionY - 75f);
            AddChild(ProgressBar);

            TemperatureLabel = LabelCreator.CreateLabel(Localization.Resx.AppResources.BaroCalibrationCurrentTemperature.ToUpper() + " " + App.BLEMessage.MwGui.BaroTemperature,
                "fonts/Montserrat-SemiBold.ttf", 20f, CCTextAlignment.Left);
            TemperatureLabel.AnchorPoint = new CCPoint(0, .5f);
            TemperatureLabel.Position = new CCPoint(explanationX, ProgressBar.PositionY - 55f);
            AddChild(TemperatureLabel);

            RequiredTemparatureLabel = LabelCreator.CreateLabel(Localization.Resx.AppResources.BaroCalibrationRequiredTemperature.ToUpper(),
                "fonts/Montserrat-SemiBold.ttf", 20f, CCTextAlignment.Left);
            RequiredTemparatureLabel.AnchorPoint = new CCPoint(0, .5f);
            RequiredTemparatureLabel.Position = new CCPoint(explanationX, ProgressBar.PositionY - 80f);
            AddChild(RequiredTemparatureLabel);
        }

        void AddButtons()
        {
            BackspaceButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon, "images/APKA DATA/BUTTON ICONS/exit", 1f);
            BackspaceButton.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 45, VisibleBoundsWorldspace.MaxY - 55);
            BackspaceButton.Click_ended += HandleBackspaceClick;
            AddChild(BackspaceButton);

            // A forced calibration cannot be dismissed at first. ScheduleTemperatureCheck
            // re-enables exit on disconnect, and ScheduleProgressUpdate re-enables it on
            // completion.
            if (ForcedUpdate)
                BackspaceButton.Disable();

            StartButton = FancyButton.FancyButtonFactory(FancyButtonType.Wide, FancyButtonVisual.Text, Localization.Resx.AppResources.Start.ToUpper());
            StartButton.Position = new CCPoint(VisibleBoundsWorldspace.MidX - 200, VisibleBoundsWorldspace.MinY + 70);
            StartButton.Click_ended += HandleStartClick;
            AddChild(StartButton);

            // Done sits exactly where Start is and stays hidden and disabled until
            // ScheduleTemperatureCheck sees a finished run. It then closes the layer through the
            // same handler as the exit button.
            DoneButton = FancyButton.FancyButtonFactory(FancyButtonType.Wide, FancyButtonVisual.Text, Localization.Resx.AppResources.Done.ToUpper());
            DoneButton.Position = new CCPoint(VisibleBoundsWorldspace.MidX - 200, VisibleBoundsWorldspace.MinY + 70);
            DoneButton.Click_ended += HandleBackspaceClick;
            AddChild(DoneButton);
            DoneButton.Visible = false;
            DoneButton.Disable();

            StopCalibrationButton = new StopButton("STOP BUTTON/stop_button1.png");
            StopCalibrationButton.Click_ended += HandleStopCalibrationClick;
            AddChild(StopCalibrationButton);
            StopCalibrationButton.Position = new CCPoint(VisibleBoundsWorldspace.MidX + 200, VisibleBoundsWorldspace.MinY + 75);

            // Start visible and Stop hidden is the idle state; the temperature check keeps
            // reasserting it while the drone is not flying.
            EnableStart();
        }

        void HandleBackspaceClick(object sender, EventArgs e)
        {
            PopOut();
        }

        void HandleStartClick(object sender, EventArgs e)
        {
            // Both conditions are required. For example, a connected drone at 33 starts a run,
            // while one at 36 gets the cool-down message and nothing is scheduled.
            if (App.BluetoothLE.Connected && App.BLEMessage.MwGui.BaroTemperature <= MinRequiredTemperature)
            {
                GlobalVariables.drone_status = GlobalVariables.droneStatus.Starting;
                // The current temperature becomes the baseline. Since it is at most 35 here,
                // MaxTemperature minus MinTemperature is at least 5, so the progress division
                // never hits zero.
                MinTemperature = App.BLEMessage.MwGui.BaroTemperature;
                App.BLEMessage.MSPquery(181);
                // Progress updates run every 0.2 s until ScheduleProgressUpdate or the Stop button
                // unschedules them.
                Schedule(ScheduleProgressUpdate, 0.2f);
            }
            else
            {
                if (!App.BluetoothLE.Connected) //not connected
                {
                    Speaker.speak(Localization.Resx.AppResources.ConnectDrone);
                    MessageIndicator.GenerateMessageIndicator(Localization.Resx.AppResources.ConnectDrone.ToUpper());
                }
                else if (App.BLEMessage.MwGui.BaroTemperature > MinRequiredTemperature) //baro temp too high
                {
                    Speaker.speak(Localization.Resx.AppResources.CoolYourDrone);
                    MessageIndicator.GenerateMessageIndicator(Localization.Resx.AppResources.CoolYourDrone.ToUpper());
                }
            }
        }
        void HandleStopCalibrationClick(object sender, EventArgs e)
        {
            // Stopping leaves the progress bar at its last value and does not reset
            // MinTemperature; a new Start overwrites both.
            App.BLEMessage.EmergencyStop();
            Unschedule(ScheduleProgressUpdate);
        }

        void ScheduleTemperatureCheck(float delta)
        {
            // The label shows whatever BaroTemperature MwGui holds at this moment, so it can lag
            // one tick behind the query.
            App.BLEMessage.MSPquery(182);
            TemperatureLabel.Text = Localization.Resx.AppResources.BaroCalibrationCurrentTemperature.ToUpper() + " " + App.BLEMessage.MwGui.BaroTemperature;

            if (App.BLEMessage.MwGui.BaroTemperature <= MinRequiredTemperature) //done - green
                TemperatureLabel.Color = CCColor3B.Green;
            else //not done - red
                TemperatureLabel.Color = CCColor3B.Red;

            // Losing the connection always unlocks exit, even in the forced case, so the user is
            // not stuck on this screen.
            if (!App.BluetoothLE.Connected)
                BackspaceButton.Enable();

            App.BLEMessage.MSPquery(167);
            // While the drone is flying, only Stop is offered and exit is locked. On the ground,
            // the screen is either the finished Done state or the idle Start state.
            if (App.BLEMessage.MwGui.isFlying == 0)
            {
                // The finished state needs both a hot enough reading and a full bar. The bar
                // reaches 100 only after ScheduleProgressUpdate has seen the target temperature.
                if (App.BLEMessage.MwGui.BaroTemperature >= MaxTemperature && ProgressBar.Percentage >= 100)
                {
                    StartButton.Visible = false;
                    StartButton.Disable();

                    StopCalibrationButton.Visible = false;
                    StopCalibrationButton.Disable();

                    DoneButton.Visible = true;
                    DoneButton.Enable();
                }
                else
                {
                    EnableStart();
                    // In the forced case this branch leaves exit as it is, so it stays locked
                    // until completion or disconnect.
                    if (!ForcedUpdate)
                        BackspaceButton.Enable();
                }
            }
            else
            {
                EnableStop();
                BackspaceButton.Disable();
            }
        }
        void ScheduleProgressUpdate(float delta)
        {
            // A disarmed drone at or above the target completes the run: the bar is pinned to 100
            // and updates stop.
            if (App.BLEMessage.MwGui.BaroTemperature >= MaxTemperature && (GlobalVariables.drone_status == GlobalVariables.droneStatus.Disarmed))
            {
                ProgressBar.Percentage = 100;
                if(ForcedUpdate)
                    BackspaceButton.Enable();
                Unschedule(ScheduleProgressUpdate);
            }
            else if (GlobalVariables.drone_status == GlobalVariables.droneStatus.Disarmed)
            {
                // A disarmed drone below the target ends the updates without filling the bar. The
                // single exception is a reading exactly one below target (39 with the default of
                // 40), where updates keep running.
                if (App.BLEMessage.MwGui.BaroTemperature != MaxTemperature - 1)
                    Unschedule(ScheduleProgressUpdate);
            }
            else
            {
                // This is a linear fill from the baseline to the target. For example, with
                // MinTemperature 30 and MaxTemperature 40, each degree adds 10, so a reading of 35
                // gives 50 percent.
                ProgressBar.Percentage = (100f / (MaxTemperature - MinTemperature)) * (App.BLEMessage.MwGui.BaroTemperature - MinTemperature);
            }
            // RC data is sent on every tick, including the tick that unschedules the update.
            App.BLEMessage.send_raw_rc();
        }

        void EnableStart()
        {
            StartButton.Visible = true;
            StartButton.Enable();
            StopCalibrationButton.Visible = false;
            StopCalibrationButton.Disable();
        }
        void EnableStop()
        {
            StartButton.Visible = false;
            StartButton.Disable();
            StopCalibrationButton.Visible = true;
            StopCalibrationButton.Enable();
        }

        public void PopIn()
        {
        }

        public void PopOut()
        {
            // These reverse the 127 nitro values set in AddedToScene and switch the front LED off
            // before leaving.
            App.BLEMessage.YawNitro = 0;
            App.BLEMessage.RollNitro = 0;
            App.BLEMessage.PitchNitro = 0;
            App.BLEMessage.SetFrontLed(0);
            if (ForcedUpdate)
                ResumeOtherLayers();
            else
            {
                Parent.Resume();
                Parent.ResumeListeners(true);
            }

            // Parent is used before RemoveFromParent detaches this layer, so the resume calls have
            // to come first.
            RemoveFromParent(true);
            Dispose();
        }

        public void Reset()
        {
        }

        /// <summary>
        /// Schedules a forced calibration layer onto IndicatorLayer after 0.01 s, so the add
        /// happens on a later scheduler tick rather than during the caller.
        /// </summary>
        public static void AddLayerToTop()
        {
            GlobalVariables.IndicatorLayer.ScheduleOnce((float delta) =>
            {
                if (GlobalVariables.IndicatorLayer != null)
                {
                    //check if layer is already visible
                    if (GlobalVariables.IndicatorLayer.Children != null)
                        foreach (CCNode node in GlobalVariables.IndicatorLayer.Children)
                        {
                            // An existing calibration or uncalibrated layer blocks the add, so
                            // repeated calls do not stack copies.
                            if (node is DroneUncalibratedLayer || node is BarometerCalibrationLayer)
                            {
                                return;
                            }
                        }
                    // Passing true makes this the forced variant, with other layers paused and
                    // exit locked.
                    GlobalVariables.IndicatorLayer.AddChild(new BarometerCalibrationLayer(true), 0);
                    Console.WriteLine("adding baro layer");
                }
            }, 0.01f);
        }

        /// <summary>
        /// This pauses every direct child of the control scene except TopIndicatorLayer instances,
        /// together with their listeners.
        /// </summary>
        void PauseOtherLayers()
        {
            if (GlobalVariables.ControlCocosSharpScene.Children != null)
                foreach (CCNode node in GlobalVariables.ControlCocosSharpScene.Children)
                {
                    if (!(node is TopIndicatorLayer))
                    {
                        node.Pause();
                        node.PauseListeners(true);
                    }
                }
        }

        /// <summary>
        /// This mirrors PauseOtherLayers over the same set of children, so it should run only after
        /// a matching pause.
        /// </summary>
        void ResumeOtherLayers()
        {
            if (GlobalVariables.ControlCocosSharpScene.Children != null)
                foreach (CCNode node in GlobalVariables.ControlCocosSharpScene.Children)
                {
                    if (!(node is TopIndicatorLayer))
                    {
                        node.Resume();
                        node.ResumeListeners(true);
                    }
                }
        }
    }
}

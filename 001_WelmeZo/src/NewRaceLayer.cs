/*
 * Runs the shared part of a drone race screen. When added to the scene it builds the HUD and
 * buttons, counts down from three, and then every 0.2 s polls the drone's flight flag and the IR
 * byte it received. IR bytes split into base messages, which advance checkpoints and grant
 * power-ups, and drone messages, which apply heavy-shot damage. Finishing the race or losing all
 * lives ends it and requests auto-landing, and the result table appears once the drone is down.
 * Subclasses add the networking and the three navigation handlers, while PopOut and MyDispose
 * restore the player's tilt limit and release the timers.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using CocosSharp;

namespace WelmeZo
{
    public abstract class NewRaceLayer : CCLayer, IGameLayerInterface
    {
        // WIDGETS
        protected Button BackspaceButton;
        protected Button SettingsButton;
        /// <summary>
        /// Its BottomButton and TopButton become NitroFireButton and ShootButton in AddButtons.
        /// </summary>
        private ActionButton ActionButton;
        /// <summary>
        /// Only assigned when GameInfo.DeathRace is set, so it stays null otherwise.
        /// </summary>
        protected FireButton ShootButton;
        protected FireButton NitroFireButton;

        protected CCLabel LapLabel;
        protected CCLabel CountdownLabel;

        protected TimerLabel TimeLabel;
        protected RaceProgressManager ProgressManager;
        protected RaceTable ResultTable;
        protected HealthBar MortalityHealthBar;

        // OTHER CLASSES
        protected Timer CheckGameTimer;
        protected Timer CountdownTimer;

        protected RaceGameInfo GameInfo;
        protected RacePlayerStatus PlayerStatus;

        /// <summary>
        /// Refreshed from the BLE flight flag on every game check. Shooting and nitro do nothing
        /// while it is false.
        /// </summary>
        protected bool DroneIsFlying;
        protected bool FreezeActive;
        protected bool RaceInProgress;

        /// <summary>
        /// Built once in the constructor from a heavy-shot message in the player's color, then sent
        /// unchanged on every shot.
        /// </summary>
        protected byte DroneShootMessage;

        /// <summary>
        /// Each heavy shot removes 20, so from 100 the fifth hit brings CurrentLives to 0 and ends
        /// the race.
        /// </summary>
        protected int MaxLives = 100;
        protected int CurrentLives = 100;

        /// <summary>
        /// Once this is false, base IR messages are ignored, so an eliminated player stops
        /// progressing.
        /// </summary>
        protected bool PlayerAlive => CurrentLives > 0;

        /// <summary>
        /// Counts 3, 2, 1, then start at 0, and the race begins when it reaches -1.
        /// </summary>
        private int secondsLeft = 3;
        /// <summary>
        /// Holds the player's own tilt limit, because the constructor overwrites it with
        /// RaceMaximumTilt. It is restored when the result table appears and in PopOut.
        /// </summary>
        private int OriginalMaximumTilt;
        private const int RaceMaximumTilt = 40;

        protected NewRaceLayer(RaceGameInfo gameInfo)
        {
            GameInfo = gameInfo;
            // Convert.ToByte with base 2 parses the message string as binary digits.
            DroneShootMessage = Convert.ToByte(DroneMessage.CreateHeavyShot(GlobalVariables.CurrentPlayer.GetColor()), 2);

            PlayerStatus = new RacePlayerStatus(GlobalVariables.CurrentPlayer.Name, 0, true, true, GlobalVariables.CurrentPlayer.GetColor());
            RaceInProgress = true;

            SetupTimers();

            this.ResultTable = new RaceTable();
            this.OriginalMaximumTilt = GlobalVariables.CurrentPlayer.MaximalTilt;
            GlobalVariables.CurrentPlayer.MaximalTilt = RaceMaximumTilt;
        }

        private void SetupTimers()
        {
            CheckGameTimer = new Timer();
            CheckGameTimer.Interval = 200;
            CheckGameTimer.Elapsed += GameTimerElapsed;

            CountdownTimer = new Timer();
            CountdownTimer.Interval = 1000;
            CountdownTimer.Elapsed += CountdownElapsed;
        }

        #region HANDLING MESSAGES

        /// <summary>
        /// Runs every 0.2 s through ScheduleGameCheck. The time label follows the flight flag: it
        /// starts when the drone is airborne during the race and stops when it lands, so only
        /// flying time is counted. IR messages are read only while flying.
        /// </summary>
        protected virtual void GameTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // TIMER STUFF
            DroneIsFlying = App.BLEMessage.MwGui.isFlying == 1;

            App.BLEMessage.check_game();
            if (DroneIsFlying)
            {
                ProcessIRMessageReceived();

                if (!this.TimeLabel.Started && RaceInProgress)
                    this.TimeLabel.startTimer();
            }
            else
            {
                if (TimeLabel.Started && RaceInProgress)
                    this.TimeLabel.stopTimer();
            }
        }

        #endregion

        /// <summary>
        /// Assets and buttons must exist before StartCountdown, because countdown ticks write
        /// CountdownLabel and LapLabel and the game check reads TimeLabel.
        /// </summary>
        protected override void AddedToScene()
        {
            base.AddedToScene();
            AddAssets();
            AddButtons();

            GlobalVariables.ControlScreenLayer.PopInForMultiplayer();

            StartCountdown();

            Schedule(ScheduleGameCheck, 0.2f);
            Schedule(ScheduleButtonHiding, 0.25f);
        }

        protected virtual void AddAssets()
        {
            // The label is anchored at its left edge and shifted left by half its width, so the
            // initial text sits centered.
            TimeLabel = new TimerLabel("00:00:00", "fonts/Montserrat-SemiBold.ttf", 45);

            TimeLabel.AnchorPoint = new CCPoint(0, 0.5f);
            TimeLabel.Position =
                new CCPoint(VisibleBoundsWorldspace.MidX - TimeLabel.ContentSize.Width / 2,
                    VisibleBoundsWorldspace.MaxY - 100);
            AddChild(TimeLabel);

            ProgressManager = new RaceProgressManager(GameInfo);
            ProgressManager.Position =
                new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MidY - 50);
            ProgressManager.Scale = 0.5f;
            AddChild(ProgressManager);
            
            LapLabel = LabelCreator.CreateLabel($"0 of {GameInfo.LapCount}", "fonts/Montserrat-SemiBold.ttf", 45);
            LapLabel.Position = VisibleBoundsWorldspace.Center;
            // Stays hidden until the countdown reaches -1.
            LapLabel.Visible = false;
            AddChild(LapLabel);

            CountdownLabel = LabelCreator.CreateLabel("3", "fonts/Montserrat-SemiBold.ttf", 45);
            CountdownLabel.Position = VisibleBoundsWorldspace.Center;
            CountdownLabel.Color = CCColor3B.Green;
            AddChild(CountdownLabel);

            // The health bar exists only in mortality races, and ProcessHeavyShot uses it only
            // under the same condition.
            if (GameInfo.Mortality)
            {
                this.MortalityHealthBar = new HealthBar(MaxLives);
                this.MortalityHealthBar.Position =
                    new CCPoint(this.VisibleBoundsWorldspace.MidX, this.VisibleBoundsWorldspace.MaxY - 50);
                this.AddChild(MortalityHealthBar);
            }
        }

        private void AddButtons()
        {
            BackspaceButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon,
                "images/APKA DATA/BUTTON ICONS/exit", 1);
            BackspaceButton.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 45, VisibleBoundsWorldspace.MaxY - 55);
            AddChild(BackspaceButton);
            BackspaceButton.Click_ended += HandleBackspaceClick;

            SettingsButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon,
                "images/APKA DATA/BUTTON ICONS/settings", 1);
            SettingsButton.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 45, VisibleBoundsWorldspace.MaxY - 55);
            SettingsButton.Click_ended += HandleSettingsClick;
            AddChild(SettingsButton);

            this.ActionButton = new ActionButton(shopButton: false, "ACTION BUTTON/1 BLACK");
            this.ActionButton.SetPosition(this.VisibleBoundsWorldspace);
            AddChild(this.ActionButton);

            NitroFireButton = this.ActionButton.BottomButton;
            // Nitro has no cooldown but starts disabled. Only a Nitro power-up enables it, and it
            // is disabled again once used.
            NitroFireButton.Cooldown = 0;
            NitroFireButton.ChangeLogoSprite("images/APKA DATA/BUTTON ICONS/icon_speed.png", 2f);
            NitroFireButton.Click_ended += HandleNitroClicked;
            NitroFireButton.Disable();

            if (GameInfo.DeathRace)
            {
                ShootButton = this.ActionButton.TopButton;
                ShootButton.ChangeLogoSprite("images/APKA DATA/BUTTON ICONS/icon_weapon.png", 1.5f);
                ShootButton.Cooldown = 0.5f;
                ShootButton.SetSound("CannonLight");
                ShootButton.Click_ended += HandleShootButtonClicked;
            }

            // If an SCServer server exists and its control types do not include ActionA, its
            // ActionA is routed to the shoot handler with null arguments and the on-screen shoot
            // button, if any, is hidden.
            if (SCServer.Server != null)
            {
                if (!SCServer.Server.ControlTypeList.Contains(SCControlType.ActionA))
                {
                    SCServer.Server.Values.ActionA = () =>
                    {
                        this.HandleShootButtonClicked(null, null);
                    };

                    if (ShootButton != null)
                    {
                        ShootButton.Visible = false;
                    }
                }
            }
        }

        private void HandleShootButtonClicked(object sender, EventArgs e)
        {
            // The heavy-shot byte is placed in the outgoing IR game field and sent, but only while
            // flying.
            if (DroneIsFlying)
            {
                App.BLEMessage.MwGui.dnb_snd_game = DroneShootMessage;
                App.BLEMessage.send_dnb_ir();

                Console.WriteLine("IS SHOOTING");
            }
        }

        private void HandleNitroClicked(object sender, EventArgs e)
        {
            // Nitro sets TemporaryTiltLimit to 25 for 5 seconds and then back to 0. The button is
            // disabled at once, so one power-up gives one use.
            if (DroneIsFlying)
            {
                Speaker.speak(Localization.Resx.AppResources.NitroActivated);
                App.BLEMessage.TemporaryTiltLimit = 25;

                this.NitroFireButton.Disable();
                ScheduleOnce((delta) =>
                {
                    App.BLEMessage.TemporaryTiltLimit = 0;
                    Speaker.speak("Nitro empty");
                }, 5f);
            }
        }

        private void HandleSettingsClick(object sender, EventArgs e)
        {
            // Z-order 1000 draws the settings layer above the HUD.
            AddChild(new SettingsLayer(true), 1000);
        }

        /// <summary>
        /// The received byte becomes an 8-character binary string with the most significant bit
        /// first, and character 2 selects the kind. For example, 32 gives "00100000", where
        /// character 2 is '1', so it is a drone message. 16 gives "00010000", where character 2 is
        /// '0', so it is a base message.
        /// </summary>
        protected virtual void ProcessIRMessageReceived()
        {
            byte IRMessageValue = App.BLEMessage.MwGui.dnb_rcv_game;
            string IRMessage = Convert.ToString(IRMessageValue, 2).PadLeft(8, '0');

            if (IRMessage[2] == '0')
            {
                BaseMessage message = WelmeZo.IRMessage.GenerateBaseMessage(IRMessage);
                ProcessBaseMessage(message);
            }
            else if (IRMessage[2] == '1')
            {
                DroneMessage message = WelmeZo.IRMessage.GenerateDroneMessage(IRMessage);
                ProcessDroneMessage(message);
            }
        }

        protected void ProcessBaseMessage(BaseMessage message)
        {
            if (message != null && PlayerAlive)
            {
                // The power-up is applied only when MoveToNextCheckpoint returns true for this
                // base color.
                if (ProgressManager.MoveToNextCheckpoint(message.BaseColor))
                {
                    if (message.PowerUp)
                        ProcessPowerUp(message.PowerUpType);
                }

                // The RaceInProgress check keeps the completion text and speech from repeating
                // after the race has ended.
                if (ProgressManager.RaceCompleted && RaceInProgress)
                {
                    Speaker.speak(Localization.Resx.AppResources.RaceCompletedYouCanLandNow);

                    this.CountdownLabel.Scale = 0.5f;
                    this.CountdownLabel.Color = CCColor3B.White;
                    this.CountdownLabel.Text = Localization.Resx.AppResources.RaceCompletedLandNow
                        .Replace("\\n", "\n").ToUpper();
                    EndRace();
                }

                // Refreshed on every non-null message while alive, even when no checkpoint was
                // reached.
                LapLabel.Text = $"{ProgressManager.LapsCompleted} of {GameInfo.LapCount}";
            }
        }

        protected void ProcessPowerUp(PowerUp powerUp)
        {
            switch (powerUp)
            {
                case PowerUp.Nitro:
                    this.NitroFireButton.ForceEnable();
                    Speaker.speak($"Nitro ready.");
                    break;
                case PowerUp.Freeze:
                    // Picking up Freeze calls FreezeDrone on this player's own drone with 1000.
                    DroneDevice.FreezeDrone(1000);
                    Speaker.speak(Localization.Resx.AppResources.FreezeActivated);
                    break;
            }
        }

        protected void ProcessDroneMessage(DroneMessage message)
        {
            if (message != null)
            {
                if (message.HeavyShot)
                {
                    ProcessHeavyShot();
                }
            }
        }

        /// <summary>
        /// Plays the hit sound, sets the LED effect and drops the drone with 200. In mortality
        /// races it then takes 20 lives.
        /// </summary>
        private void ProcessHeavyShot()
        {
            GlobalVariables.AudioEngine.PlaySound("Explosion_2.mp3");
            DroneDevice.SetDroneEffect(new HitLedEffect());
            DroneDevice.DropDrone(200);

            if (GameInfo.Mortality)
            {
                // The bar is only updated while at least 20 lives remain. Lives can fall below 0
                // on later hits, but EndRace acts only once.
                if (CurrentLives >= 20)
                {
                    MortalityHealthBar.ChangeHealthBarState(CurrentLives, 20f);
                }

                CurrentLives -= 20;
                if (CurrentLives <= 0)
                {
                    Speaker.speak(Localization.Resx.AppResources.YourDroneWasDestroyed);

                    this.CountdownLabel.Scale = 0.5f;
                    this.CountdownLabel.Color = CCColor3B.White;
                    this.CountdownLabel.Text = Localization.Resx.AppResources.DroneDestroyedLandNow.ToUpper();
                    EndRace();
                }
            }
        }

        /// <summary>
        /// Controls stay disabled from here until StartRace, and the countdown ticks once per
        /// second.
        /// </summary>
        protected void StartCountdown()
        {
            Schedule(ScheduleCountdown, 1f);
            DisableControls();
            GlobalVariables.AudioEngine.PlaySound("Countdown.mp3");
        }

        private void ScheduleGameCheck(float delta)
        {
            GameTimerElapsed(null, null);
        }

        private void ScheduleCountdown(float delta)
        {
            CountdownElapsed(null, null);
        }

        /// <summary>
        /// From 3 the ticks show 2, 1, the start text at 0, and then at -1 clear the label, show
        /// the lap label, drop the countdown schedule and timer, and start the race. That is about
        /// four seconds after StartCountdown.
        /// </summary>
        private void CountdownElapsed(object sender, ElapsedEventArgs e)
        {
            secondsLeft--;

            CountdownLabel.Text = secondsLeft.ToString();

            if (secondsLeft == 0)
            {
                CountdownLabel.Text = Localization.Resx.AppResources.Start.ToUpper();
            }

            if (secondsLeft == -1)
            {
                LapLabel.Visible = true;
                CountdownLabel.Text = string.Empty;
                CountdownTimer.Stop();
                CountdownTimer.Elapsed -= CountdownElapsed;
                Unschedule(ScheduleCountdown);
                StartRace();
            }
        }

        /// <summary>
        /// The client override starts its status timer after calling this.
        /// </summary>
        protected virtual void StartRace()
        {
            this.RaceInProgress = true;
            EnableControls();

            if (GlobalVariables.CurrentPlayer.Autoaltitude)
            {
                GlobalVariables.ControlScreenLayer.joystick.StartAutoStart();
            }
        }

        /// <summary>
        /// Has no effect after the first call. It hides progress, stops the time label and requests
        /// auto-landing, then checks every 0.1 s for the landing so the table can appear.
        /// </summary>
        protected virtual void EndRace()
        {
            if (RaceInProgress)
            {
                ProgressManager.Visible = false;
                LapLabel.Visible = false;
                this.RaceInProgress = false;
                this.TimeLabel.stopTimer();
                this.Schedule(ScheduleAddingTable, 0.1f);

                GlobalVariables.ControlScreenLayer.joystick.StartAutoLanding();
            }
        }

        /// <summary>
        /// Waits until DroneIsFlying, updated by the game check, turns false. It then adds the
        /// table and its handlers, disables controls, restores the tilt limit and unschedules
        /// itself so it runs once.
        /// </summary>
        private void ScheduleAddingTable(float delta)
        {
            if (!this.DroneIsFlying)
            {
                this.AddChild(ResultTable);

                this.ResultTable.TryAgainButton.Click_ended += HandleTryAgainClick;
                this.ResultTable.NextButton.Click_ended += HandleNextClick;
                
                this.DisableControls();

                GlobalVariables.CurrentPlayer.MaximalTilt = this.OriginalMaximumTilt;

                this.Unschedule(ScheduleAddingTable);
            }
        }

        protected abstract void HandleBackspaceClick(object sender, EventArgs e);
        protected abstract void HandleTryAgainClick(object sender, EventArgs e);
        protected abstract void HandleNextClick(object sender, EventArgs e);

        /// <summary>
        /// Sets DisableEnabling and turns the joystick off. With auto-altitude on, it also disables
        /// AutoStartButton and forbids its action. EnableControls clears these flags but does not
        /// set IsEnable back.
        /// </summary>
        private void DisableControls()
        {
            GlobalVariables.ControlScreenLayer.joystick.DisableEnabling = true;
            GlobalVariables.ControlScreenLayer.joystick.IsEnable = false;
            if (GlobalVariables.CurrentPlayer.Autoaltitude)
            {
                GlobalVariables.ControlScreenLayer.joystick.AutoStartButton.Disable();
                GlobalVariables.ControlScreenLayer.joystick.AutoStartButton.ForibidenAction = true;
            }
        }

        private void EnableControls()
        {
            GlobalVariables.ControlScreenLayer.joystick.DisableEnabling = false;
            if (GlobalVariables.CurrentPlayer.Autoaltitude)
            {
                GlobalVariables.ControlScreenLayer.joystick.AutoStartButton.ForibidenAction = false;
            }
        }

        #region INTERFACE

        public void PopIn()
        {
        }

        /// <summary>
        /// Called when another layer replaces this one. It restores the tilt limit, stops sounds,
        /// re-enables controls, then removes and disposes this layer.
        /// </summary>
        public void PopOut()
        {
            GlobalVariables.CurrentPlayer.MaximalTilt = this.OriginalMaximumTilt;
            GlobalVariables.AudioEngine.StopPlayingSounds();

            EnableControls();

            RemoveFromParent(true);
            MyDispose();
        }

        public void Reset()
        {
        }

        #endregion

        protected virtual void ReplaceLayer(CCLayer newlayer)
        {
            // Children are copied into a new list first, because each PopOut removes a layer from
            // the scene during the loop. Every child is treated as an IGameLayerInterface, and the
            // new layer is added only if it is not already a child.
            foreach (IGameLayerInterface layer in new List<CCNode>(GlobalVariables.ControlCocosSharpScene.Children))
                if ((object)layer != newlayer)
                    layer.PopOut();

            if (!GlobalVariables.ControlCocosSharpScene.Children.Contains(newlayer))
                GlobalVariables.ControlCocosSharpScene.AddChild(newlayer);
        }

        /// <summary>
        /// Overrides release their own timers and then call this. It must run last because it nulls
        /// GameInfo and calls Dispose.
        /// </summary>
        public virtual void MyDispose()
        {
            CheckGameTimer.Stop();
            CheckGameTimer.Elapsed -= GameTimerElapsed;
            CheckGameTimer.Dispose();
            CheckGameTimer = null;

            CountdownTimer.Stop();
            CountdownTimer.Elapsed -= CountdownElapsed;
            CountdownTimer.Dispose();
            CountdownTimer = null;

            GameInfo = null;

            Dispose();
        }

        /// <summary>
        /// Runs every 0.25 s. The back and settings buttons are hidden while BLE is connected and
        /// the drone flies, and shown otherwise.
        /// </summary>
        private void ScheduleButtonHiding(float delta)
        {
            if (App.BluetoothLE.Connected && App.BLEMessage.MwGui.isFlying == 1)
            {
                BackspaceButton.Visible = false;
                SettingsButton.Visible = false;
            }
            else
            {
                BackspaceButton.Visible = true;
                SettingsButton.Visible = true;
            }
        }
    }
}

/*
 * Runs one AR battle level on top of the camera control layer. When the layer is added to the
 * scene it builds the HUD and buttons, sets the drone autopilot flag and starts a 0.1-second poll.
 * The poll reads the shared game status, the elapsed time and the Bluetooth connection. The fire
 * and shield buttons only set shared GlobalVariables values and count shots for the accuracy
 * figure. When the poll sees an end condition, TableAdded latches and landing may be scheduled.
 * The end-of-level window appears once telemetry reports the drone is not flying, and its buttons
 * either restart the level through HandleTryAgainButton or leave it through
 * HandleBackspaceClickEnded.
 */
using System;
using CocosSharp;
using System.Collections.Generic;
using Xamarin.Forms;

namespace WelmeZo
{
    public class OpenCVLayer : CameraControlLayer
    {
        /// <summary>
        /// Static, so it can be reached without a layer instance; HandleBackspaceClickEnded and
        /// PopOut dispose it and set it to null, so anything reading it after the level ends must
        /// expect null.
        /// </summary>
        public static HealthBar PlayerHealthBar;

        private ActionButton ActionButton;
        private FireButton ShootButton;
        private FireButton HeavyShootButton;
        private ShieldButton ShieldButton;

        public Joystick OpenCVJoystick;
        CCSprite TargetingCrossSprite;

        private TimerLabel TimeLabel;

        /// <summary>
        /// Holds the status line of the end condition that fired; it is stored here because
        /// ScheduleTableAdd shows the table on a later tick, not at the moment the condition is
        /// detected.
        /// </summary>
        string TableMessage = "";
        public int ID { get; set; }

        /// <summary>
        /// Counts light and heavy shots together and is the denominator of the accuracy shown in
        /// AddTable.
        /// </summary>
        int ShotCounter;

        /// <summary>
        /// Latches once an end condition is handled, so ProcessGameStatus stops acting on every
        /// poll tick; only HandleTryAgainButton clears it.
        /// </summary>
        bool TableAdded;
        /// <summary>
        /// Built in AddBattleAssets and rebuilt in RemoveTable, so each retry starts with a window
        /// that has none of the previous handler wiring.
        /// </summary>
        PopUpWindow EndLevelWindow;
        ARGameSetup GameSetup;

        public OpenCVLayer(ARGameSetup gameSetup)
        {
            this.GameSetup = gameSetup;
            // ID is the zero-based level index; it drives the score and unlock in UnlockNextLevel
            // and the credit reward in AddTable, and it is shown to the player as ID + 1.
            ID = GameSetup.LevelID;

        }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            AddBattleAssets();
            AddBattleButtons();

            AutoStartButton.Click_ended += HandleAutoStartResetTimer;

            // Stays true for the whole level; both exit paths, HandleBackspaceClickEnded and
            // PopOut, set it back to false.
            GlobalVariables.DroneAutopilot = true;

            // Polls the end conditions every 0.1 s until AddTable unschedules the poll;
            // RemoveTable schedules it again on a retry.
            Schedule(ScheduleGameStatusCheck, 0.1f);

            GlobalVariables.OpenCVShotHitCounter = 0;
            ShotCounter = 0;

            // Deferred by 0.01 s. On the first visit it shows the full tutorial set and persists
            // the seen flag with Data.Write; later visits show only the drone-position scene.
            // Z-order 1000 keeps the window above the HUD.
            this.ScheduleOnce((delta) =>
            {
                if (!GlobalVariables.CurrentPlayer.ARManualFirstTime)
                {
                    HandleInfoClick(this, null);
                    GlobalVariables.CurrentPlayer.ARManualFirstTime = true;
                    Data.Write();
                }
                else
                {
                    List<TutorialScene> scenes = new List<TutorialScene>();
                    scenes.Add(new DronePositionARTutorialScene());

                    this.AddChild(new TutorialWindow(scenes.ToArray()), 1000);
                }
            }, 0.01f);
        }

        void AddBattleAssets()
        {
            PlayerHealthBar = new HealthBar(GameSetup.Player.Health);
            PlayerHealthBar.Position = new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MaxY - 45);
            this.AddChild(PlayerHealthBar);

            TargetingCrossSprite = new CCSprite("images/APKA DATA/FREE FLIGHT/sight.png");
            TargetingCrossSprite.Position = this.VisibleBoundsWorldspace.Center;
            this.AddChild(TargetingCrossSprite);

            TimeLabel = new TimerLabel("00:00:00", "fonts/Montserrat-SemiBold.ttf", 20);
            TimeLabel.AnchorPoint = new CCPoint(0, .5f);
            // With the anchor at the left edge, subtracting half the initial width centres the
            // "00:00:00" text; as the text changes, its left edge stays put.
            TimeLabel.Position = new CCPoint(VisibleBoundsWorldspace.MidX - TimeLabel.ContentSize.Width / 2, VisibleBoundsWorldspace.MaxY - 90f);
            this.AddChild(TimeLabel);

            EndLevelWindow = new PopUpWindow(new ChooseARBattleLevelLayer(), new ChooseARBattleLevelLayer());
        }

        void AddBattleButtons()
        {
            ActionButton = new ActionButton();
            ActionButton.Position = new CCPoint(VisibleBoundsWorldspace.MaxX, VisibleBoundsWorldspace.MidY - 100);
            ActionButton.Opacity = 150;
            this.AddChild(ActionButton);

            // The two fire buttons are the bottom and top halves of ActionButton, not separate
            // children, with cooldowns of 0.25 s and 1 s.
            ShootButton = ActionButton.BottomButton;
            ShootButton.Cooldown = 0.25f;
            ShootButton.Click_ended += HandleShootClickEnded;
            ShootButton.SetSound("CannonLight");
            ShootButton.ChangeLogoSprite("images/APKA DATA/BUTTON ICONS/icon_weapon.png", 2f);

            HeavyShootButton = ActionButton.TopButton;
            HeavyShootButton.Cooldown = 1f;
            HeavyShootButton.Click_ended += HandleHeavyShootClickEnded;
            HeavyShootButton.SetSound("MissileShoot");
            HeavyShootButton.ChangeLogoSprite("images/APKA DATA/BUTTON ICONS/icon_rocket.png", 2f);
            if (!GameSetup.Player.EnableHeavyShot)
                HeavyShootButton.Disable();

            ShieldButton = new ShieldButton("images/APKA DATA/SHIELD BUTTON/shield_button_background.png");
            ShieldButton.Cooldown = GameSetup.Player.ShieldCooldown;
            ShieldButton.Click_ended += HandleShieldClickEnded;
            ShieldButton.FlipX = true;
            ShieldButton.Opacity = 150;
            ShieldButton.SetDefaultPosition(VisibleBoundsWorldspace);
            // The shield button is fully configured even when the shield is disabled; it is just
            // never added to the layer, so it can't be clicked.
            if (GameSetup.Player.EnableShield)
                this.AddChild(ShieldButton);
            ShieldButton.SetSound("");

            OpenCVJoystick = new Joystick();
            OpenCVJoystick.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 200, VisibleBoundsWorldspace.MidY);
            OpenCVJoystick.EnableX = true;
            OpenCVJoystick.EnableSlot = false;
            this.AddChild(OpenCVJoystick);

            // The joystick is added to the layer but kept hidden.
            OpenCVJoystick.SetVisible(false);

        }

        /// <summary>
        /// Leaves the level. It releases the static health bar and clears the autopilot flag and
        /// dnb_YawDegrees, which MovementModel.SendOutputToDrone sets to 1 on every send. It then
        /// switches to the level chooser and resets and disables AR and follow-me through the
        /// platform service.
        /// </summary>
        protected override void HandleBackspaceClickEnded(object sender, EventArgs args)
        {
            PlayerHealthBar.RemoveFromParent(true);
            PlayerHealthBar.Dispose();
            PlayerHealthBar = null;

            GlobalVariables.DroneAutopilot = false;
            App.BLEMessage.MwGui.dnb_YawDegrees = 0;
            ReplaceLayer(new ChooseARBattleLevelLayer());
            DependencyService.Get<IARGame>().ResetAR();
            DependencyService.Get<IARGame>().DisableAR();
            DependencyService.Get<IARGame>().DisableFollowMe();
        }

        protected override void HandleInfoClick(object sender, EventArgs args)
        {
            List<TutorialScene> scenes = new List<TutorialScene>();
            scenes.Add(new VideoTutorialScene("https://videos.example/ar-tutorial"));
            scenes.Add(new BumperColorARTutorialScene());
            scenes.Add(new ChangeBumperColorsARTutorialScene());
            scenes.Add(new DronePositionARTutorialScene());
            scenes.Add(new CleanLensARTutorialScene());
            scenes.Add(new DroneDirectionARTutorialScene());
            scenes.Add(new TrackDroneARTutorialScene());
            scenes.Add(new AutotakeoffARTutorialScene());
            scenes.Add(new FightDroneARTutorialScene());
            this.AddChild(new TutorialWindow(scenes.ToArray()), 1000);
        }

        /// <summary>
        /// Only raises the shared shot flag and counts the shot; hits are read from
        /// GlobalVariables.OpenCVShotHitCounter when the accuracy is computed.
        /// </summary>
        private void HandleShootClickEnded(object sender, EventArgs args)
        {
            GlobalVariables.OpenCVShotFired = true;
            ShotCounter++;
        }

        private void HandleHeavyShootClickEnded(object sender, EventArgs args)
        {
            GlobalVariables.OpenCVHeavyShotFired = true;
            ShotCounter++;
        }

        private void HandleShieldClickEnded(object sender, EventArgs args)
        {
            // Arms the shield by loading its duration into the shared timer; nothing in this layer
            // counts the timer down.
            GlobalVariables.OpenCVShieldOnTimer = GameSetup.Player.ShieldDuration;
            Speaker.speak(WelmeZo.Localization.Resx.AppResources.ShieldActivated);
        }

        void ScheduleGameStatusCheck(float delta)
        {
            ProcessGameStatus();
        }
        
        /// <summary>
        /// While the latch is open, each tick checks the reported status first, then the 300-second
        /// limit, then a Bluetooth disconnect during GameInProgress, in that order.
        /// </summary>
        void ProcessGameStatus()
        {
            ARGameStatus gameStatus = GlobalVariables.ARCurrentGameStatus;

            if (!TableAdded)
            {
                switch (gameStatus)
                {
                    case ARGameStatus.Win:
                        ProcessWin();
                        break;
                    case ARGameStatus.Loss:
                        ProcessLoss();
                        break;
                    case ARGameStatus.DroneLost:
                        ProcessDroneLost();
                        break;
                }

                // A timeout lands the drone and shows the table without changing the game status,
                // so AddTable awards credits only if the status already reads Win.
                if (TimeLabel.GetTimeInSeconds() > 300)
                {
                    Schedule(ScheduleLand, 0.1f);
                    Speaker.speak(WelmeZo.Localization.Resx.AppResources.TimeLimitReached);
                    TableMessage = WelmeZo.Localization.Resx.AppResources.TimeLimitReached.ToUpper();
                    TimeLabel.stopTimer();
                    TableAdded = true;
                    Schedule(ScheduleTableAdd, 0.1f);
                }
                // A disconnect shows the table but schedules no landing; the table still waits for
                // isFlying to read 0.
                if(!App.BluetoothLE.Connected && gameStatus == ARGameStatus.GameInProgress)
                {
                    TableMessage = WelmeZo.Localization.Resx.AppResources.DroneLost.ToUpper();
                    TableAdded = true;
                    Schedule(ScheduleTableAdd, 0.1f);
                }
               
            }
        }

        void ProcessWin()
        {
            TableAdded = true;
            TableMessage = WelmeZo.Localization.Resx.AppResources.YouWin.ToUpper();
            DroneDevice.SetDroneEffect(new PlainColorLedEffect(0.25f, CCColor3B.Red));
            Schedule(ScheduleLand, 0.1f);
            Speaker.speak(WelmeZo.Localization.Resx.AppResources.YouWin);
            TimeLabel.stopTimer();

            Schedule(ScheduleTableAdd, 0.1f);

            UnlockNextLevel();
        }

        void UnlockNextLevel()
        {
            // Marks the current level with a score of 3 and unlocks the next one only if this is
            // not the last level; for example, with LevelCount 5 and ID 4 nothing is unlocked.
            GlobalVariables.CurrentPlayer.ARLevels.Levels[ID].SetScore(3);
            if (ID < GlobalVariables.CurrentPlayer.ARLevels.LevelCount - 1)
                GlobalVariables.CurrentPlayer.ARLevels.GetLevelByID(ID + 1).Unlock();
            
        }

        void ProcessLoss()
        {
            TableAdded = true;
            TableMessage = WelmeZo.Localization.Resx.AppResources.YouLose.ToUpper();
            Speaker.speak(WelmeZo.Localization.Resx.AppResources.YouAreDeadTryAgain);
            DroneDevice.DoFlip(Flip.Back);
            // The back flip is commanded first, and the repeating land schedule starts half a
            // second later through ScheduleLandingSequence.
            ScheduleOnce(ScheduleLandingSequence, .5f);
            TimeLabel.stopTimer();
            Schedule(ScheduleTableAdd, 0.1f);
        }
        void ScheduleLandingSequence(float delta)
        {
            Schedule(ScheduleLand, 0.1f);
        }

        /// <summary>
        /// A lost drone ends the level without scheduling a landing; the message joins both texts.
        /// </summary>
        void ProcessDroneLost()
        {
            TableAdded = true;
            TableMessage = WelmeZo.Localization.Resx.AppResources.DroneLost.ToUpper() + " " + WelmeZo.Localization.Resx.AppResources.YouLose.ToUpper();
            TimeLabel.stopTimer();

            Schedule(ScheduleTableAdd, 0.1f);
        }
        /// <summary>
        /// Repeats every 0.1 s until telemetry reports isFlying == 0, then shows the table once and
        /// unschedules itself; if that never happens, the table never appears.
        /// </summary>
        void ScheduleTableAdd(float delta)
        {
            if (App.BLEMessage.MwGui.isFlying == 0)
            {
                AddTable(TableMessage);
                Unschedule(ScheduleTableAdd);
            }
        }

        void HandleAutoStartResetTimer(object sender, EventArgs args)
        {
            this.ScheduleOnce(ScheduleTimerReset, .2f);
        }

        /// <summary>
        /// Restarts the counters and timer only when both tilt readings are under 20 in magnitude
        /// and AutoStartTimeDuration is positive; otherwise a click leaves them running.
        /// </summary>
        void ScheduleTimerReset(float delta)
        {
            bool isDroneFlat = (Math.Abs(App.BLEMessage.MwGui.angx) < 20 && Math.Abs(App.BLEMessage.MwGui.angy) < 20);
            if (isDroneFlat && this.AutoStartTimeDuration > 0)
            {
                Reset();
                TimeLabel.startTimer();
            }
        }

        /// <summary>
        /// Clears the shared hit counter together with the local shot count so accuracy starts from
        /// zero.
        /// </summary>
        public void Reset()
        {
            GlobalVariables.OpenCVShotHitCounter = 0;
            ShotCounter = 0;

            TimeLabel.resetTimer();
        }

        void AddTable(string status)
        {
            // Example: 3 hits from 4 shots gives 3 / 4 * 100 = 75.00%. With no shots it shows 0
            // instead of the NaN or Infinity that float division would give.
            float shootingAccuracy;
            if (ShotCounter > 0)
                shootingAccuracy = (float)GlobalVariables.OpenCVShotHitCounter / ShotCounter * 100;
            else
                shootingAccuracy = 0f;
            this.AddChild(EndLevelWindow, 1000);
            // Removing handlers first means repeated calls don't stack subscriptions, since
            // removing an absent delegate does nothing. Next is routed to the same exit as
            // Backspace.
            EndLevelWindow.NextButton.Click_ended -= EndLevelWindow.HandleNextButton;
            EndLevelWindow.TryAgainButton.Click_ended -= EndLevelWindow.HandleTryAgainButton;
            EndLevelWindow.BackspaceButton.Click_ended -= EndLevelWindow.HandleBackspaceClick;
            EndLevelWindow.BackspaceButton.Click_ended -= HandleBackspaceClickEnded;

            EndLevelWindow.TryAgainButton.Click_ended += HandleTryAgainButton;
            EndLevelWindow.NextButton.Click_ended += HandleBackspaceClickEnded;
            EndLevelWindow.BackspaceButton.Click_ended += HandleBackspaceClickEnded;



            string endLevelDetails = WelmeZo.Localization.Resx.AppResources.Level.ToUpper() + ": " + (ID + 1) + "\n";
            endLevelDetails += status + "\n";
            endLevelDetails += WelmeZo.Localization.Resx.AppResources.Time.ToUpper() + ": " + TimeLabel.GetCurrentTimeAsString() + "\n";
            endLevelDetails += WelmeZo.Localization.Resx.AppResources.ShootingAccuracy.ToUpper() + ": " + shootingAccuracy.ToString("0.00") + "%\n";
            
            // Only a Win awards credits, 10 + ID (ID 2 earns 12); any other status disables Next
            // and shows 0.
            if (GlobalVariables.ARCurrentGameStatus == ARGameStatus.Win)
            {
                GlobalVariables.CurrentPlayer.PlayerMissionSystem.AwardCurrency(10 + ID, true);
                endLevelDetails += WelmeZo.Localization.Resx.AppResources.CreditsEarned.ToUpper() + ": " + (10 + ID);
            }
            else
            {
                EndLevelWindow.NextButton.Disable();
                endLevelDetails += WelmeZo.Localization.Resx.AppResources.CreditsEarned.ToUpper() + ": " + "0";
            }

            EndLevelWindow.SetText(endLevelDetails);

            // Stops the status poll and the auto-land and auto-start buttons, then persists the
            // player data, which includes any score, unlock and credits from this level.
            Unschedule(ScheduleGameStatusCheck);
            AutoLandButton.Disable();
            AutoStartButton.Disable();

            Data.Write();
        }

        /// <summary>
        /// Disposes the shown window and builds a fresh one, then restarts the status poll that
        /// AddTable stopped.
        /// </summary>
        void RemoveTable()
        {
            EndLevelWindow.RemoveFromParent(true);
            EndLevelWindow.Dispose();
            EndLevelWindow = null;
            EndLevelWindow = new PopUpWindow(new ChooseARBattleLevelLayer(), new ChooseARBattleLevelLayer());
            Schedule(ScheduleGameStatusCheck, 0.1f);
        }
        
        /// <summary>
        /// The timer is reset here but not started; it starts again through the auto-start path in
        /// ScheduleTimerReset, which also clears the shot counters.
        /// </summary>
        void HandleTryAgainButton(object sender, EventArgs args)
        {
            DependencyService.Get<IARGame>().ResetAR();
            RemoveTable();
            TableAdded = false;
            TimeLabel.resetTimer();
        }

        /// <summary>
        /// Does the same cleanup as HandleBackspaceClickEnded but doesn't replace the layer.
        /// </summary>
        public void PopOut()
        {
            PlayerHealthBar.RemoveFromParent(true);
            PlayerHealthBar.Dispose();
            PlayerHealthBar = null;

            GlobalVariables.DroneAutopilot = false;
            App.BLEMessage.MwGui.dnb_YawDegrees = 0;
            DependencyService.Get<IARGame>().ResetAR();
            DependencyService.Get<IARGame>().DisableAR();
            DependencyService.Get<IARGame>().DisableFollowMe();
        }
    }
}

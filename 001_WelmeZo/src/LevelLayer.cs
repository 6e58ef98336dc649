/*
 * Base class for each academy mission layer. On entering the scene it adds back, info and hidden
 * emergency-stop buttons, a hidden progress bar and a prebuilt end-of-level popup, then shows the
 * level's tutorial. For real-drone levels it also prompts for a connection when Bluetooth is not
 * connected. The level ID must be set through SetLevelID before the layer joins the scene, because
 * analytics, the tutorial choice, the next-level popup and scoring all read it. EndLevel scores a
 * run through the overridable CalculateScore, stores stars, unlocks the next level and fills the
 * popup. PauseLayer and ResumeLayer freeze and restore children, timers and simulated props.
 */
using System;
using System.Collections.Generic;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
    public abstract class LevelLayer : CCLayer, IGameLayerInterface
    {
        /// <summary>
        /// Index into the player's level list; GetNextLevel and AddIntroTutorialWindow map 0 to 7
        /// onto the eight academy missions.
        /// </summary>
        protected int LevelID;
        protected Button BackspaceButton;
        protected Button InfoButton;
        protected PopUpWindow LevelEndPopUpWindow;
        protected AcademyStars ShowStarsAcademyStars;
        protected PercentageProgressBar LevelProgressBar;

        protected Button AutoStartButton;
        protected Button AutoLandButton;
        protected Button EmergencyStopButton;

        protected string DescriptionText = "";

        /// <summary>
        /// Remembers whether simulator props were spinning when PauseLayer ran, so ResumeLayer
        /// restarts them only in that case.
        /// </summary>
        private bool PropsRotation;
        protected CCSequence PulsateEffect;
        /// <summary>
        /// True while the pulse runs on AutoLandButton; it stops StartPulsatingEffect and
        /// StopPulsatingEffect from acting twice in a row.
        /// </summary>
        private bool Mutex;

        public LevelLayer()
        {
            // Every mission starts with auto altitude switched on and calls ChangeJoystickType on
            // the control screen's joystick before any level content is built.
            GlobalVariables.CurrentPlayer.Autoaltitude = true;
            GlobalVariables.ControlScreenLayer.joystick.ChangeJoystickType();

            CCColor3B playerColor = GlobalVariables.CurrentPlayer.GetControlColor();

            // Tints to white and then back to the player's control colour, 0.4 s each, so one
            // pulse cycle lasts 0.8 s.
            CCTintTo fadeInTint = new CCTintTo(0.4f, 255,255,255);
            CCTintTo fadeOutTint = new CCTintTo(0.4f, playerColor.R, playerColor.G, playerColor.B);
            PulsateEffect = new CCSequence(fadeInTint, fadeOutTint);
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();
            AddButtons();
            AddAssets();
            // The visibility of the back and info buttons is re-evaluated every 0.25 s.
            Schedule(ScheduleButtonHiding, .25f);
            // The tutorial is deferred by 0.01 s and the connection check by 0.02 s, so the
            // tutorial window is added first; the connect table goes in at z-order 2000, below the
            // tutorial's 100000.
            ScheduleOnce(
                delegate
                {
                    AddIntroTutorialWindow();
                }, .01f);

            // Only layers implementing IDroneAcademyReal check the Bluetooth connection and speak
            // the connect prompt.
            if(this is IDroneAcademyReal)
            {
                ScheduleOnce(
                    delegate
                    {
                        if (!App.BluetoothLE.Connected)
                        {
                            Speaker.speak(AppResources.ConnectDrone);

                            AddChild(new DroneConnectTable(), 2000);
                        }
                    }, .02f);
            }

            // Reads the level name by LevelID, so PlayerLevels must exist and SetLevelID must
            // already have been called.
            AppAnalytics.SetScreenName(GlobalVariables.CurrentPlayer.PlayerLevels.Levels[LevelID].LevelName, "DroneAcademyClass");
        }

        protected virtual void AddAssets()
        {
            LevelProgressBar = new PercentageProgressBar("images/APKA DATA/PROGRESS BAR/progress_bar.png",
                    "images/APKA DATA/PROGRESS BAR/progress_bar_background.png");
            // The progress bar is centred on screen but starts hidden.
            LevelProgressBar.Position = VisibleBoundsWorldspace.Center;
            LevelProgressBar.Visible = false;
            AddChild(LevelProgressBar);

            // The popup is built up front: its next target is the mission layer for LevelID + 1,
            // and its other layer is the academy picker centred on that next level.
            LevelEndPopUpWindow = new PopUpWindow(GetNextLevel(LevelID+1), new DroneAcademyLayer(LevelID+1));
            ShowStarsAcademyStars = new AcademyStars(LevelEndPopUpWindow);
        }  

        protected virtual void AddButtons()
        {
            BackspaceButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon, "images/APKA DATA/BUTTON ICONS/exit");
            BackspaceButton.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 45f, VisibleBoundsWorldspace.MaxY - 55f);
            BackspaceButton.Name = "Backspace";
            BackspaceButton.Click_ended += HandleBackspaceClick;
            // The back button goes at z-order 10, above the other buttons, which use the default
            // z-order.
            AddChild(BackspaceButton, 10);

            InfoButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon, "images/APKA DATA/BUTTON ICONS/info");
            InfoButton.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 45f, VisibleBoundsWorldspace.MaxY - 55f);
            InfoButton.Click_ended += HandleInfoClick;
            AddChild(InfoButton);

            // The stop button sends an emergency stop over BLE when clicked, but it is left hidden
            // and disabled here.
            EmergencyStopButton = new StopButton("STOP BUTTON/stop_button1.png");
            EmergencyStopButton.Scale = 0.9f;
            EmergencyStopButton.Click_ended += (object o, EventArgs s) =>
            {
                App.BLEMessage.EmergencyStop();
            };
            AddChild(EmergencyStopButton);
            EmergencyStopButton.Visible = false;
            EmergencyStopButton.Disable();
        }

        /// <summary>
        /// Maps an ID to a new mission layer and sets its ID. Any id outside 0 to 7, such as 8
        /// after the last mission, returns the initial emergency layer with its level ID left
        /// unset.
        /// </summary>
        private CCLayer GetNextLevel(int id)
        {
            CCLayer nextLayer = new DroneAcademyEmergencyButtonHit();
            switch (id)
            {
                case 0:
                    nextLayer = new DroneAcademyEmergencyButtonHit();
                    (nextLayer as LevelLayer).SetLevelID(0);
                    break;
                case 1:
                    nextLayer = new DroneAcademySimulatorHoldBase();
                    (nextLayer as LevelLayer).SetLevelID(1);
                    break;
                case 2:
                    nextLayer = new DroneAcademyHoldBaseReal();
                    (nextLayer as LevelLayer).SetLevelID(2);
                    break;
                case 3:
                    nextLayer = new DroneAcademyAutoAltitudeSimulator();
                    (nextLayer as LevelLayer).SetLevelID(3);
                    break;
                case 4:
                    nextLayer = new DroneAcademyAutoAltitudeReal();
                    (nextLayer as LevelLayer).SetLevelID(4);
                    break;
                case 5:
                    nextLayer = new DroneAcademySimulatorYaw();
                    (nextLayer as LevelLayer).SetLevelID(5);
                    break;
                case 6:
                    nextLayer = new DroneAcademyYawReal();
                    (nextLayer as LevelLayer).SetLevelID(6);
                    break;
                case 7:
                    nextLayer = new DroneAcademyAltitudeSimulator();
                    (nextLayer as LevelLayer).SetLevelID(7);
                    break;
            }
            return nextLayer;
        }

        private void AddIntroTutorialWindow()
        {
            // Each mission's sequence opens with a video scene followed by step scenes; an ID
            // outside 0 to 7 gives an empty scene array.
            List<TutorialScene> scenes = new List<TutorialScene>();
            
            switch (LevelID)
            {
                case 0:
                    scenes.Add(new VideoTutorialScene("https://youtu.be/i8uBRb9YXpA"));
                    scenes.Add(new EmergencyStopScene());
                    break;
                case 1:
                    scenes.Add(new VideoTutorialScene("https://youtu.be/0CCvDu-Hq60"));
                    scenes.Add(new AutoAltitudeTakeoffScene());
                    scenes.Add(new BasicControlsSceneRoll());
                    scenes.Add(new BasicControlsScenePitch());
                    scenes.Add(new HoldBaseTutorialScene());
                    scenes.Add(new AutoAltitudeLandScene());
                    break;
                case 2:
                    scenes.Add(new VideoTutorialScene("https://youtu.be/C8-ylnoa9H8"));
                    scenes.Add(new InsertBatteryBaseScene());
                    scenes.Add(new TurnOnTheBaseTutorialScene());
                    scenes.Add(new HoldBaseSetupScene());
                    scenes.Add(new DroneStartPositionScene());
                    scenes.Add(new AutoAltitudeTakeoffScene());
                    scenes.Add(new HoldBaseRealScene());
                    scenes.Add(new AutoAltitudeLandScene());
                    break;
                case 3:
                    scenes.Add(new VideoTutorialScene("https://youtu.be/AwTyIWyS-Rk"));
                    scenes.Add(new AutoAltitudeTakeoffScene());
                    scenes.Add(new ReachUpAutoAlitudeScene());
                    scenes.Add(new ReachDownAutoAltitudeScene());
                    scenes.Add(new AutoAltitudeLandScene());
                    break;
                case 4:
                    scenes.Add(new VideoTutorialScene("https://youtu.be/QB_yW04mbU8"));
                    scenes.Add(new DroneStartPositionScene());
                    scenes.Add(new AutoAltitudeTakeoffScene());
                    scenes.Add(new ReachUpRealScene());
                    scenes.Add(new ReachDownRealScene());
                    scenes.Add(new AutoAltitudeLandScene());
                    break;
                case 5:
                    scenes.Add(new VideoTutorialScene("https://youtu.be/ydUnQFglxMs"));
                    scenes.Add(new AutoAltitudeTakeoffScene());
                    scenes.Add(new RotateScene());
                    scenes.Add(new AutoAltitudeLandScene());
                    break;
                case 6:
                    scenes.Add(new VideoTutorialScene("https://youtu.be/otNgDyljxwM"));
                    scenes.Add(new DroneStartPositionScene());
                    scenes.Add(new AutoAltitudeTakeoffScene());
                    scenes.Add(new RotateScene());
                    scenes.Add(new AutoAltitudeLandScene());
                    break;
                case 7:
                    scenes.Add(new VideoTutorialScene("https://youtu.be/sOf5nYSq2so"));
                    scenes.Add(new ManualThrottleDescription());
                    scenes.Add(new ManualThrottleUpScene());
                    scenes.Add(new ManualThrottleHoverScene());
                    scenes.Add(new ManualThrottleDownScene());
                    break;
            }
            // z-order 100000 puts the tutorial window above the layer's other children.
            AddChild(new TutorialWindow(scenes.ToArray()), 100000);
        }


        #region HandleClick

        protected virtual void HandleBackspaceClick(object sender, EventArgs args)
        {
            // Calls Data.Write, then returns to the academy picker centred on this level's button.
            Data.Write();
            ReplaceLayer(new DroneAcademyLayer(LevelID));
        }

        protected virtual void HandleInfoClick(object sender, EventArgs args)
        {
            // The info button reopens the same tutorial sequence shown at level start.
            AddIntroTutorialWindow();
        }

        #endregion

        public void SetLevelID(int id)
        {
            LevelID = id;
        }

        public int GetLevelID()
        {
            return LevelID;
        }

        protected void EndLevel(int time, bool crash = false, bool lastLevel = false)
        {
            // Timers stop before scoring, so the popup appears over a frozen clock.
            PauseTimerLabels();
            StopPulsatingEffect();

            // The base CalculateScore returns 0, so without an override every run ends in the
            // crash or time-limit branch.
            int score = CalculateScore(time);

            AddChild(LevelEndPopUpWindow, 1000);
            // Removing before adding keeps a single subscription even if EndLevel runs more than
            // once on the same popup.
            LevelEndPopUpWindow.BackspaceButton.Click_ended -= HandleBackspaceClick;
            LevelEndPopUpWindow.BackspaceButton.Click_ended += HandleBackspaceClick;

            // Old stars are cleared first, and the new ones are drawn 200 units above the popup's
            // centre.
            ShowStarsAcademyStars.RemoveStars();
            ShowStarsAcademyStars.DrawStars(score, new CCPoint(LevelEndPopUpWindow.VisibleBoundsWorldspace.MidX, LevelEndPopUpWindow.VisibleBoundsWorldspace.MidY+200));
            // The Next button stays disabled and greyed out unless the run scored above zero.
            LevelEndPopUpWindow.NextButton.Disable();
            LevelEndPopUpWindow.NextButton.Color = new CCColor3B(150, 150, 150);

            if (score > 0)
            {
                // Resource texts hold a literal backslash-n sequence, which becomes a line break
                // for display and a space for speech.
                string tmpSpeech = AppResources.WellDoneYouPassedTheMission;
                LevelEndPopUpWindow.SetText(AppResources.WellDoneYouPassedTheMission.ToUpper());
                if (lastLevel)
                {
                    LevelEndPopUpWindow.SetText(AppResources.CertifiedPilot.Replace("\\n", "\n").ToUpper());
                    tmpSpeech += AppResources.CertifiedPilot.Replace("\\n", " ");
                    // This check runs before SetScore below, so the 1000 currency is awarded only
                    // while this level's stored score is still zero or less; a replay after a
                    // scored pass gets nothing.
                    if (GlobalVariables.CurrentPlayer.PlayerLevels.GetLevelByID(LevelID).LevelScore <= 0)
                    {
                        GlobalVariables.CurrentPlayer.PlayerMissionSystem.AwardCurrency(1000, true);
                    }

                }
                Speaker.speak(tmpSpeech);
                GlobalVariables.CurrentPlayer.PlayerLevels.GetLevelByID(LevelID).SetScore(score);
                // Unlocks the following level only if one exists: with 8 levels, passing level 7
                // unlocks nothing because 7 is not below 7.
                if (LevelID < GlobalVariables.CurrentPlayer.PlayerLevels.LevelCount - 1)
                {
                    GlobalVariables.CurrentPlayer.PlayerLevels.GetLevelByID(LevelID + 1).Unlock();
                }
                LevelEndPopUpWindow.NextButton.Enable();
                LevelEndPopUpWindow.NextButton.Color = new CCColor3B(255, 255, 255);
            }
            else if (crash)
            {
                // A zero score with crash set reports a crash; otherwise the time limit is blamed.
                Speaker.speak(AppResources.YouCrashedTryAgain.Replace("\\n", " "));
                LevelEndPopUpWindow.SetText(AppResources.YouCrashedTryAgain.Replace("\\n", "\n").ToUpper());
            }
            else
            {
                Speaker.speak(AppResources.TimeLimitExceeded.Replace("\\n", " "));
                LevelEndPopUpWindow.SetText(AppResources.TimeLimitExceeded.Replace("\\n", "\n").ToUpper());
            }
        }

        private void PauseTimerLabels()
        {
            foreach (CCNode node in Children) {
                // Only TimerLabel children are stopped; other children keep running.
                if (node is TimerLabel)
                {
                    (node as TimerLabel).stopTimer();
                }
            }
        }

        protected virtual int CalculateScore(int time)
        {
            // Overridden by missions to turn elapsed time into stars; any positive value counts as
            // a pass in EndLevel.
            return 0;
        }

        public virtual void Reset()
        {

        }

        public virtual void PopIn()
        {
        }

        public virtual void PopOut()
        {
        }

        protected void ReplaceLayer(CCLayer new_layer)
        {
            // Iterates a copy because PopOut can remove layers from the scene while looping; every
            // scene child must implement IGameLayerInterface for the cast to succeed.
            foreach (IGameLayerInterface item in new List<CCNode>(GlobalVariables.ControlCocosSharpScene.Children))
            {
                if (item != new_layer)
                {
                    item.PopOut();
                }
            }

            // The incoming layer is added at z-order 0 only if it is not already a child.
            if (!GlobalVariables.ControlCocosSharpScene.Children.Contains(new_layer))
            {
                GlobalVariables.ControlCocosSharpScene.AddChild(new_layer, 0);
            }
        }

        public float CalculateAutoStartTime()
        {
            // Delegates to the static ControlJoystick calculation.
            return ControlJoystick.CalculateAutoStartTime();
        }

        public void PauseLayer()
        {
            Pause();
            PauseListeners();
            // TimerLabel children get their own Pause; every other child gets the standard node
            // Pause.
            foreach (CCNode child in Children)
            {
                if (child is TimerLabel)
                {
                    (child as TimerLabel).Pause();
                }
                else
                {
                    child.Pause();
                }
            }

            if (this is AcademySimulatorLayer)
            {
                // The prop state is saved before the props are stopped, so ResumeLayer can tell
                // whether to restart them.
                PropsRotation = (this as AcademySimulatorLayer).IsRotatingProps;
                if (PropsRotation)
                {
                    (this as AcademySimulatorLayer).StopAllProp();
                }
            }
        }

        public void ResumeLayer()
        {
            Resume();
            ResumeListeners();
            foreach (CCNode child in Children)
            {
                if (child is TimerLabel)
                {
                    (child as TimerLabel).Resume();
                }
                else
                {
                    child.Resume();
                }
            }

            // Props restart only if they were spinning at pause time.
            if (this is AcademySimulatorLayer)
            {
                if (PropsRotation)
                {
                    (this as AcademySimulatorLayer).StartAllProp();
                }
            }
        }

        void ScheduleButtonHiding(float delta)
        {
            // Back and info are hidden only while connected and while the flight flag equals 1;
            // they are shown otherwise, including when disconnected.
            if (App.BluetoothLE.Connected && App.BLEMessage.MwGui.isFlying == 1)
            {
                BackspaceButton.Visible = false;
                InfoButton.Visible = false;
            }
            else
            {
                BackspaceButton.Visible = true;
                InfoButton.Visible = true;
            }
        }

        protected void StartPulsatingEffect()
        {
            // AutoLandButton is not assigned in this class, so the pulse does nothing unless a
            // subclass sets it.
            if (AutoLandButton == null || Mutex)
            {
                return;
            }
            Mutex = true;
            foreach (CCNode children in AutoLandButton.Children)
            {
                if (children is PlayerColorSprite)
                {
                    // Each PlayerColorSprite child inside the auto-land button repeats the white
                    // and player-colour tint cycle until stopped.
                    children.RepeatForever(PulsateEffect);
                }
            }
        }

        protected void StopPulsatingEffect()
        {
            if (AutoLandButton == null || !Mutex)
            {
                return;
            }
            Mutex = false;
            foreach (CCNode children in AutoLandButton.Children)
            {
                if (children is PlayerColorSprite)
                {
                    // Stopping all actions clears the repeating tint on each PlayerColorSprite
                    // child, and Mutex is reset so the pulse can be started again.
                    children.StopAllActions();
                }
            }
        }
    }
}

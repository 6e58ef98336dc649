/*
 * Runs the in-flight screen of a drone-control app. It builds a layer of status indicators,
 * buttons and a joystick, slides them on and off the screen, and polls the drone link on
 * System.Timers timers. AddedToScene creates the background, the debug layer, the flight-time
 * label and every timer, but starts only the colour and connection timers. AddLazyAssets builds
 * the indicators and buttons once and hides them through PopOut. The pop-in methods slide elements
 * in and start different timer sets, and PopOut reverses that. The timer handlers read the shared
 * flight state in App.BLEMessage.MwGui and send control values back over Bluetooth.
 */
using System;
using System.Timers;
using CocosSharp;
using System.Collections.Generic;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
    /// <summary>
    /// Each sliding element has a basic (on-screen) and a hidden (off-screen) position, and the pop
    /// methods animate between the two with CCMoveTo. PopIn, PopInForAcademy and StopTimers use the
    /// indicators and buttons directly, so AddLazyAssets must have run before any of them is
    /// called.
    /// </summary>
    public class GameLayer : CCLayer, IGameLayerInterface
    {
        // Background
        private MovingBackground Background;

        // Context Interactions
        private CCPoint FreeFlightMissionBasicPosition;
        private CCPoint FreeFlightMissionHiddenPosition;
        private MissionButton FreeFlightMissionButton;

        // Buttons
        private CCPoint ActionButtonBasicPosition;
        private CCPoint ActionButtonHiddenPosition;
        public ActionButton ActionTrickButton;
        public FireButton BottomTrickButton;
        public FireButton TopTrickButton;

        private CCPoint TrickShopButtonBasicPositon;
        private CCPoint TrickShopButtonHiddenPositon;
        private Button TrickShopButton;
        private CCPoint SettingsBasicPosition;
        private CCPoint SettingsHiddenPosition;
        private Button SettingsButton;
        private Button BackspaceButton;

        // Context
        private DroneStatusIndicator StatusIndicator;
        private CCPoint BatteryBasicPosition;
        private CCPoint BatteryHiddenPosition;
        private BatteryStatusIndicator BatteryIndicator;
        private CCPoint SignalBasicPosition;
        private CCPoint SignalHiddenPosition;
        private SignalStatusIndicator SignalIndicator;

        private CCPoint CurrencyBasicPosition;
        private CCPoint CurrencyHiddenPosition;
        private CurrencyStatusIndicator CurrencyIndicator;

        // Layers
        public ControlJoystick joystick;
        public DebugLayer dbLayer;
        public TimerLabel TimeLabel;
        public bool GameLayerActive { get; set; }

        // Mission Management
        public PercentageProgressBar MissionProgressBar { get; private set; }
        public TimerLabel MissionTimerLabel { get; private set; }
        
        /// <summary>
        /// Duration in seconds of every CCMoveTo that slides an element in or out.
        /// </summary>
        private float TimeToTakeActions = 0.3f;
        // AppSettings
        public bool IsPopped { get; set; }
        public bool AssetsAdded { get; set; }
        /// <summary>
        /// When true, RawRCElapsed sends roll, pitch and yaw from SCServer.Server.Values instead of
        /// calling send_raw_rc.
        /// </summary>
        public bool SharedControl { get; set; }

        // Timers
        private Timer SendColorTimer;
        private Timer DroneConnectionTimer;
        /// <summary>
        /// SetupTimers creates the FlyingStatus, AutoAltitude, RawRC, Joystick and Button timers
        /// stopped, and they run only between a pop-in call and the next StopTimers. SetupTimers
        /// starts SendColorTimer and DroneConnectionTimer at once, and only PauseExecution stops
        /// them.
        /// </summary>
        private Timer FlyingStatusTimer;
        private Timer AutoAltitudeTimer;
        private Timer RawRCTimer;
        private Timer JoystickTimer;
        private Timer ButtonTimer;
        /// <summary>
        /// Started and stopped together with the full timer set, but PauseExecution does not record
        /// or stop it.
        /// </summary>
        private TrickWeaponProcessing WeaponProcessing;
        /// <summary>
        /// Tick counter that SendColorElapsed uses to space out the MSPquery(184) calls; the trace
        /// is at the check below.
        /// </summary>
        private int count = 0;
        /// <summary>
        /// Set when SendColorElapsed reads isFlying == 1, so the next non-flying reading can be
        /// treated as a touchdown.
        /// </summary>
        private bool DroneWasInAir = false;
        /// <summary>
        /// Latched to true while airborne once the joystick reports AutoLanding, so a later
        /// touchdown counts as a commanded landing. Any reading of isFlying other than 1 clears it.
        /// </summary>
        private bool IsAutolanding=false;
        /// <summary>
        /// Edge flag for ButtonElapsed, so the mission button is closed or opened once per change
        /// instead of on every 250 ms tick.
        /// </summary>
        private bool WasFlying = false;

        // Countdown 
        private int SecondsLeft = 3;
        private Timer CountdownTimer;
        private CCLabel CountdownLabel;

        /// <summary>
        /// Enabled state of each timer, recorded by PauseExecution and restored by ResumeExecution.
        /// </summary>
        private Dictionary<Timer, bool> TimerDict = new Dictionary<Timer, bool>();

        /// <summary>
        /// Empty; all setup happens in AddedToScene and AddLazyAssets, whose positions read
        /// VisibleBoundsWorldspace.
        /// </summary>
        public GameLayer()
        {

        }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            AddBackground();
            dbLayer = new DebugLayer();
            AddChild(dbLayer, 20);
            // The debug layer sits at z 20, above the z-0 interface elements, and starts hidden.
            dbLayer.LayerVisible = false;

            // Adding the TimerLabel which can be clicked to reset timer
            TimeLabel = new TimerLabel("00:00:00", "fonts/Montserrat-SemiBold.ttf", 20);
            TimeLabel.Position = VisibleBoundsWorldspace.Center;
            TimeLabel.PositionY += 150;
            TimeLabel.Visible = false;

            AddChild(TimeLabel, 0);
            // The listener is attached to the flight-time label itself; OnTouchEnded resets the
            // label when a touch ends inside its bounds.
            var touchListener = new CCEventListenerTouchAllAtOnce();
            touchListener.OnTouchesEnded += OnTouchEnded;
            TimeLabel.AddEventListener(touchListener);

            // SetupTimers runs here, before AddLazyAssets can run, so the timer objects already
            // exist when PopOut and the pop-in methods start or stop them.
            SetupTimers();
        }

        // Add background
        private void AddBackground()
        {
            Background = new MovingBackground();
            Background.Position = this.VisibleBoundsWorldspace.Center;
            this.AddChild(Background, 0);
        }

        // Add context interactions
        private void AddAssets()
        {
            // Battery
            BatteryBasicPosition = new CCPoint(VisibleBoundsWorldspace.MaxX - 300, VisibleBoundsWorldspace.MaxY - 50);
            // Hidden positions are the basic ones shifted by a fixed offset. For example, the
            // battery sits at MaxY - 50, and adding (0, 120) gives MaxY + 70, which is above the
            // top of the visible area.
            BatteryHiddenPosition = BatteryBasicPosition + new CCPoint(0, 120);
            BatteryIndicator = new BatteryStatusIndicator();
            BatteryIndicator.Position = BatteryHiddenPosition;
            AddChild(BatteryIndicator, 0);
            // Drone
            SignalBasicPosition = new CCPoint(VisibleBoundsWorldspace.MinX + 200, VisibleBoundsWorldspace.MaxY - 50);
            SignalHiddenPosition = SignalBasicPosition + new CCPoint(0, 120);
            SignalIndicator = new SignalStatusIndicator();
            SignalIndicator.Position = SignalHiddenPosition;

            AddChild(SignalIndicator, 0);
            StatusIndicator = new DroneStatusIndicator();
            StatusIndicator.Position = new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MaxY - 125);
            StatusIndicator.Scale = 0.2f;
            AddChild(StatusIndicator, 0);

            // Currency
            CurrencyBasicPosition = new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MaxY - 50);
            CurrencyHiddenPosition = CurrencyBasicPosition + new CCPoint(0, 120);
            CurrencyIndicator = new CurrencyStatusIndicator();
            CurrencyIndicator.Position = CurrencyHiddenPosition;
            AddChild(CurrencyIndicator, 0);

            // Mission Progress
            MissionProgressBar = new PercentageProgressBar("images/APKA DATA/PROGRESS BAR/progress_bar.png", "images/APKA DATA/PROGRESS BAR/progress_bar_background.png");
            MissionProgressBar.Position = new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MidY + 150);
            MissionProgressBar.Visible = false;
            AddChild(MissionProgressBar, 0);

            // Mission Time
            MissionTimerLabel = new TimerLabel("00:00:00", "fonts/Montserrat-SemiBold.ttf", 30, 1000, false);
            // Anchoring at the left edge and shifting left by half the initial width centres the
            // starting text on MidX. Longer text then grows to the right instead of staying
            // centred.
            MissionTimerLabel.AnchorPoint = new CCPoint(0, 0.5f);
            MissionTimerLabel.Position = new CCPoint(VisibleBoundsWorldspace.MidX - MissionTimerLabel.ContentSize.Width / 2, VisibleBoundsWorldspace.MidY + 100);
            MissionTimerLabel.Visible = false;
            AddChild(MissionTimerLabel, 0);

        }

        // Add Contols, trick buttons and action buttons
        private void AddButtons()
        {
            // The mission button rests at MaxX - 305 and hides at MaxX + 95, past the right edge.
            // It also starts closed, and PopIn opens it only after it has slid in.
            FreeFlightMissionBasicPosition = new CCPoint(VisibleBoundsWorldspace.MaxX - 305, VisibleBoundsWorldspace.MidY);
            FreeFlightMissionHiddenPosition = FreeFlightMissionBasicPosition + new CCPoint(400, 0);
            FreeFlightMissionButton = new MissionButton("images/APKA DATA/MISSION BUTTON/mission_button_empty.png");
            FreeFlightMissionButton.Position = FreeFlightMissionHiddenPosition;
            FreeFlightMissionButton.Click_ended += FreeFlightMissionClicked;
            AddChild(FreeFlightMissionButton, 0);
            FreeFlightMissionButton.CloseButton();

            // Add action buttons
            ActionButtonBasicPosition = new CCPoint(VisibleBoundsWorldspace.MaxX, VisibleBoundsWorldspace.MidY);
            ActionButtonHiddenPosition = ActionButtonBasicPosition + new CCPoint(400, 0);
            ActionTrickButton = new ActionButton(false, "ACTION BUTTON/1 BLACK");
            ActionTrickButton.Position = ActionButtonHiddenPosition;
            AddChild(ActionTrickButton, 0);

            //Settings positions
            SettingsBasicPosition = new CCPoint(VisibleBoundsWorldspace.MaxX - 45, VisibleBoundsWorldspace.MaxY - 55);
            SettingsHiddenPosition = SettingsBasicPosition + new CCPoint(0, 120);
            // The settings, trick-shop and backspace buttons come from FancyButtonFactory typed as
            // Button, which is why UpdatePlayerColor checks their type and casts them back.
            SettingsButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon, "images/APKA DATA/BUTTON ICONS/settings", 1.0f);
            SettingsButton.Position = SettingsHiddenPosition;
            SettingsButton.Click_ended += HandleSettingsClick;
            AddChild(SettingsButton, 0);

            // Backspace positions 
            BackspaceButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon, "images/APKA DATA/BUTTON ICONS/exit", 1.0f);
            // The backspace button has no hidden position. It is shown and hidden through Visible
            // and Enable/Disable instead of sliding.
            BackspaceButton.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 45, VisibleBoundsWorldspace.MaxY - 55);
            BackspaceButton.Click_ended += HandleBackspaceClick;
            AddChild(BackspaceButton, 0);

            // Add control joystick
            joystick = new ControlJoystick(false);
            joystick.Position = new CCPoint(180, VisibleBoundsWorldspace.MidY);
            AddChild(joystick, 0);

            // Add cooldown buttons
            BottomTrickButton = ActionTrickButton.BottomButton;
            BottomTrickButton.Cooldown = 0;
            BottomTrickButton.SetSound("Click");
            if (GlobalVariables.CurrentPlayer.PlayerMissionSystem.BottomTrick != null)
            {
                BottomTrickButton.ChangeLogoSprite(GlobalVariables.CurrentPlayer.PlayerMissionSystem.BottomTrick.ButtonLogo);
                BottomTrickButton.Click_started += GlobalVariables.CurrentPlayer.PlayerMissionSystem.BottomTrick.ClickStartedActionEvent;
                BottomTrickButton.Click_ended += GlobalVariables.CurrentPlayer.PlayerMissionSystem.BottomTrick.ClickEndedActionEvent;
            }
            else
            {
                BottomTrickButton.ChangeLogoSprite("images/MissionSystemImages/TrickLogos/empty.png");
            }

            TopTrickButton = ActionTrickButton.TopButton;
            TopTrickButton.Cooldown = 0;
            TopTrickButton.SetSound("Click");
            if (GlobalVariables.CurrentPlayer.PlayerMissionSystem.TopTrick != null)
            {
                TopTrickButton.ChangeLogoSprite(GlobalVariables.CurrentPlayer.PlayerMissionSystem.TopTrick.ButtonLogo);
                TopTrickButton.Click_started += GlobalVariables.CurrentPlayer.PlayerMissionSystem.TopTrick.ClickStartedActionEvent;
                TopTrickButton.Click_ended += GlobalVariables.CurrentPlayer.PlayerMissionSystem.TopTrick.ClickEndedActionEvent;
            }
            else
            {
                TopTrickButton.ChangeLogoSprite("images/MissionSystemImages/TrickLogos/empty.png");
            }

            // The trick-shop button sits 150 units in from the right edge, left of the settings
            // button in the top row, and like it hides 120 units higher.
            TrickShopButtonBasicPositon = new CCPoint(VisibleBoundsWorldspace.MaxX - 150, VisibleBoundsWorldspace.MaxY - 55);
            TrickShopButtonHiddenPositon = TrickShopButtonBasicPositon + new CCPoint(0, 120);
            TrickShopButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon, "ACTION BUTTON/shopIcon.png", 1.0f);
            TrickShopButton.Position = TrickShopButtonHiddenPositon;
            TrickShopButton.Click_ended += TrickShopButtonClicked;
            AddChild(TrickShopButton, 0);


        }

        public void AddLazyAssets()
        {
            // Assets are built only once per layer. AssetsAdded must become true before PopOut is
            // called, because PopOut returns at once while the flag is false. PopOut then disables
            // the buttons, hides the status and mission elements, sends the sliding elements to
            // their hidden positions and stops the pop-in timers.
            if (!AssetsAdded)
            {
                System.Diagnostics.Stopwatch stopWatch = new System.Diagnostics.Stopwatch();
                stopWatch.Start();

                AddAssets();
                AddButtons();

                AssetsAdded = true;

                PopOut();

                stopWatch.Stop();
                // Writes the build time of the assets to the console, in milliseconds.
                System.Console.WriteLine(stopWatch.ElapsedMilliseconds.ToString() + "ms");
            }

        }

        public void AddMissionFinishedLayer(MissionBase mission, bool succes)
        {
            // The result layer is added by a one-shot scheduled callback 0.1 seconds later instead
            // of straight away, at z 0.
            this.ScheduleOnce((delta) =>
            {
                AddChild(new MissionFinishedLayer(mission, succes), 0);
            }, 0.1f);
        }


        // When tapped go the choose missions layer
        void FreeFlightMissionClicked(Object sender, EventArgs e)
        {
            // At z 1000 the mission chooser draws above the interface elements at z 0 and the
            // debug layer at z 20.
            AddChild(new ChooseFreeFlightMissionLayer(), 1000);
        }

        private void TrickShopButtonClicked(Object sender, EventArgs args)
        {
            // Every tap disables all tricks, but the shop layer opens only when isFlying reads
            // exactly 0.
            GlobalVariables.CurrentPlayer.PlayerMissionSystem.DisableAllTricks();
            if (App.BLEMessage.MwGui.isFlying == 0)
            {
                AddChild(new TrickShopLayer(), 1000);
            }
        }


        // Method which changes color of current player
        internal void UpdatePlayerColor()
        {
            // These fields stay null until AddLazyAssets has run, so the method can be called
            // earlier and updates only the elements that exist.
            if (joystick != null)
            {
                joystick.UpdateColors();
            }
            if (ActionTrickButton != null)
            {
                ActionTrickButton.UpdatePlayerColors();
            }
            if (SettingsButton != null && SettingsButton is FancyButton)
            {
                ((FancyButton)SettingsButton).UpdatePlayerColor();

            }
            if (BackspaceButton != null && BackspaceButton is FancyButton)
            {
                ((FancyButton)BackspaceButton).UpdatePlayerColor();
            }
        }

        // Show all elements
        public void PopIn()
        {
            // Full mode: GameLayerActive is set, every element slides to its basic position and
            // the full timer set starts.
            GameLayerActive = true;

            BackspaceButton.Visible = true;
            BackspaceButton.Enable();

            // The settings button slides in. The backspace button has no slide, so the lines above
            // simply make it visible and enable it.
            var moveBackspaceButton = new CCMoveTo(TimeToTakeActions, SettingsBasicPosition);
            SettingsButton.AddAction(moveBackspaceButton, false);
            SettingsButton.Enable();

            var moveTrickshopButton = new CCMoveTo(TimeToTakeActions, TrickShopButtonBasicPositon);
            TrickShopButton.AddAction(moveTrickshopButton, false);
            TrickShopButton.Enable();

            // Drone
            var moveDroneStatus = new CCMoveTo(TimeToTakeActions, SignalBasicPosition);
            SignalIndicator.AddAction(moveDroneStatus, false);
            // Action
            var moveActionButton = new CCMoveTo(TimeToTakeActions, ActionButtonBasicPosition);
            ActionTrickButton.AddAction(moveActionButton, false);
            // Currency
            var moveCurrencyContext = new CCMoveTo(TimeToTakeActions, CurrencyBasicPosition);
            CurrencyIndicator.AddAction(moveCurrencyContext, false);
            // Choose missions / levels
            var moveChooseMissions = new CCMoveTo(TimeToTakeActions, FreeFlightMissionBasicPosition);
            var openMissionButton = new CCCallFunc(() => FreeFlightMissionButton.OpenButton());
            CCSequence sequence = new CCSequence(moveChooseMissions, openMissionButton);
            FreeFlightMissionButton.AddAction(sequence, false);

            joystick.PopIn();

            var moveBatteryIndicator = new CCMoveTo(TimeToTakeActions, BatteryBasicPosition);
            BatteryIndicator.AddAction(moveBatteryIndicator, false);

            IsPopped = true;
            StatusIndicator.Visible = true;

            // Show progress bar if there is an active mission
            if (GlobalVariables.CurrentPlayer.PlayerMissionSystem.ActiveMission != null)
            {
                // Shown here at once; ButtonElapsed keeps their visibility in step with the
                // mission on every later tick.
                MissionProgressBar.Visible = true;
                MissionTimerLabel.Visible = true;
            }

            // Stopping and then starting restarts each System.Timers interval from now and leaves
            // the full set running, whatever mode was active before.
            StopTimers();
            StartTimers();

            AppAnalytics.SetScreenName("FreeFlight","FreeFlightClass");
        }

        public void PopInForAcademy()
        {
            // Academy mode leaves GameLayerActive false and slides in only the battery and signal
            // indicators. The buttons, joystick and mission elements keep their current positions.
            GameLayerActive = false;

            var moveBatteryIndicator = new CCMoveTo(TimeToTakeActions, BatteryBasicPosition);
            BatteryIndicator.AddAction(moveBatteryIndicator, false);

            var moveSignalIndicator = new CCMoveTo(TimeToTakeActions, SignalBasicPosition);
            SignalIndicator.AddAction(moveSignalIndicator, false);

            IsPopped = true;
            joystick.CalibrationButtonVisible = false;

            // StopTimers matters here. Coming from full mode, it stops the joystick, button,
            // weapon and currency timers, which StartTimersForAcademy does not restart.
            StopTimers();
            StartTimersForAcademy();
        }

        public void PopInForMultiplayer()
        {
            // Multiplayer mode is academy mode plus the joystick and JoystickTimer.
            // JoystickElapsed then acts, because PopInForAcademy has already set IsPopped.
            // ButtonTimer and WeaponProcessing stay stopped.
            PopInForAcademy();
            joystick.PopIn();
            JoystickTimer.Start();
        }

        // DISABLES the entire game layer until its gets popped in again
        public void PopOut()
        {
            // Until AddLazyAssets has run, the element fields are null, so PopOut does nothing.
            if (!AssetsAdded)
            {
                return;
            }

            GameLayerActive = false;

            // Hides contols, trick buttons and joystickLayer
            joystick.PopOut();
            // Clearing IsPopped turns the AutoAltitude, Joystick and Button handlers into no-ops,
            // even for a tick that fires before StopTimers below.
            IsPopped = false;

            var moveSettingsButton = new CCMoveTo(TimeToTakeActions, SettingsHiddenPosition);
            SettingsButton.AddAction(moveSettingsButton, false);
            SettingsButton.Disable();

            var moveTrickshopButton = new CCMoveTo(TimeToTakeActions, TrickShopButtonHiddenPositon);
            TrickShopButton.AddAction(moveTrickshopButton, false);
            TrickShopButton.Disable();

            BackspaceButton.Visible = false;
            BackspaceButton.Disable();

            var moveBatteryIndicator = new CCMoveTo(TimeToTakeActions, BatteryHiddenPosition);
            BatteryIndicator.AddAction(moveBatteryIndicator, false);

            var moveActionButton = new CCMoveTo(TimeToTakeActions, ActionButtonHiddenPosition);
            ActionTrickButton.AddAction(moveActionButton, false);

            // Select missions button
            // Always stopping current actions (so we can press it multiple times without being stuck in
            // move function
            FreeFlightMissionButton.StopAllActions();
            var moveChooseMissions = new CCMoveTo(TimeToTakeActions, FreeFlightMissionHiddenPosition);
            FreeFlightMissionButton.AddAction(moveChooseMissions, false);
            FreeFlightMissionButton.CloseButton();

            var moveCurrencyContext = new CCMoveTo(TimeToTakeActions, CurrencyHiddenPosition);
            CurrencyIndicator.AddAction(moveCurrencyContext, false);

            // Drone
            var moveDroneStatus = new CCMoveTo(TimeToTakeActions, SignalHiddenPosition);
            SignalIndicator.AddAction(moveDroneStatus, false);
            // The status indicator and the mission elements are hidden through Visible instead of
            // sliding out.
            StatusIndicator.Visible = false;

            MissionProgressBar.Visible = false;
            MissionTimerLabel.Visible = false;

            // Only the pop-in timers stop. SendColorTimer and DroneConnectionTimer keep running
            // while the layer is hidden.
            StopTimers();
        }

        private void OnTouchEnded(List<CCTouch> arg1, CCEvent arg2)
        {
            // Only the first touch of the batch is tested, against the label's bounds in its
            // parent's space.
            if (this.TimeLabel.BoundingBoxTransformedToParent.ContainsPoint(arg1[0].Location))
            {
                TimeLabel.resetTimer();
            }
        }

        // Handle settings clicked -> go to settings layer
        void HandleSettingsClick(Object sender, EventArgs args)
        {
            // Cancelling also removes any pending countdown. This stops the countdown's timer
            // before it can call ActivateMission on a mission the user has left.
            if (GlobalVariables.CurrentPlayer.PlayerMissionSystem.ActiveMission != null)
            {
                GlobalVariables.CurrentPlayer.PlayerMissionSystem.ActiveMission.CancelMission();
                GlobalVariables.AudioEngine.StopPlayingSounds();
                RemoveCountdown();
            }
            GlobalVariables.CurrentPlayer.PlayerMissionSystem.DisableAllTricks();

            this.AddChild(new SettingsLayer(true), 1000);
        }

        // Handle backspace clicked -> go to ChooseFreerideLayer
        void HandleBackspaceClick(Object sender, System.EventArgs e)
        {
            if (GlobalVariables.CurrentPlayer.PlayerMissionSystem.ActiveMission != null)
            {
                GlobalVariables.CurrentPlayer.PlayerMissionSystem.ActiveMission.CancelMission();
                GlobalVariables.AudioEngine.StopPlayingSounds();
                RemoveCountdown();
            }
            GlobalVariables.CurrentPlayer.PlayerMissionSystem.DisableAllTricks();

            // The chooser is added to the scene first. Then every scene child that implements
            // IGameLayerInterface is reset, including this layer, whose Reset is empty. Finally
            // this layer pops out.
            GlobalVariables.ControlCocosSharpScene.AddChild(new ChooseFreerideLayer());

            foreach (CCNode node in GlobalVariables.ControlCocosSharpScene.Children)
            {
                if (node is IGameLayerInterface)
                {
                    (node as IGameLayerInterface).Reset();
                }
            }
            PopOut();
        }

        private void StartTimers()
        {
            // The full set. StartTimersForAcademy starts only RawRC, AutoAltitude, FlyingStatus
            // and the battery and status indicators.
            FlyingStatusTimer.Start();
            AutoAltitudeTimer.Start();
            RawRCTimer.Start();
            JoystickTimer.Start();
            ButtonTimer.Start();
            WeaponProcessing.Start();
            CurrencyIndicator.Start();
            BatteryIndicator.Start();
            StatusIndicator.Start();

        }

        private void StartTimersForAcademy()
        {
            RawRCTimer.Start();
            AutoAltitudeTimer.Start();
            FlyingStatusTimer.Start();
            BatteryIndicator.Start();
            StatusIndicator.Start();
        }

        private void StopTimers()
        {
            // Also stops WeaponProcessing and the three indicators, which all exist only after
            // AddLazyAssets. The pop-in methods call this too, which is why they need the assets
            // to have been built.
            FlyingStatusTimer.Stop();
            AutoAltitudeTimer.Stop();
            RawRCTimer.Stop();
            JoystickTimer.Stop();
            ButtonTimer.Stop();
            WeaponProcessing.Stop();
            CurrencyIndicator.Stop();
            BatteryIndicator.Stop();
            StatusIndicator.Stop();
        }

        private void SetupTimers()
        {
            // Start SendColorElapsed
            SendColorTimer = new Timer(100);
            SendColorTimer.Elapsed += SendColorElapsed;
            SendColorTimer.Start();

            // Start CheckDroneConnection
            DroneConnectionTimer = new Timer(2000);
            DroneConnectionTimer.Elapsed += DroneConnectionStatusElapsed;
            DroneConnectionTimer.Start();

            FlyingStatusTimer = new Timer(500);
            FlyingStatusTimer.Elapsed += FlyingStatusElapsed;

            AutoAltitudeTimer = new Timer(200);
            AutoAltitudeTimer.Elapsed += AutoAltitudeElapsed;

            RawRCTimer = new Timer(50);
            RawRCTimer.Elapsed += RawRCElapsed;

            JoystickTimer = new Timer(250);
            JoystickTimer.Elapsed += JoystickElapsed;

            ButtonTimer = new Timer(250);
            ButtonTimer.Elapsed += ButtonElapsed;

            // Created here but started only by StartTimers.
            WeaponProcessing = new TrickWeaponProcessing();

        }

        // Particle & Color effect update
        private void SendColorElapsed(Object sender, ElapsedEventArgs args)
        {
            if(App.BluetoothLE.Connected)
            {
                // Effects advance only while connected. A set StatusEffect takes precedence over
                // Effect, and each Tick's return value replaces the stored effect.
                if (DroneDevice.StatusEffect != null) { DroneDevice.StatusEffect = DroneDevice.StatusEffect.Tick(); }
                else { DroneDevice.Effect = DroneDevice.Effect.Tick(); }

                // Crash detection works on the change from isFlying == 1 to 0, using DroneWasInAir
                // and IsAutolanding as latches.
                if (App.BLEMessage.MwGui.isFlying == 1)
                {
                    DroneWasInAir = true;
                    if (!IsAutolanding)
                    {
                        IsAutolanding = (this.joystick != null && this.joystick.AutoLanding);
                    }
                }
                else
                {
                    if (App.BLEMessage.MwGui.isFlying == 0)
                    {
                        if (this.joystick != null)
                        {
                            if (DroneWasInAir)
                            {
                                // The crash sound plays on touchdown in two cases: manual altitude
                                // with the joystick still touched, or auto-altitude without a
                                // commanded auto-landing. A commanded auto-landing, or a manual
                                // landing with the stick released, stays silent.
                                if ((this.joystick.JoystickIsTouched && !GlobalVariables.CurrentPlayer.Autoaltitude) || (GlobalVariables.CurrentPlayer.Autoaltitude && !IsAutolanding))
                                {
                                    GlobalVariables.AudioEngine.PlaySound("crash.mp3");
                                }
                            }
                        }
                    }
                    // Any reading other than 1 clears both flags, so a value that is neither 0 nor
                    // 1 ends the flight without the crash check.
                    DroneWasInAir = false;
                    IsAutolanding = false;
                }
            }

            // The counter advances on every tick, connected or not. The ticks take it from 0 to 1,
            // 2 and 3, the fourth tick sends the query and resets it to 0, and the increment then
            // makes it 1. The first query comes at about 400 ms and then one every third tick,
            // about every 300 ms.
            if (count == 3)
            {
                App.BLEMessage.MSPquery(184);
                count = 0;
            }

            count++;
        }

        // MSP flying status
        private void FlyingStatusElapsed(Object sender, ElapsedEventArgs args)
        {
            // This query is sent every 500 ms, even when not connected. The label logic below uses
            // whatever isFlying value was last stored.
            App.BLEMessage.MSPquery(167);

            if (TimeLabel != null)
            {
                // The flight-time label starts on the first reading of 1 while it is stopped and
                // stops on a reading of 0. Any other value leaves it as it is.
                if (App.BLEMessage.MwGui.isFlying == 1 && !TimeLabel.Started)
                {
                    TimeLabel.startTimer();
                }
                else if (App.BLEMessage.MwGui.isFlying == 0)
                {
                    TimeLabel.stopTimer();
                }
            }

        }

        // Connect drone
        private void DroneConnectionStatusElapsed(Object sender, ElapsedEventArgs args)
        {
            // A reconnect check runs every 2 seconds while these all hold: no drone search is in
            // progress, there is no link, there is a current player, and that player has a
            // non-blank drone name.
            if (!GlobalVariables.IsSearchingForDrone && !App.BluetoothLE.Connected && GlobalVariables.CurrentPlayer != null && !String.IsNullOrWhiteSpace(GlobalVariables.CurrentPlayer.Drone))
            {
                App.BluetoothLE.CheckBluetoothStat();
            }
        }

        // Autoaltitude
        private void AutoAltitudeElapsed(Object sender, ElapsedEventArgs args)
        {
            // Auto-altitude logic runs only while popped in with the player's auto-altitude on,
            // and only sends anything when connected and flying.
            if (IsPopped && GlobalVariables.CurrentPlayer.Autoaltitude)
            {
                bool ThrottleInAir = false;
                if (App.BluetoothLE.Connected && App.BLEMessage.MwGui.isFlying == 1)
                {
                    // During auto start or auto landing, dnb_vert_spd is left at its last value,
                    // but send_vert_spd and check_alt below still run.
                    if (!joystick.AutoStarting && !joystick.AutoLanding)
                    {
                        // First check if setting allows override, if so limitless
                        int MaximumAutoaltitude = GlobalVariables.CurrentPlayer.DevPasswordSet ? int.MaxValue : 1600;
                        // Checks if its max height is less than free flight max height of 16 m
                        // Non developers can no exced free flight max height
                        if (App.BLEMessage.MwGui.EstAlt < MaximumAutoaltitude || joystick.ControlValues.Throttle < 127)
                        {
                            ThrottleInAir = true;
                        }
                        // When he himself flies higher then announce max height
                        else if (App.BLEMessage.MwGui.EstAlt >= MaximumAutoaltitude && App.BLEMessage.MwGui.isFlying == 1 && joystick.ControlValues.Throttle > 127)
                        {
                            // Max height has been reached
                            Speaker.speak(AppResources.MaxAltitudeReached);
                        }

                        // Example with the 1600 cap: EstAlt 1700 and Throttle 200 give no
                        // pass-through, so the speech plays and 127 is sent. EstAlt 1700 and
                        // Throttle 100 still pass 100 through. A throttle of exactly 127 at or
                        // above the cap gives 127 with no speech. The speech repeats on every 200
                        // ms tick while above the cap.
                        if (ThrottleInAir)
                        {
                            // Below the cap, or when commanding below 127, the joystick throttle
                            // is used directly as the vertical speed value.
                            App.BLEMessage.MwGui.dnb_vert_spd = joystick.ControlValues.Throttle;
                        }
                        else
                        {
                            App.BLEMessage.MwGui.dnb_vert_spd = 127;
                        }
                    }

                    // Sent every 200 ms while connected and flying, whether or not the value
                    // changed.
                    App.BLEMessage.send_vert_spd();
                    App.BLEMessage.check_alt();
                }
            }
        }

        // Rawrc values 
        private void RawRCElapsed(Object sender, ElapsedEventArgs args)
        {
            if (App.BluetoothLE.Connected)
            {
                // In shared control, roll, pitch and yaw come from the server's current values,
                // once every 50 ms.
                if (SharedControl)
                {
                    SCValues Values = SCServer.Server.Values;
                    App.BLEMessage.send_raw_rc_values(Values.Roll, Values.Pitch, Values.Yaw);
                }
                else
                {
                    App.BLEMessage.send_raw_rc();
                }
            }
        }

        // Enable joystick
        private void JoystickElapsed(Object sender, ElapsedEventArgs args)
        {
            // Runs only while popped in, every 250 ms, and sets the joystick and its auto buttons
            // from the link and flight state.
            if (IsPopped)
            {

                if (GlobalVariables.CurrentPlayer.Autoaltitude)
                {
                    // With auto-altitude: on the ground and connected, only auto-start is offered.
                    // In the air and connected, auto-land is offered, or emergency stop once
                    // auto-landing has begun. With no link, the joystick is disabled.
                    if (App.BLEMessage.MwGui.isFlying == 0 && App.BluetoothLE.Connected)
                    {
                        joystick.IsEnable = true;
                        joystick.AutoStartButton.Enable();
                        joystick.AutoStartButton.Visible = true;
                        joystick.AutoLandButton.Disable();
                        joystick.AutoLandButton.Visible = false;
                        joystick.EmergencyStopButton.Disable();
                        joystick.EmergencyStopButton.Visible = false;
                    }
                    else if (App.BluetoothLE.Connected)
                    {
                        joystick.IsEnable = true;
                        joystick.AutoStartButton.Disable();
                        joystick.AutoStartButton.Visible = false;
                        if (!joystick.AutoLanding)
                        {
                            joystick.AutoLandButton.Enable();
                            joystick.AutoLandButton.Visible = true;

                            joystick.EmergencyStopButton.Disable();
                            joystick.EmergencyStopButton.Visible = false;
                        }
                        else
                        {
                            joystick.AutoLandButton.Disable();
                            joystick.AutoLandButton.Visible = false;

                            joystick.EmergencyStopButton.Enable();
                            joystick.EmergencyStopButton.Visible = true;
                        } 
                    }
                    else
                    {
                        // With no link, the start and land buttons are disabled but their Visible
                        // flags are not changed here.
                        joystick.AutoLandButton.Disable(); joystick.AutoStartButton.Disable();
                        joystick.EmergencyStopButton.Disable(); joystick.EmergencyStopButton.Visible = false;
                        joystick.IsEnable = false;
                    }
                }
                else
                {
                    // Without auto-altitude, the joystick is enabled exactly while connected.
                    // Emergency stop appears only while flying, connected and with the stick
                    // released.
                    joystick.IsEnable = App.BluetoothLE.Connected;
                    if (App.BLEMessage.MwGui.isFlying == 1 && !joystick.JoystickIsTouched && App.BluetoothLE.Connected)
                    {
                        joystick.EmergencyStopButton.Enable();
                        joystick.EmergencyStopButton.Visible = true;
                    }
                    else
                    {
                        joystick.EmergencyStopButton.Disable();
                        joystick.EmergencyStopButton.Visible = false;
                    }
                }

                // Calibration is offered unless the drone is both connected and flying.
                if (App.BLEMessage.MwGui.isFlying == 1 && App.BluetoothLE.Connected)
                {
                    joystick.CalibrationButtonVisible = false;
                }
                else
                {
                    joystick.CalibrationButtonVisible = true;
                }
            }
        }

        // Button elapsed -> hide mission, settings and shop buttons while flying
        private void ButtonElapsed(Object sender, ElapsedEventArgs args)
        {
            if (IsPopped)
            {
                // If fluing, hide the missions button
                if ((App.BLEMessage.MwGui.isFlying == 1 && App.BluetoothLE.Connected) || GlobalVariables.CurrentPlayer.PlayerMissionSystem.ActiveMission != null)
                {
                    // An active mission counts like flying for the mission button. It is closed
                    // once when either starts and reopened once when both have ended.
                    if (!WasFlying)
                    {
                        FreeFlightMissionButton.CloseButton();
                        WasFlying = true;
                    }
                }
                else
                {
                    if (WasFlying)
                    {
                        FreeFlightMissionButton.OpenButton();
                        WasFlying = false;
                    }
                }

                //Settings button
                if (App.BLEMessage.MwGui.isFlying == 1 && App.BluetoothLE.Connected)
                {
                    // The settings, backspace and trick-shop buttons are hidden while connected
                    // and flying, and shown again otherwise, on every tick.
                    SettingsButton.Visible = false;
                    BackspaceButton.Visible = false;
                    TrickShopButton.Visible = false;
                }
                else
                {
                    SettingsButton.Visible = true;
                    BackspaceButton.Visible = true;
                    TrickShopButton.Visible = true;
                }

                // Show progress bar if there is an active mission
                if (GlobalVariables.CurrentPlayer.PlayerMissionSystem.ActiveMission != null)
                {
                    MissionProgressBar.Visible = true;
                    MissionTimerLabel.Visible = true;
                }
                else
                {
                    MissionProgressBar.Visible = false;
                    // The percentage is cleared whenever there is no mission, so the next
                    // mission's bar starts empty.
                    MissionProgressBar.Percentage = 0;
                    MissionTimerLabel.Visible = false;
                }
            }
        }

        public void StartCountdown()
        {
            // Resets the mission timer before the countdown. The countdown label is replaced on
            // each call, and SecondsLeft restarts at 3.
            MissionTimerLabel.resetTimer();
            CountdownLabel = LabelCreator.CreateLabel("3", "fonts/Montserrat-SemiBold.ttf", 45);
            CountdownLabel.Position = this.VisibleBoundsWorldspace.Center;
            this.AddChild(CountdownLabel);
            SecondsLeft = 3;

            // Each countdown gets a new 1-second timer. RemoveCountdown stops and disposes it when
            // the countdown ends or the mission is cancelled.
            CountdownTimer = new Timer(1000);
            CountdownTimer.Elapsed += CountdownElapsed;
            CountdownTimer.Start();

            GlobalVariables.AudioEngine.PlaySound("Countdown.mp3");
        }

        private void CountdownElapsed(Object sender, ElapsedEventArgs e)
        {
            // Ticks show 2, 1 and then the start text at 0. The fourth tick, about 4 seconds after
            // StartCountdown, reaches -1 and hands over to the mission.
            SecondsLeft--;
            CountdownLabel.Text = SecondsLeft.ToString();
            if (SecondsLeft == 0)
            {
                CountdownLabel.Text = AppResources.Start.ToUpper();
            }

            if (SecondsLeft == -1)
            {
                RemoveCountdown();
                // This runs only if the countdown was not removed first. The settings and
                // backspace handlers call RemoveCountdown when they cancel a mission.
                GlobalVariables.CurrentPlayer.PlayerMissionSystem.ActiveMission.ActivateMission();
            }
        }

        private void RemoveCountdown()
        {
            // At -1 this is called from the timer's own handler. The timer is still enabled then,
            // since AutoReset is true by default, so it is stopped, unhooked and disposed. With no
            // countdown running, nothing happens here.
            if (CountdownTimer != null && CountdownTimer.Enabled)
            {
                CountdownTimer.Stop();
                CountdownTimer.Elapsed -= CountdownElapsed;
                CountdownTimer.Dispose();
                CountdownTimer = null;
            }

            if (CountdownLabel != null)
            {
                CountdownLabel.RemoveFromParent();
                CountdownLabel.Dispose();
                CountdownLabel = null;
            }
        }

        /// <summary>
        /// Empty; HandleBackspaceClick calls it on this layer as one of the scene's
        /// IGameLayerInterface children.
        /// </summary>
        public void Reset()
        {

        }

        public void PauseExecution()
        {
            // Clearing first lets PauseExecution run again without Dictionary.Add throwing on a
            // key that is already stored.
            TimerDict.Clear();

            // Save the old setting
            if (SendColorTimer != null)
            {

                // A null SendColorTimer means SetupTimers has not run, and the snapshot then stays
                // empty. Only these seven timers are recorded and stopped; WeaponProcessing, the
                // indicators and the countdown timer keep running.
                TimerDict.Add(SendColorTimer, SendColorTimer.Enabled);
                TimerDict.Add(DroneConnectionTimer, DroneConnectionTimer.Enabled);
                TimerDict.Add(FlyingStatusTimer, FlyingStatusTimer.Enabled);
                TimerDict.Add(AutoAltitudeTimer, AutoAltitudeTimer.Enabled);
                TimerDict.Add(RawRCTimer, RawRCTimer.Enabled);
                TimerDict.Add(JoystickTimer, JoystickTimer.Enabled);
                TimerDict.Add(ButtonTimer, ButtonTimer.Enabled);

                SendColorTimer.Stop();
                DroneConnectionTimer.Stop();
                FlyingStatusTimer.Stop();
                AutoAltitudeTimer.Stop();
                RawRCTimer.Stop();
                JoystickTimer.Stop();
                ButtonTimer.Stop();

            }
        }

        public void ResumeExecution()
        {
            // Setting Enabled restarts exactly the timers that were running at the pause. With an
            // empty snapshot this does nothing.
            foreach(KeyValuePair<Timer, bool> timer in TimerDict)
            {
                timer.Key.Enabled = timer.Value;
                // Writes each restored Enabled value to the console.
                System.Console.WriteLine(timer.Value);
            }
        }
    }
}

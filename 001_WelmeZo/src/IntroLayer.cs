/*
 * Builds a menu screen for the current player as a CocosSharp layer. It lays out background art
 * tinted with the player's color, Bluetooth and Wi‑Fi status, the avatar with rotating outlines,
 * and buttons for game, free ride, multiplayer, settings, drone pairing and info. AddedToScene
 * sets the order: AddAsset creates the sprites and labels, AddButtons creates the buttons, then
 * StartScheduling installs two repeating callbacks that read those fields, so the callbacks must
 * not start before both builders have run. Click handlers check player flags and Bluetooth or
 * Wi‑Fi state, and when they block they speak a message and show it on screen. Otherwise they hand
 * off to ReplaceLayer, which removes and disposes this layer before adding the next one to the
 * shared scene. A firmware check polls the drone every 0.1 s and can push an upgrade overlay above
 * everything.
 */
using System;
using Xamarin.Forms;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
    /// <summary>
    /// The player is captured once in the constructor as ActivePlayer, which supplies colors, the
    /// avatar and the name. Several handlers read GlobalVariables.CurrentPlayer directly instead,
    /// so a later change of current player affects the checks but not the visuals already built.
    /// </summary>
    public class IntroLayer : CCLayer, IGameLayerInterface
    {
        #region Variable Declaration
        PlayerRank PlayerRankNode;
        Button AvatarButton;
        FancyButton SettingsButton;
        FancyButton FreeFlightButton;
        FancyButton GameButton;
        FancyButton MultiPlayerButton;
        FancyButton AddDroneButton;
        FancyButton InfoButton;
        /// <summary>
        /// These three sprites are placed on the avatar button's position and drawn beneath it.
        /// </summary>
        CCSprite AvatarGlow;
        CCSprite AvatarOutline1;
        CCSprite AvatarOutline2;
        CCLabel WifiNameLabel;
        CCSprite WifiIconSprite;
        CCLabel BLEStatusLabel;
        CCSprite BluetoothIconSprite;
        CCLabel PlayerNameLabel;
        Player ActivePlayer;

        /// <summary>
        /// The sprites below are created in AddAsset, and the glow variants are tinted with the
        /// player's color.
        /// </summary>
        CCSprite BackgroundPlanetEffect;
        /// <summary>
        /// Its Y position is the state StartScheduling reads to decide whether the drone art is
        /// raised (connected) or lowered (disconnected).
        /// </summary>
        CCSprite DroneImageEffect;
        CCSprite PlatformGlowEffect;
        CCSprite DroneSideEffect;
        CCSprite BackgroundBottomImageSprite;
        CCSprite BackgroundBottomGlowSprite;
        CCSprite BackgroundTopImageSprite;
        CCSprite BackgroundTopGlowSprite;

        /// <summary>
        /// Counts firmware-check ticks in which a connected drone reports version 0. It is reset
        /// only when it reaches 10, which at the 0.1 s interval takes at least one second.
        /// </summary>
        int FWCounter;
        #endregion


        public IntroLayer() : base()
        {
            // AddAsset and AddButtons call ActivePlayer.GetColor, Avatar and Name, so this must be
            // set before the layer is added to a scene.
            ActivePlayer = GlobalVariables.CurrentPlayer;
        }

        #region Interface Implementation
        #pragma warning disable
        public void Reset() { }
        #pragma warning restore

        /// <summary>
        /// Every sprite here goes in at z-order 0. Children with equal z-order draw in the order
        /// they are added, so each glow added after its image is drawn on top of it.
        /// </summary>
        public void AddAsset()
        {            
            BackgroundPlanetEffect = new CCSprite("IntroScreen/PlanetBack");
            BackgroundPlanetEffect.Scale = 1.2f;
            // The planet sits 105 units above the screen center at scale 1.2, and it keeps that
            // scale even on 16:10 screens.
            BackgroundPlanetEffect.Position = new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MidY + 105);
            AddChild(BackgroundPlanetEffect, 0);

            BackgroundBottomImageSprite = new CCSprite("IntroScreen/BottomImage");
            BackgroundBottomImageSprite.Scale = 0.5f;
            BackgroundBottomImageSprite.Position = new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MidY - 1);
            AddChild(BackgroundBottomImageSprite, 0);

            BackgroundBottomGlowSprite = new CCSprite("IntroScreen/BottomGlow");
            BackgroundBottomGlowSprite.Scale = 0.5f;
            // Only the glow layers carry the player's color, while the plain image underneath
            // keeps its own colors.
            BackgroundBottomGlowSprite.Color = ActivePlayer.GetColor();
            // Copying the image position makes the glow overlay its image exactly.
            BackgroundBottomGlowSprite.Position = BackgroundBottomImageSprite.Position;
            AddChild(BackgroundBottomGlowSprite, 0);

            DroneImageEffect = new CCSprite("IntroScreen/DroneImage");
            DroneImageEffect.Scale = 0.5f;
            // The drone, side glow and platform glow all start at the bottom edge. StartScheduling
            // raises them to the center when Bluetooth connects and lowers them again on
            // disconnect.
            DroneImageEffect.Position = new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MinY);
            AddChild(DroneImageEffect, 0);

            DroneSideEffect = new CCSprite("IntroScreen/DroneSideGlow");
            DroneSideEffect.Scale = 0.5f;
            DroneSideEffect.Color = ActivePlayer.GetColor();
            DroneSideEffect.Position = new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MinY);
            AddChild(DroneSideEffect, 0);

            PlatformGlowEffect = new CCSprite("IntroScreen/DroneGlowing");
            PlatformGlowEffect.Scale = 0.5f;
            PlatformGlowEffect.Color = ActivePlayer.GetColor();
            PlatformGlowEffect.Position = new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MinY);
            AddChild(PlatformGlowEffect, 0);

            BackgroundTopImageSprite = new CCSprite("IntroScreen/TopImage");
            BackgroundTopImageSprite.Scale = 0.5f;
            BackgroundTopImageSprite.Position = VisibleBoundsWorldspace.Center;
            AddChild(BackgroundTopImageSprite, 0);

            BackgroundTopGlowSprite = new CCSprite("IntroScreen/TopGlow");
            BackgroundTopGlowSprite.Scale = 0.5f;
            BackgroundTopGlowSprite.Color = ActivePlayer.GetColor();
            BackgroundTopGlowSprite.Position = BackgroundTopImageSprite.Position;
            AddChild(BackgroundTopGlowSprite, 0);

            // On 16:10 screens seven sprites use scale 0.555 instead of 0.5, which makes them 11%
            // larger (0.555 / 0.5 = 1.11).
            if (GlobalVariables.ScreenResolution == Resolution.Res16x10)
            {
                float scale = 0.555f;

                DroneImageEffect.Scale = scale;
                PlatformGlowEffect.Scale = scale;
                DroneSideEffect.Scale = scale;
                BackgroundBottomImageSprite.Scale = scale;
                BackgroundBottomGlowSprite.Scale = scale;
                BackgroundTopImageSprite.Scale = scale;
                BackgroundTopGlowSprite.Scale = scale;
            }

            // The icon sits 25 units in from the bottom-left corner, and the status label is
            // centered 55 units to its right on the same row.
            BluetoothIconSprite = new CCSprite("images/HDGraphic/Icons/ic_bluetooth.png");
            BluetoothIconSprite.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 25, VisibleBoundsWorldspace.MinY + 25);
            AddChild(BluetoothIconSprite, 0);

            // This sets the initial text only; the one-second schedule in StartScheduling rewrites
            // it each tick.
            if (App.BluetoothLE.IsOn)
                BLEStatusLabel = LabelCreator.CreateLabel(AppResources.On.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Center);
            else
                BLEStatusLabel = LabelCreator.CreateLabel(AppResources.Off.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Center);

            BLEStatusLabel.PositionX = (BluetoothIconSprite.PositionX + 55);
            BLEStatusLabel.PositionY = (VisibleBoundsWorldspace.MinY + 25);
            AddChild(BLEStatusLabel, 0);

            WifiIconSprite = new CCSprite("images/HDGraphic/Icons/ic-wifi.png");
            WifiIconSprite.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 30, VisibleBoundsWorldspace.MinY + 25);
            AddChild(WifiIconSprite, 0);

            // The SSID comes from the platform network service. The label is anchored at its right
            // middle (1, 0.5), so the text grows leftwards from a point 10 units left of the Wi‑Fi
            // icon's left edge. For example, with MaxX 1024 and an icon 40 wide, the icon center
            // is at 994 and the text ends at 994 − 20 − 10 = 964.
            string SSID = DependencyService.Get<ICheckNetworkConnection>().GetSSID();
            WifiNameLabel = LabelCreator.CreateLabel(SSID, "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Left);
            WifiNameLabel.AnchorPoint = new CCPoint(1f, 0.5f);
            WifiNameLabel.PositionY = (VisibleBoundsWorldspace.MinY + 25);
            WifiNameLabel.PositionX = WifiIconSprite.PositionX - WifiIconSprite.ContentSize.Width / 2 - 10;
            AddChild(WifiNameLabel, 0);
        }

        /// <summary>
        /// The top row holds three icon buttons at 60, 160 and 260 units in from the right edge,
        /// all 55 below the top. The bottom row holds three wide buttons spaced 250 apart around
        /// the center.
        /// </summary>
        void AddButtons()
        {
            SettingsButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon, "images/APKA DATA/BUTTON ICONS/settings", 1f);
            SettingsButton.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 60, VisibleBoundsWorldspace.MaxY - 55);
            SettingsButton.Click_ended += SettingsClickedEventHandler;
            AddChild(SettingsButton, 0);

            AddDroneButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon, "images/APKA DATA/BUTTON ICONS/connectdrone", 0.6f);
            AddDroneButton.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 160, VisibleBoundsWorldspace.MaxY - 55);
            AddDroneButton.Click_ended += AddDroneButtonClickedEventHandler;
            // This button gets z-order 10 and starts disabled while the connection-lost indicator
            // is active. The 0.5 s schedule then keeps its enabled state in step with that
            // indicator.
            AddChild(AddDroneButton, 10);
            if (ConnectionLostIndicator.IsActive)
                AddDroneButton.Disable();

            InfoButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon, "images/APKA DATA/BUTTON ICONS/book-icon.png", 0.4f);
            InfoButton.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 260, VisibleBoundsWorldspace.MaxY - 55);
            InfoButton.Click_ended += InfoButtonClickedEventHandler;
            AddChild(InfoButton, 0);

            // The bare avatar name is rewritten to its image path on the shared player object
            // itself, so the change outlives this layer.
            if (ActivePlayer.Avatar.Equals("avatar22"))
            {
                ActivePlayer.Avatar = "images/Log/avatar22";
            }
            AvatarButton = new Button(ActivePlayer.Avatar);
            AvatarButton.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 135, VisibleBoundsWorldspace.MaxY - 135);
            AvatarButton.Scale = 0.8f;
            AvatarButton.Click_ended += AvatarClickedEventHandler;
            AddChild(AvatarButton, 5);

            AvatarGlow = new CCSprite("images/Log/AvatarGlow");
            AvatarGlow.Position = AvatarButton.Position;
            AvatarGlow.ZOrder = AvatarButton.ZOrder - 1;
            AvatarGlow.Color = ActivePlayer.GetColor();
            AvatarGlow.Scale = 0.8f;
            AddChild(AvatarGlow, 0);

            AvatarOutline1 = new CCSprite("images/HDGraphic/avatar-element-1.png");
            AvatarOutline1.Color = ActivePlayer.GetColor();
            AvatarOutline1.Position = AvatarButton.Position;
            AvatarOutline1.Scale = 0.5f;
            // The avatar button has z-order 5, so the outlines land at 4 and 3, beneath it. Each
            // turns once every 5 seconds, and the two spin in opposite directions.
            AddChild(AvatarOutline1, AvatarButton.ZOrder - 1);
            CCRotateBy rotateBy1 = new CCRotateBy(5, 360);
            AvatarOutline1.RepeatForever(rotateBy1);

            AvatarOutline2 = new CCSprite("images/HDGraphic/avatar-element-2.png");
            AvatarOutline2.Color = ActivePlayer.GetColor();
            AvatarOutline2.Position = AvatarButton.Position;
            AvatarOutline2.Scale = 0.5f;
            AddChild(AvatarOutline2, AvatarButton.ZOrder - 2);
            CCRotateBy rotateBy2 = new CCRotateBy(5, -360);
            AvatarOutline2.RepeatForever(rotateBy2);

            PlayerNameLabel = LabelCreator.CreateLabel(ActivePlayer.Name, "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Center);
            PlayerNameLabel.PositionX = AvatarButton.PositionX;
            // The name label is centered 130 units below the avatar, and the rank node sits 138 to
            // the right and 90 below.
            PlayerNameLabel.PositionY = (AvatarButton.PositionY - 130);
            AddChild(PlayerNameLabel, 0);
                    
            PlayerRankNode = new PlayerRank(ActivePlayer);
            PlayerRankNode.Position = new CCPoint(AvatarButton.PositionX + 138, AvatarButton.PositionY - 90);
            AddChild(PlayerRankNode, 0);

            FreeFlightButton = FancyButton.FancyButtonFactory(FancyButtonType.Wide, FancyButtonVisual.Text, AppResources.FreeRide.ToUpper(), 1f);
            FreeFlightButton.Position = new CCPoint(VisibleBoundsWorldspace.MidX - 250, VisibleBoundsWorldspace.MinY + 100);
            AddChild(FreeFlightButton, 0);
            FreeFlightButton.Click_ended += FreeflightButtonClickedEventHandler;


            GameButton = FancyButton.FancyButtonFactory(FancyButtonType.Wide, FancyButtonVisual.Text, AppResources.Game.ToUpper(), 1f);
            GameButton.Position = new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MinY + 100);
            AddChild(GameButton, 0);
            GameButton.Click_ended += GameButtonClickedEventHandler;


            MultiPlayerButton = FancyButton.FancyButtonFactory(FancyButtonType.Wide, FancyButtonVisual.Text, AppResources.Multiplayer.ToUpper(), 1f);
            MultiPlayerButton.Position = new CCPoint(VisibleBoundsWorldspace.MidX + 250, VisibleBoundsWorldspace.MinY + 100);
            AddChild(MultiPlayerButton, 0);
            MultiPlayerButton.Click_ended += MultiplayerButtonClickedEventHandler;

            // Free ride and multiplayer are hidden unless the academy is completed or a dev
            // password is set. The next check can bring back multiplayer alone. For example,
            // academy incomplete, no dev password and share control unlocked gives a hidden free
            // ride but a visible multiplayer.
            if (!GlobalVariables.CurrentPlayer.AcademyCompleted && !GlobalVariables.CurrentPlayer.DevPasswordSet)
            {
                FreeFlightButton.Disable();
                FreeFlightButton.Visible = false;
                MultiPlayerButton.Disable();
                MultiPlayerButton.Visible = false;
            }

            if(GlobalVariables.CurrentPlayer.ShareControlUnlocked)
            {
                MultiPlayerButton.Enable();
                MultiPlayerButton.Visible = true;
            }

        }

        void InfoButtonClickedEventHandler(object sender, EventArgs e)
        {
            // The info overlay is added as a child of this layer at z-order 100, above the menu
            // buttons.
            AddChild(new InfoLayer(), 100);
        }

        void AddDroneButtonClickedEventHandler(object sender, EventArgs e)
        {
            // Pulsing may have left the button anywhere up to scale 1.2, so it is reset to 1. If
            // the drone is still disconnected, the one-second schedule finds no running actions
            // and starts pulsing again.
            AddDroneButton.StopAllActions();
            AddDroneButton.Scale = 1f;

            AddChild(new DroneConnectTable(),1000);
        }

        void SettingsClickedEventHandler(object sender, EventArgs e)
        {
            GlobalVariables.ControlScreenLayer.AddLazyAssets();

            // The settings overlay goes in at z-order 1000, above the info overlay's 100.
            AddChild(new SettingsLayer(true),1000);
        }

        void GameButtonClickedEventHandler(object sender, EventArgs e)
        {
       
            // A dev password or one fixed player name skips every check. Everyone else needs a
            // connected drone before the game chooser opens.
            if (GlobalVariables.CurrentPlayer.DevPasswordSet || GlobalVariables.CurrentPlayer.Name.Equals("apptest8"))
            {
                ReplaceLayer(new ChooseSinglePlayerGameLayer());
                return;
            }
            else
            {
                if (!App.BluetoothLE.Connected)
                {
                    // Each blocked action both speaks the message and shows it uppercased on
                    // screen.
                    Speaker.speak(AppResources.ConnectDrone);
                    MessageIndicator.GenerateMessageIndicator(AppResources.ConnectDrone.ToUpper(), 1);
                    return;
                }                       

                ReplaceLayer(new ChooseSinglePlayerGameLayer());
            }
        }

        void AvatarClickedEventHandler(object sender, EventArgs e)
        {
            ReplaceLayer(new EditPlayerLayer());
        }

        void MultiplayerButtonClickedEventHandler(object sender, EventArgs e)
        {
            // The ad hoc Wi‑Fi query runs before the bypass check, so the platform service is
            // called on every tap.
            NetworkStatus status;
            bool adhoc = DependencyService.Get<ICheckNetworkConnection>().IsAdHocWiFiNetworkAvailable(out status);

            if (GlobalVariables.CurrentPlayer.DevPasswordSet || GlobalVariables.CurrentPlayer.Name.Equals("apptest8"))
            {
                ReplaceLayer(new ChooseModeLayer());
                return;
            }

            // Multiplayer is refused only when the academy is incomplete and share control is also
            // locked, which matches the visibility rules in AddButtons. After that a Wi‑Fi check
            // follows, but no Bluetooth check.
            if (!GlobalVariables.CurrentPlayer.AcademyCompleted && !GlobalVariables.CurrentPlayer.ShareControlUnlocked)
            {
                Speaker.speak(AppResources.FinishAcademy);
                MessageIndicator.GenerateMessageIndicator(AppResources.FinishAcademy.ToUpper(), 1);
                return;
            }

            if (!adhoc)
            {
                Speaker.speak(AppResources.TurnOnWifi);
                MessageIndicator.GenerateMessageIndicator(AppResources.TurnOnWifi.ToUpper(), 1);
                return;
            }

            ReplaceLayer(new ChooseModeLayer());
        }

        void FreeflightButtonClickedEventHandler(object sender, EventArgs e)
        {
            if (GlobalVariables.CurrentPlayer.DevPasswordSet || GlobalVariables.CurrentPlayer.Name.Equals("apptest8"))
            {
                ReplaceLayer(new ChooseFreerideLayer());
                return;
            }
            else
            {
                // Unlike multiplayer, share control does not unlock free ride; it needs both
                // academy completion and a connected drone.
                if (!GlobalVariables.CurrentPlayer.AcademyCompleted)
                {
                    Speaker.speak(AppResources.FinishAcademy);
                    MessageIndicator.GenerateMessageIndicator(AppResources.FinishAcademy.ToUpper(), 1);
                    return;
                }

                if (!App.BluetoothLE.Connected)
                {
                    Speaker.speak(AppResources.ConnectDrone);
                    MessageIndicator.GenerateMessageIndicator(AppResources.ConnectDrone.ToUpper(), 1);
                    return;
                }

                ReplaceLayer(new ChooseFreerideLayer());
            }
        }

        /// <summary>
        /// The builders must run before StartScheduling, whose callbacks dereference the buttons
        /// and labels. The privacy overlay is added once, 0.1 s later, at the top z-order so it
        /// covers the menu.
        /// </summary>
        protected override void AddedToScene()
        {
            base.AddedToScene();

            if (!GlobalVariables.CurrentPlayer.BackgroundMusic)
                GlobalVariables.AudioEngine.SuspendBackgroundMusic();

            AddAsset();
            AddButtons();
            StartScheduling();

            // This repeats every 0.1 s for the lifetime of the layer. It stops only when the layer
            // is removed with cleanup in ReplaceLayer.
            this.Schedule(ScheduleCheckFirmwareVersion, 0.1f);

            AppAnalytics.SetScreenName();

            // GDPR Acceptance
            this.ScheduleOnce((delta) =>
            {
                if (!GlobalVariables.CurrentPlayer.PrivacyAccepted)
                {
                    AddChild(new PrivacyPolicyLayer(), int.MaxValue);
                }

            }, 0.1f);
        }

        /// <summary>
        /// The check is skipped whenever a dev password is set, and each branch that shows the
        /// upgrade overlay also speaks and displays a message. The branches are tried in order, so
        /// a version between 1 and 111 wins over a checksum mismatch.
        /// </summary>
        void ScheduleCheckFirmwareVersion(float delta)
        {
            if (!GlobalVariables.CurrentPlayer.DevPasswordSet)
            {
                // This catches a connected drone reporting a version above 0 but below 112.
                // Version 0 falls through to the counting branch instead.
                if (App.BluetoothLE.Connected && App.BLEMessage.MwGui.FirmwareVersion > 0 && App.BLEMessage.MwGui.FirmwareVersion < 112)
                {
                    AddChild(new UpgradeFirmwareLayer(true), int.MaxValue);
                    MessageIndicator.GenerateMessageIndicator(AppResources.UpdateFirmware.ToUpper(), 1);
                    Speaker.speak(AppResources.UpdateFirmware);
                    return;
                }
                else if (App.BluetoothLE.Connected && App.BLEMessage.MwGui.FirmwareCheckSum != GlobalVariables.DroneFirmwareCheckSum && App.BLEMessage.MwGui.FirmwareCheckSum != -1)
                {
                    AddChild(new UpgradeFirmwareLayer(true), int.MaxValue);
                    MessageIndicator.GenerateMessageIndicator("flash damaged".ToUpper(), 1);
                    Speaker.speak("flash damaged");
                    return;
                }
                else if (App.BluetoothLE.Connected && App.BLEMessage.MwGui.FirmwareVersion == 0)
                {
                    // This waits for ten version-0 ticks before acting. For example, a drone
                    // connected with version 0 for ten consecutive ticks shows the overlay after
                    // about one second.
                    FWCounter ++;
                    if(FWCounter == 10)
                    {
                        FWCounter = 0;
                        AddChild(new UpgradeFirmwareLayer(true), int.MaxValue);
                        MessageIndicator.GenerateMessageIndicator(AppResources.UpdateFirmware.ToUpper(), 1);
                        Speaker.speak(AppResources.UpdateFirmware);
                        return;
                    }
                }

                if (App.BLEMessage.MwGui.FirmwareVersion == 0)
                {
                    // The query with 179 is sent on every tick while the version is 0, whether or
                    // not the drone is connected.
                    App.BLEMessage.MSPquery(179);
                }
            }
        }

        public void PopIn()
        {

        }

        public void PopOut()
        {

        }

        /// <summary>
        /// Each call returns a fresh one-second cycle: 0.5 s up to scale 1.2, then 0.5 s back to 1.
        /// Callers wrap it in RepeatForever.
        /// </summary>
        CCFiniteTimeAction GeneratePulsateEffect()
        {
            CCScaleTo scaleTo1 = new CCScaleTo(0.5f, 1.2f);
            CCScaleTo scaleTo2 = new CCScaleTo(0.5f, 1f);
            CCSequence seq = new CCSequence(scaleTo1, scaleTo2);
            return seq;
        }

        /// <summary>
        /// The 0.5 s callback moves the drone art and syncs the pairing button's enabled state. The
        /// 1 s callback refreshes the status labels and starts or stops button pulsing.
        /// </summary>
        void StartScheduling()
        {
            this.Schedule((t) =>
            {
                if (App.BluetoothLE.Connected)
                {
                    // A drone near the bottom edge (Y below MinY + 10) counts as not yet raised.
                    // Once the move starts, Y leaves that band, so later ticks add no second move.
                    // The same eased action is added to all three sprites so they travel together.
                    if (DroneImageEffect.PositionY < this.VisibleBoundsWorldspace.MinY + 10)
                    {
                        CCMoveTo move = new CCMoveTo(1f, VisibleBoundsWorldspace.Center);
                        CCEaseExponentialOut ease = new CCEaseExponentialOut(move);
                        DroneImageEffect.AddAction(ease);
                        PlatformGlowEffect.AddAction(ease);
                        DroneSideEffect.AddAction(ease);
                        GlobalVariables.AudioEngine.PlaySound("DroneSound.mp3");
                    }
                }

                if (!App.BluetoothLE.Connected)
                {
                    // The drone art is lowered only if it is near or above the center, using a
                    // plain linear move with no easing.
                    if (DroneImageEffect.PositionY > this.VisibleBoundsWorldspace.MidY - 10)
                    {
                        CCMoveTo move = new CCMoveTo(1f, new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MinY));
                        DroneImageEffect.AddAction(move);
                        PlatformGlowEffect.AddAction(move);
                        DroneSideEffect.AddAction(move);
                        GlobalVariables.AudioEngine.PlaySound("DroneSound.mp3");
                    }
                }

                if (ConnectionLostIndicator.IsActive)
                    AddDroneButton.Disable();
                else
                    AddDroneButton.Enable();
            }, 0.5f);

            this.Schedule((t) =>
            {
                if (App.BluetoothLE.IsOn)
                    BLEStatusLabel.Text = AppResources.On.ToUpper();
                else
                    BLEStatusLabel.Text = AppResources.Off.ToUpper();

                // The SSID label is re-read from the platform service every second.
                WifiNameLabel.Text = DependencyService.Get<ICheckNetworkConnection>().GetSSID();

                // Pulsing starts only when no action is running, which keeps animations from
                // stacking on the button.
                if (!App.BluetoothLE.Connected && AddDroneButton.NumberOfRunningActions == 0)
                {
                    AddDroneButton.RepeatForever(GeneratePulsateEffect());
                }
                else if (App.BluetoothLE.Connected)
                {
                    AddDroneButton.StopAllActions();
                    AddDroneButton.Scale = 1f;
                }

                // The game button pulses while a connected player without a dev password still has
                // the academy ahead. It stops when the academy is done or the drone disconnects.
                // With a dev password set and the drone connected, neither branch runs, and the
                // button keeps its current state.
                if(GlobalVariables.CurrentPlayer.AcademyCompleted == false && !GlobalVariables.CurrentPlayer.DevPasswordSet && App.BluetoothLE.Connected && GameButton.NumberOfRunningActions == 0)
                {
                    GameButton.RepeatForever(GeneratePulsateEffect());
                }
                else if((GlobalVariables.CurrentPlayer.AcademyCompleted == true || !App.BluetoothLE.Connected))
                {
                    GameButton.StopAllActions();
                    GameButton.Scale = 1f;
                }
            }, 1f);
        }
        #endregion

        void ReplaceLayer(CCLayer newLayer)
        {
            // The layer is removed with cleanup, which stops its schedules and actions, and then
            // disposed. Callers return straight after this call because the layer's nodes are no
            // longer usable.
            RemoveFromParent(true);
            Dispose();
            GlobalVariables.ControlScreenLayer.AddLazyAssets();
            // The new layer is added to the shared scene rather than to this layer's former
            // parent.
            GlobalVariables.ControlCocosSharpScene.AddChild(newLayer, 0);
        }

        /// <summary>
        /// This undoes the hiding done in AddButtons for both buttons. It needs AddButtons to have
        /// run first, or the fields are still null.
        /// </summary>
        public void EnableGameButtons()
        {
            FreeFlightButton.Visible = true;
            FreeFlightButton.Enable();
            MultiPlayerButton.Visible = true;
            MultiPlayerButton.Enable();
        }

        /// <summary>
        /// This re-shows multiplayer alone, matching the share-control case in AddButtons.
        /// </summary>
        public void EnableMultiplayerButton()
        {
            MultiPlayerButton.Visible = true;
            MultiPlayerButton.Enable();
        }
    }

}

/*
 * Shows a firmware update screen for the drone over Bluetooth LE. When added, it pauses its parent
 * and builds its labels and buttons, then polls every second to refresh the shown version, allow
 * leaving, and swap Upgrade for Done once the drone reports version 112 with the expected
 * checksum. Pressing Upgrade creates and registers a Bootloader and starts it if allowed. A 0.1 s
 * poll then mirrors the bootloader's status and progress until it stops. Both exit buttons stop
 * and dispose the bootloader, and PopOut undoes the pause.
 */
using System;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo {
    public class UpgradeFirmwareLayer : CCLayer, IGameLayerInterface {
        MovingBackground BackgroundSprite;
        FancyButton BackspaceButton;
        FancyButton UpgradeButton;
        FancyButton DoneButton;
        CCLabel UpgradeFirmwareLabel;
        CCLabel StatusLabel;
        CCLabel ProgressLabel;
        PercentageProgressBar ProgressBar;
        CCLabel CurrentFirmwareLabel;
        CCLabel NewFirmwareLabel;
        /// <summary>
        /// Null until the first Upgrade press; each press replaces it, and the exit handler stops
        /// and disposes it.
        /// </summary>
        Bootloader FirmwareBootloader = null;
        CCLabel AboutLabel;
        public UpgradeFirmwareLayer(bool forcedUpdate = false) {
            ForcedUpdate = forcedUpdate;
        }

        bool ForcedUpdate; //firmwareUpdate forced at startup

        protected override void AddedToScene() {
            base.AddedToScene();

            AddAssets();
            AddButtons();
            // The parent and all its listeners stay paused until PopOut resumes them, so input and
            // actions under it stop while this layer is shown.
            Parent.Pause();
            Parent.PauseListeners(true);
            // Keeps polling once a second for as long as the layer exists.
            Schedule(ScheduleFirmwareCheck, 1f);
        }

        private void AddAssets() {
            //background
            BackgroundSprite = new MovingBackground();
            BackgroundSprite.Position = VisibleBoundsWorldspace.Center;
            AddChild(BackgroundSprite);

            //title         
            UpgradeFirmwareLabel = LabelCreator.CreateLabel(AppResources.DroneFirmwareUpdate.ToUpper(),
                                                            "fonts/Montserrat-SemiBold.ttf",
                                                            30,
                                                            CCTextAlignment.Center);
            UpgradeFirmwareLabel.Position = new CCPoint(VisibleBoundsWorldspace.MidX,
                                                        VisibleBoundsWorldspace.MaxY - 75);
            AddChild(UpgradeFirmwareLabel);

            // Left edge shared by the text rows, 300 units left of centre.
            float leftMargin = VisibleBoundsWorldspace.MidX - 300;

            //about firmware label
            AboutLabel = LabelCreator.CreateLabel(AppResources.DroneFirmwareUpdateAbout.Replace("\\n", "\n").ToUpper(),
                                                  "fonts/Montserrat-SemiBold.ttf",
                                                  20,
                                                  CCTextAlignment.Left);
            AboutLabel.AnchorPoint = new CCPoint(0, 0);
            AboutLabel.Position = new CCPoint(leftMargin,
                                                 VisibleBoundsWorldspace.MaxY - 225);
            AddChild(AboutLabel);

            //status label
            StatusLabel = LabelCreator.CreateLabel(AppResources.Status.ToUpper(),
                                                   "fonts/Montserrat-SemiBold.ttf",
                                                   20,
                                                   CCTextAlignment.Center);
            StatusLabel.AnchorPoint = new CCPoint(0, 0.5f);
            StatusLabel.Position = new CCPoint(leftMargin,
                                               VisibleBoundsWorldspace.MaxY - 300);
            AddChild(StatusLabel);

            //progress label
            ProgressLabel = LabelCreator.CreateLabel(AppResources.Progress.ToUpper(),
                                                     "fonts/Montserrat-SemiBold.ttf",
                                                     20,
                                                     CCTextAlignment.Center);
            ProgressLabel.AnchorPoint = new CCPoint(0, 0.5f);
            ProgressLabel.Position = new CCPoint(leftMargin,
                                                 VisibleBoundsWorldspace.MaxY - 375);
            AddChild(ProgressLabel);

            //progress bar
            ProgressBar = new PercentageProgressBar("images/APKA DATA/PROGRESS BAR/progress_bar.png",
                                                    "images/APKA DATA/PROGRESS BAR/progress_bar_background.png");
            // The bar sits on the progress label's row, 150 right of centre.
            ProgressBar.Position = new CCPoint(VisibleBoundsWorldspace.MidX + 150,
                                               ProgressLabel.PositionY);
            AddChild(ProgressBar);

            //current firmware label           
            CurrentFirmwareLabel = LabelCreator.CreateLabel(AppResources.ActualFirmwareVersion.ToUpper() + " " + Helpers.GetVersion(App.BLEMessage.MwGui.FirmwareVersion),
                                                            "fonts/Montserrat-SemiBold.ttf",
                                                            20,
                                                            CCTextAlignment.Center);
            CurrentFirmwareLabel.AnchorPoint = new CCPoint(0, 0.5f);
            CurrentFirmwareLabel.Position = new CCPoint(leftMargin,
                                                        VisibleBoundsWorldspace.MaxY - 450);
            AddChild(CurrentFirmwareLabel);

            //new firmware label            
            NewFirmwareLabel = LabelCreator.CreateLabel(AppResources.NewFirmwareVersion.ToUpper() + " " + Helpers.GetVersion(112),
                                                        "fonts/Montserrat-SemiBold.ttf",
                                                        20,
                                                        CCTextAlignment.Center);
            NewFirmwareLabel.AnchorPoint = new CCPoint(0, 0.5f);
            NewFirmwareLabel.Position = new CCPoint(leftMargin,
                                                    VisibleBoundsWorldspace.MaxY - 500);
            AddChild(NewFirmwareLabel);

            // Query 179 is sent once on opening. ScheduleFirmwareCheck resends it while the
            // reported version is below 112 or zero, and the progress poll sends it a second after
            // bootloading ends.
            App.BLEMessage.MSPquery(179);
        }

        private void AddButtons() {
            //backspace
            BackspaceButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle,
                                                             FancyButtonVisual.Icon,
                                                             "images/APKA DATA/BUTTON ICONS/exit");
            BackspaceButton.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 45,
                                                   VisibleBoundsWorldspace.MaxY - 55);
            BackspaceButton.Click_ended += HandleBackspaceClick;
            AddChild(BackspaceButton);
            // During a forced update the exit stays disabled until ScheduleFirmwareCheck sees
            // version 112 with the matching checksum, or sees the drone disconnected.
            if (ForcedUpdate) {
                BackspaceButton.Disable();
            }

            //upgrade
            UpgradeButton = FancyButton.FancyButtonFactory(FancyButtonType.Wide,
                                                           FancyButtonVisual.Text,
                                                           AppResources.Update.ToUpper());
            UpgradeButton.Position = new CCPoint(VisibleBoundsWorldspace.MidX,
                                                 VisibleBoundsWorldspace.MinY + 75);
            UpgradeButton.Click_ended += HandleUpgradeClick;
            AddChild(UpgradeButton);

            //done
            DoneButton = FancyButton.FancyButtonFactory(FancyButtonType.Wide,
                                                        FancyButtonVisual.Text,
                                                        AppResources.Done.ToUpper());
            // Done shares Upgrade's position and stays hidden and disabled until
            // ScheduleFirmwareCheck swaps them. Its click leaves through the same handler as the
            // exit button.
            DoneButton.Position = new CCPoint(VisibleBoundsWorldspace.MidX,
                                                 VisibleBoundsWorldspace.MinY + 75);
            DoneButton.Click_ended += HandleBackspaceClick;
            AddChild(DoneButton);
            DoneButton.Visible = false;
            DoneButton.Disable();
        }

        void HandleBackspaceClick(object sender, EventArgs e) {
            // A running bootloader is stopped before being unregistered from App.BluetoothLE and
            // disposed; when none exists, only the registration is cleared.
            if (FirmwareBootloader != null) {
                FirmwareBootloader.StopBootloading();
                App.BluetoothLE.Bootloader = null;
                FirmwareBootloader.Dispose();
            }
            else {
                App.BluetoothLE.Bootloader = null;
            }
            
            PopOut();
        }

        void HandleUpgradeClick(object sender, EventArgs e) {
            // Only ScheduleProgressBarsUpdate re-enables Upgrade, once it finds bootloading no
            // longer in progress. That poll is scheduled in every branch below.
            UpgradeButton.Disable();
            BackspaceButton.Disable();

            // A bootloader from an earlier press is disposed before the new one replaces it.
            if (FirmwareBootloader != null) {
                FirmwareBootloader.Dispose();
                FirmwareBootloader = null;
            }

            FirmwareBootloader = new Bootloader();
            App.BluetoothLE.Bootloader = FirmwareBootloader;

            // Bootloading starts when the drone is connected and either reports 112 or lower or
            // DevPasswordSet is true. For example, version 113 without DevPasswordSet gets the
            // up-to-date message, and with it, bootloading starts.
            if (App.BluetoothLE.Connected == true && 
                ((App.BLEMessage.MwGui.FirmwareVersion <= 112 && !GlobalVariables.CurrentPlayer.DevPasswordSet) || 
                GlobalVariables.CurrentPlayer.DevPasswordSet)) {
                FirmwareBootloader.StartBootloading();
            }
            else if (App.BluetoothLE.Connected == false) {
                MessageIndicator.GenerateMessageIndicator(AppResources.ConnectDrone.ToUpper(), 1f);
                Speaker.speak(AppResources.ConnectDrone);
            }
            else if (App.BLEMessage.MwGui.FirmwareVersion > 112) {
                Speaker.speak(AppResources.AlreadyUpToDate);
                MessageIndicator.GenerateMessageIndicator(AppResources.AlreadyUpToDate.ToUpper(), 1f);
            }

            Schedule(ScheduleProgressBarsUpdate, 0.1f);
        }

        void ScheduleProgressBarsUpdate(float delta) {
            // Progress is the mean of the writing and verification percentages, so 100% written
            // and 40% verified shows 70%.
            if (FirmwareBootloader.BootloadingInProgress == true) {                         
                StatusLabel.Text = (AppResources.Status.ToUpper() + " " + FirmwareBootloader.BootloadingStatus);
                ProgressBar.Percentage = ((FirmwareBootloader.WritingPercentage + FirmwareBootloader.VerificationPercentage) / 2.0f);
            }
            else {               
                StatusLabel.Text = (AppResources.Status + " " + FirmwareBootloader.BootloadingStatus);
                // Once bootloading stops, whatever its status, Upgrade comes back and the exit
                // returns unless the update is forced.
                UpgradeButton.Enable();
                if (ForcedUpdate == false) {
                    BackspaceButton.Enable();
                }
                // Query 179 is resent a second later, and this poll then unschedules itself.
                ScheduleOnce((d) =>
                {
                    App.BLEMessage.MSPquery(179);
                }, 1f);

                Unschedule(ScheduleProgressBarsUpdate);
            }
        }

        void ScheduleFirmwareCheck(float delta) { //co sekunde odpytywanie o firmware                            
            CurrentFirmwareLabel.Text = (AppResources.ActualFirmwareVersion.ToUpper() + " " + Helpers.GetVersion(App.BLEMessage.MwGui.FirmwareVersion));
            // Exit is allowed when a forced update has reached version 112 with the checksum in
            // GlobalVariables, or whenever the drone is disconnected; nothing here disables it
            // again.
            if ((ForcedUpdate == true && 112 == App.BLEMessage.MwGui.FirmwareVersion && GlobalVariables.DroneFirmwareCheckSum == App.BLEMessage.MwGui.FirmwareCheckSum) || App.BluetoothLE.Connected == false) {
                BackspaceButton.Enable();
            }
            // The null-conditional makes this false before the first Upgrade press. After a
            // bootload reporting OK, Upgrade is hidden and Done is shown once the version and
            // checksum match.
            if (FirmwareBootloader?.BootloadingStatus == BootloadingResult.OK && 
                112 == App.BLEMessage.MwGui.FirmwareVersion && 
                GlobalVariables.DroneFirmwareCheckSum == App.BLEMessage.MwGui.FirmwareCheckSum) {
                UpgradeButton.Disable();
                UpgradeButton.Visible = false;
                DoneButton.Enable();
                DoneButton.Visible = true;
            }

            // Resends the query every second while the version is below 112 or zero.
            if (App.BLEMessage.MwGui.FirmwareVersion < 112 || App.BLEMessage.MwGui.FirmwareVersion == 0) {
                App.BLEMessage.MSPquery(179);
            }
        }

        public void PopIn() {
        }

        public void PopOut() {
            // Resumes the parent paused in AddedToScene before RemoveFromParent detaches this
            // layer from it, then removes the layer with cleanup and disposes it.
            Parent.Resume();
            Parent.ResumeListeners(true);
            RemoveFromParent(true);
            Dispose();
        }

        public void Reset() {

        }
    }
}

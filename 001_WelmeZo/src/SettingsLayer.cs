/*
 * Builds a full-screen, scrollable settings overlay on top of its parent layer. It reads each
 * control's starting state from GlobalVariables.CurrentPlayer and writes every change straight
 * back there, and some changes are also sent through App.BLEMessage or the audio engine. When the
 * layer is added to a scene, AddedToScene builds three sections of rows from top to bottom, each
 * section starting below the previous one through the shared LastDroneSettingsItemY cursor. It
 * then hooks touch-drag scrolling, applies the stored control mode and pauses the parent. The
 * difficulty radio buttons apply preset values and lock or unlock the manual controls, and only
 * the Pro mode unlocks the sliders. Leaving through the exit button saves data, resumes the parent
 * and disposes the layer.
 */
using System;
using System.Collections.Generic;
using CocosSharp;
using Math = System.Math;

namespace WelmeZo
{
    /// <summary>
    /// Every control is kept in a field so that the mode handlers and reset logic can enable,
    /// disable and reposition controls that were built by a different section method.
    /// </summary>
    public class SettingsLayer : CCLayer, IGameLayerInterface
    {
        #region Variable declarations
        /// <summary>
        /// The exit button is deliberately not added to ScrollItemsList, so it stays pinned at the
        /// top-left corner while the rows scroll beneath it.
        /// </summary>
        private Button BackspaceButton;
        private SwitchButton AutoAltitudeButton;
        private CCLabel AutoAltitudeLabel;
        private FancyButton AutoAltitudeInfoButton;
        private Button CalibrationButton;
        private CCLabel CalibrationLabel;
        private FancyButton CalibrationInfoButton;
        private Button BarometerCalibrationButton;
        private CCLabel BarometerCalibrationLabel;
        private SwitchButton HeadFreeModeButton;
        private CCLabel HeadFreeModeLabel;
        private FancyButton HeadFreeModeInfoButton;
        private Button DebugButton;
        private SwitchButton BackgroundMusicButton;
        private CCLabel BackgroundMusicLabel;
        private SwitchButton SoundEffectsButton;
        private CCLabel SoundEffectsLabel;
        private FancyButton LanguageButton;
        private CCLabel LanguageLabel;
        private SliderControl TiltSensitivitySliderControl;
        private CCLabel TiltSensitivityLabel;
        private SliderControl TiltMaxSliderControl;
        private CCLabel TiltMaxLabel;
        private SliderControl MaxThrottleSliderControl;
        private CCLabel MaxThrottleLabel;
        private Button ResetToDefaultsButton;
        private CCLabel ResetToDefaultsLabel;
        private CCDrawNode BackgroundDrawNode;
        private CCDrawNode LinesDrawNode;
        private CCLabel SettingsLabel;
        private CCLabel DroneSettingsLabel;
        private CCLabel ARSettingsLabel;
        private CCLabel ControlSettingsLabel;
        /// <summary>
        /// This is the track drawn behind the three difficulty radio buttons. SetPlayerSettingsType
        /// tints it grey when the difficulty cannot be changed.
        /// </summary>
        private PlayerColorSprite RadioButtonLine;
        private RadioButton EasyButton;
        private RadioButton MediumButton;
        private RadioButton AdvancedButton;
        private CCLabel CrashDetectionLabel;
        private SwitchButton CrashDetectionButton;
        private CCLabel RedHSVLabel;
        private SwitchButton RedHSVButton;
        private CCLabel AutoDetectBumperColorLabel;
        private SwitchButton AutoDetectBumperColorButton;
        /// <summary>
        /// Holds every node that moves together when the user drags. The dark background, the exit
        /// button and the developer switches are left out, so they stay fixed on screen.
        /// </summary>
        private List<CCNode> ScrollItemsList;

        /// <summary>
        /// Sets the vertical spacing both between rows and between separator lines. Each row's
        /// centre sits LineHeight / 2 = 38 units below the separator line above it.
        /// </summary>
        private float LineHeight = 76f;

        /// <summary>
        /// These are the lower and upper bounds handed to the tilt sensitivity slider. The pairs
        /// below do the same for maximum tilt and maximum throttle.
        /// </summary>
        private float TiltSensitivityMin = 0.5f;
        private float TiltSensitivityMax = 1.2f;

        private float TiltMin = 30f;
        private float TiltMax = 63f;

        /// <summary>
        /// Declared max-first, but passed to SliderControl min-first, so the throttle slider spans
        /// 140 to 255.
        /// </summary>
        private float ThrottleMax = 255f;
        private float ThrottleMin = 140f;

        /// <summary>
        /// Despite its name, this works as a layout cursor shared by all sections. AddDroneSettings
        /// stores the Y of its last row here. AddDeviceSettings starts 80 below that value and then
        /// overwrites it with its own last row, and AddARSettings starts from the overwritten
        /// value. Calling the section methods in another order would stack the sections on top of
        /// each other.
        /// </summary>
        private float LastDroneSettingsItemY;

        /// <summary>
        /// These two nodes bound scrolling in OnTouchesMoved. FirstItem is the top heading.
        /// LastItem is set by whichever section is built last, which ends up being RedHSVButton.
        /// </summary>
        private CCNode FirstItem;
        private CCNode LastItem;

        /// <summary>
        /// Each control mode has its own minimum start throttle: Easy and Hover use 90, Medium uses
        /// 80 and Pro uses 60. The Pro value is also what a reset to defaults applies.
        /// </summary>
        private const byte EASYMODESTARTTHROTTLE = 90;
        private const byte MEDIUMMODESTARTTHROTTLE = 80;
        private const byte PROMODESTARTTHROTTLE = 60;
        private CCLabel CodeShowLabel;
        private Button CodeShowButton;
        /// <summary>
        /// When true, the layer also pauses GlobalVariables.ControlScreenLayer on entry and resumes
        /// it on exit, in addition to the direct parent.
        /// </summary>
        private bool PauseGamelayer;

        /// <summary>
        /// Counts the ticks of the calibration progress indicator. It runs from 0 up to 10 and is
        /// put back to 0 when the indicator stops.
        /// </summary>
        private int counter;
        #endregion


        /// <summary>
        /// Only stores the flag and creates the list. Everything else waits for AddedToScene,
        /// because pausing needs Parent, which is only set once the layer has been added to a
        /// parent.
        /// </summary>
        public SettingsLayer(bool pauseGamelayer = true)
        {
            PauseGamelayer = pauseGamelayer;
            ScrollItemsList = new List<CCNode>();
        }

        protected override void AddedToScene()
        {
            // The base call runs before anything else so that the layer is fully attached before
            // the controls read VisibleBoundsWorldspace.
            base.AddedToScene();

            // Add assets
            AddAssets();

            //Add buttons
            AddButtons();

            //Add drone settings, device settings, autodetection settings
            AddDroneSettings();
            // Must run after AddDroneSettings, because it positions itself from the
            // LastDroneSettingsItemY value that AddDroneSettings leaves behind.
            AddDeviceSettings();
            // Must run last of the three sections: it reads the cursor left by AddDeviceSettings,
            // and it sets the final LastItem that scrolling is bounded by.
            AddARSettings();

            //Add method for scrolling
            CCEventListenerTouchAllAtOnce listener = new CCEventListenerTouchAllAtOnce();
            // Only move events are handled. Each move carries its own delta, so no begin or end
            // bookkeeping is needed to scroll.
            listener.OnTouchesMoved += OnTouchesMoved;
            AddEventListener(listener);

            //Select current settings type
            SetPlayerSettingsType();

            //Pause Parent layer
            PauseParentLayer();

            //Opencv settings.
            if (Parent is OpenCVLayer)
            {
                // These lines run after SetPlayerSettingsType, because the Easy, Medium and Pro
                // handlers re-enable AutoAltitudeButton. Disabling earlier would be undone for
                // those modes.
                HeadFreeModeButton.Disable();
                AutoAltitudeButton.Disable();
            }
        }

        /// <summary>
        /// This is an interface member with nothing to reset, since all state is rebuilt in
        /// AddedToScene.
        /// </summary>
        public void Reset()
        {
        }

        #region Add Assets

        /// <summary>
        /// Creates the dimming backdrop and the single draw node that holds every separator line.
        /// </summary>
        private void AddAssets()
        {
            BackgroundDrawNode = new CCDrawNode();
            // The rectangle reaches 100 units past the visible maximum on both axes so that it
            // covers the screen edges. An alpha of 200 out of 255 darkens the layer below without
            // hiding it fully.
            CCRect screenSpaceRect = new CCRect(0, 0, VisibleBoundsWorldspace.MaxX + 100, VisibleBoundsWorldspace.MaxY + 100);
            BackgroundDrawNode.DrawRect(screenSpaceRect, new CCColor4B(0, 0, 0, 200));
            // The backdrop is added first, so it draws beneath all later children. It is kept out
            // of ScrollItemsList so that it never moves.
            AddChild(BackgroundDrawNode);

            LinesDrawNode = new CCDrawNode();
            AddChild(LinesDrawNode);
            // The lines node does scroll, so all separators drawn into it later move with the
            // rows.
            ScrollItemsList.Add(LinesDrawNode);
        }
        /// <summary>
        /// Draws lineCount horizontal separators into LinesDrawNode, stepping down LineHeight each
        /// time and inset 100 units from each side. For example, startY 1000 with a count of 3
        /// draws lines at 1000, 924 and 848. Repeated calls add to the same node rather than
        /// replacing earlier lines.
        /// </summary>
        private void DrawLines(float startY, int lineCount)
        {
            float lineLeftX = VisibleBoundsWorldspace.MinX + 100;
            float lineRightX = VisibleBoundsWorldspace.MaxX - 100;

            float lineY = startY;

            for(int i = 0; i< lineCount; i++)
            {
                LinesDrawNode.DrawLine(new CCPoint(lineLeftX, lineY - i * LineHeight), new CCPoint(lineRightX, lineY - i * LineHeight), 0.5f, new CCColor4B(65, 66, 71));
            }
        }
        #endregion

        #region Add Buttons
        /// <summary>
        /// Creates the fixed controls: the exit button and two developer switches. None of these
        /// are added to ScrollItemsList.
        /// </summary>
        private void AddButtons()
        {
            BackspaceButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon, "images/APKA DATA/BUTTON ICONS/exit");
            BackspaceButton.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 45, VisibleBoundsWorldspace.MaxY - 55);
            AddChild(BackspaceButton);
            BackspaceButton.Click_ended += HandleBackspaceClick;

            // The debug switch starts in the on position when the control screen's debug layer is
            // currently visible.
            if (GlobalVariables.ControlScreenLayer.dbLayer.Visible == true)
            {
                DebugButton = new SwitchButton(true);
            }
            else
            {
                DebugButton = new SwitchButton(false);
            }

            // The developer switches use absolute coordinates rather than positions relative to
            // VisibleBoundsWorldspace, and they are drawn at half scale.
            DebugButton.Position = new CCPoint(50, 50);
            DebugButton.Scale = 0.5f;
            DebugButton.Click_ended += HandleDebugButtonClick;

            // This switch is only held in a local variable. Its click simply inverts the global
            // TurnOffCalib flag, starting from whatever state it showed when it was built.
            SwitchButton OffCalibBtn = new SwitchButton(GlobalVariables.TurnOffCalib);
            OffCalibBtn.Position = new CCPoint(50, 125);
            OffCalibBtn.Scale = 0.5f;
            OffCalibBtn.Click_ended += (sender, e) =>
            {
                GlobalVariables.TurnOffCalib = !GlobalVariables.TurnOffCalib;
            };

            // Both developer switches are only put on screen when the current player has a
            // developer password set. Their click handlers are attached either way.
            if (GlobalVariables.CurrentPlayer.DevPasswordSet)
            {
                AddChild(DebugButton);
                AddChild(OffCalibBtn);
            }


        }
        #endregion

        #region Add Drone Settings

        /// <summary>
        /// Builds the drone section: eleven rows covering the drone toggles, the control-mode
        /// heading, the difficulty radio buttons, the three sliders, crash detection and reset. It
        /// then records where the last row landed.
        /// </summary>
        private void AddDroneSettings()
        {
            // The heading sits at MaxY - 65. That is the same value OnTouchesMoved uses as the
            // upper bound, so the heading marks the top of the scroll range.
            DroneSettingsLabel = LabelCreator.CreateLabel(Localization.Resx.AppResources.DroneSettings.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Center);
            DroneSettingsLabel.Position = new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MaxY - 65);
            AddChild(DroneSettingsLabel);
            ScrollItemsList.Add(DroneSettingsLabel);

            FirstItem = DroneSettingsLabel;

            // Draws eleven separators, the first one 150 units below the top edge.
            DrawLines(VisibleBoundsWorldspace.MaxY - 150, 11);

            float itemLeftX = VisibleBoundsWorldspace.MinX + 100;
            // Switches and trigger buttons share a right-hand column 175 units in from the right
            // edge. Labels share a left column 100 units in from the left edge.
            float itemRightX = VisibleBoundsWorldspace.MaxX - 175;

            // The first row is centred 38 units below the first separator. Each later row
            // subtracts one LineHeight from this value.
            float itemY = VisibleBoundsWorldspace.MaxY - 150 - LineHeight / 2;

            AutoAltitudeLabel = LabelCreator.CreateLabel(Localization.Resx.AppResources.AutoAltitude.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Left);
            AutoAltitudeLabel.AnchorPoint = new CCPoint(0,0.5f);
            AutoAltitudeLabel.Position = new CCPoint(itemLeftX, itemY);
            AddChild(AutoAltitudeLabel);
            ScrollItemsList.Add(AutoAltitudeLabel);

            // Each switch is created already showing the player's stored value, so the click
            // handlers only need to flip the stored flag.
            AutoAltitudeButton = new SwitchButton(GlobalVariables.CurrentPlayer.Autoaltitude);
            AutoAltitudeButton.Scale = 0.5f;
            AutoAltitudeButton.Position = new CCPoint(itemRightX, itemY);
            AutoAltitudeButton.Click_ended += HandleAutoAtitudeClick;
            AddChild(AutoAltitudeButton);
            ScrollItemsList.Add(AutoAltitudeButton);

            AutoAltitudeInfoButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon, "images/APKA DATA/BUTTON ICONS/info", 1f);
            // The info icon is placed 50 units past the end of the label. Its position therefore
            // depends on the width of the localised label text.
            AutoAltitudeInfoButton.Position = new CCPoint(AutoAltitudeLabel.PositionX + AutoAltitudeLabel.ContentSize.Width + 50, itemY);
            AutoAltitudeInfoButton.Scale = 0.5f;
            AutoAltitudeInfoButton.Click_ended += (object o, EventArgs s) =>
                {
                    // The resource text holds literal backslash-n sequences. These are turned into
                    // real line breaks before the text is shown in the info popup.
                    AddChild(new SettingsInfoLayer(Localization.Resx.AppResources.AutoAltitude.ToUpper(), Localization.Resx.AppResources.AutoAltitudeInfo.Replace("\\n", "\n").ToUpper()));
                };
            AddChild(AutoAltitudeInfoButton);
            ScrollItemsList.Add(AutoAltitudeInfoButton);

            itemY -= LineHeight;

            CalibrationLabel = LabelCreator.CreateLabel(Localization.Resx.AppResources.Calibration.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Left);
            CalibrationLabel.AnchorPoint = new CCPoint(0,0.5f);
            CalibrationLabel.Position = new CCPoint(itemLeftX, itemY);
            AddChild(CalibrationLabel);
            ScrollItemsList.Add(CalibrationLabel);

            // An empty-text circle button works purely as a tap target. Tapping it starts
            // accelerometer calibration.
            CalibrationButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Text, "");
            CalibrationButton.Position = new CCPoint(itemRightX, itemY);
            CalibrationButton.Scale = 0.5f;
            CalibrationButton.Click_ended += CalibrationButtonClickEnded;
            AddChild(CalibrationButton);
            ScrollItemsList.Add(CalibrationButton);

            CalibrationInfoButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon, "images/APKA DATA/BUTTON ICONS/info", 1f);
            // AutoAltitudeLabel.PositionX is used as the base X here, which works because every
            // left-column label shares itemLeftX. The width still comes from this row's own label.
            CalibrationInfoButton.Position = new CCPoint(AutoAltitudeLabel.PositionX + CalibrationLabel.ContentSize.Width + 50, itemY);
            CalibrationInfoButton.Scale = 0.5f;
            CalibrationInfoButton.Click_ended += (object o, EventArgs s) =>
                {
                    AddChild(new SettingsInfoLayer(Localization.Resx.AppResources.Calibration.ToUpper(), Localization.Resx.AppResources.CalibrationInfo.Replace("\\n", "\n").ToUpper()));
                };
            AddChild(CalibrationInfoButton);
            ScrollItemsList.Add(CalibrationInfoButton);

            itemY -= LineHeight;

            BarometerCalibrationLabel = LabelCreator.CreateLabel(Localization.Resx.AppResources.BarometerCalibration.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Left);
            BarometerCalibrationLabel.AnchorPoint = new CCPoint(0,0.5f);
            BarometerCalibrationLabel.Position = new CCPoint(itemLeftX, itemY);
            AddChild(BarometerCalibrationLabel);
            ScrollItemsList.Add(BarometerCalibrationLabel);

            BarometerCalibrationButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Text, "");
            BarometerCalibrationButton.Position = new CCPoint(itemRightX, itemY);
            BarometerCalibrationButton.Scale = 0.5f;
            // The barometer calibration layer is added with z-order 1000, so it draws above all
            // the settings rows.
            BarometerCalibrationButton.Click_ended += (sender, e) => { AddChild(new BarometerCalibrationLayer(false), 1000); };
            AddChild(BarometerCalibrationButton);
            ScrollItemsList.Add(BarometerCalibrationButton);

            itemY -= LineHeight;

            HeadFreeModeLabel = LabelCreator.CreateLabel(Localization.Resx.AppResources.HeadFreeMode.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Left);
            HeadFreeModeLabel.AnchorPoint = new CCPoint(0,0.5f);
            HeadFreeModeLabel.Position = new CCPoint(itemLeftX, itemY);
            AddChild(HeadFreeModeLabel);
            ScrollItemsList.Add(HeadFreeModeLabel);

            HeadFreeModeButton = new SwitchButton(GlobalVariables.CurrentPlayer.HeadfreeMode);
            HeadFreeModeButton.Position = new CCPoint(itemRightX, itemY);
            HeadFreeModeButton.Scale = 0.5f;
            HeadFreeModeButton.Click_ended += HeadfreeButtonClickEnded;
            AddChild(HeadFreeModeButton);
            ScrollItemsList.Add(HeadFreeModeButton);

            HeadFreeModeInfoButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon, "images/APKA DATA/BUTTON ICONS/info", 1f);
            HeadFreeModeInfoButton.Position = new CCPoint(AutoAltitudeLabel.PositionX + HeadFreeModeLabel.ContentSize.Width + 50, itemY);
            HeadFreeModeInfoButton.Scale = 0.5f;
            HeadFreeModeInfoButton.Click_ended += (object o, EventArgs s) =>
                {
                    AddChild(new SettingsInfoLayer(Localization.Resx.AppResources.HeadFreeMode.ToUpper(), Localization.Resx.AppResources.HeadFreeModeInfo.Replace("\\n", "\n").ToUpper()));
                };
            AddChild(HeadFreeModeInfoButton);
            ScrollItemsList.Add(HeadFreeModeInfoButton);

            itemY -= LineHeight;

            // The section heading takes up a full row of its own, so the cursor then moves one
            // LineHeight before the radio row is placed.
            ControlSettingsLabel = LabelCreator.CreateLabel(Localization.Resx.AppResources.ControlSettings.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Center);
            ControlSettingsLabel.Position = new CCPoint(VisibleBoundsWorldspace.MidX, itemY);
            AddChild(ControlSettingsLabel);
            ScrollItemsList.Add(ControlSettingsLabel);

            itemY -= LineHeight;

            RadioButtonLine = new PlayerColorSprite("images/APKA DATA/SETTINGS/radio_button_line.png");
            // The radio track and its buttons are both raised 5 units above the row centre, so the
            // buttons sit on the track.
            RadioButtonLine.Position = new CCPoint(VisibleBoundsWorldspace.MidX, itemY + 5);
            AddChild(RadioButtonLine);
            ScrollItemsList.Add(RadioButtonLine);

            // This call also fills the EasyButton, MediumButton and AdvancedButton fields. It
            // returns all three buttons together with the one matching the stored mode.
            Tuple<List<RadioButton>, RadioButton> initedButtons = GenerateDifficultyButtons(itemY + 5);

            // The group control is what gets added to the layer and to ScrollItemsList. The
            // individual radio buttons are handed to it rather than added here.
            RadioButtonControls RBControls = new RadioButtonControls(initedButtons.Item1, initedButtons.Item2);
            AddChild(RBControls);
            ScrollItemsList.Add(RBControls);

            itemY -= LineHeight;

            TiltSensitivityLabel = LabelCreator.CreateLabel(Localization.Resx.AppResources.TiltSensitivity.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Left);
            TiltSensitivityLabel.AnchorPoint = new CCPoint(0,0.5f);
            TiltSensitivityLabel.Position = new CCPoint(itemLeftX, itemY);
            AddChild(TiltSensitivityLabel);
            ScrollItemsList.Add(TiltSensitivityLabel);

            // Each slider is given its minimum, its maximum and the player's current value. It is
            // placed 375 units in from the right edge.
            TiltSensitivitySliderControl = new SliderControl(TiltSensitivityMin, TiltSensitivityMax, GlobalVariables.CurrentPlayer.TiltSensitivity);
            TiltSensitivitySliderControl.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 375, itemY);
            TiltSensitivitySliderControl.SlideEnded += HandleSliderTiltSensitivityEnded;
            AddChild(TiltSensitivitySliderControl);
            ScrollItemsList.Add(TiltSensitivitySliderControl);

            itemY -= LineHeight;

            TiltMaxLabel = LabelCreator.CreateLabel(Localization.Resx.AppResources.MaximumTilt.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Left);
            TiltMaxLabel.AnchorPoint = new CCPoint(0,0.5f);
            TiltMaxLabel.Position = new CCPoint(itemLeftX, itemY);
            AddChild(TiltMaxLabel);
            ScrollItemsList.Add(TiltMaxLabel);

            TiltMaxSliderControl = new SliderControl(TiltMin, TiltMax, GlobalVariables.CurrentPlayer.MaximalTilt);
            TiltMaxSliderControl.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 375, itemY);
            TiltMaxSliderControl.SlideEnded += HandleSliderTiltMaxEnded;
            AddChild(TiltMaxSliderControl);
            ScrollItemsList.Add(TiltMaxSliderControl);

            itemY -= LineHeight;

            MaxThrottleLabel = LabelCreator.CreateLabel(Localization.Resx.AppResources.MaxThrottle.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Left);
            MaxThrottleLabel.AnchorPoint = new CCPoint(0,0.5f);
            MaxThrottleLabel.Position = new CCPoint(itemLeftX, itemY);
            AddChild(MaxThrottleLabel);
            ScrollItemsList.Add(MaxThrottleLabel);

            MaxThrottleSliderControl = new SliderControl(ThrottleMin, ThrottleMax, GlobalVariables.CurrentPlayer.MaximalThrottle);
            MaxThrottleSliderControl.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 375, itemY);
            MaxThrottleSliderControl.SlideEnded += HandleSliderMaxThrottleEnded;
            AddChild(MaxThrottleSliderControl);
            ScrollItemsList.Add(MaxThrottleSliderControl);

            itemY -= LineHeight;

            CrashDetectionLabel = LabelCreator.CreateLabel(Localization.Resx.AppResources.CrashDetection.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Left);
            CrashDetectionLabel.AnchorPoint = new CCPoint(0,0.5f);
            CrashDetectionLabel.Position = new CCPoint(itemLeftX, itemY);
            AddChild(CrashDetectionLabel);
            ScrollItemsList.Add(CrashDetectionLabel);

            CrashDetectionButton = new SwitchButton(GlobalVariables.CurrentPlayer.CrashDetection);
            CrashDetectionButton.Scale = 0.5f;
            CrashDetectionButton.Position = new CCPoint(itemRightX, itemY);
            CrashDetectionButton.Click_ended += HandleCrashDetectionClick;
            AddChild(CrashDetectionButton);
            ScrollItemsList.Add(CrashDetectionButton);

            itemY -= LineHeight;

            ResetToDefaultsLabel = LabelCreator.CreateLabel(Localization.Resx.AppResources.ResetToDefaults.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Left);
            ResetToDefaultsLabel.AnchorPoint = new CCPoint(0,0.5f);
            ResetToDefaultsLabel.Position = new CCPoint(itemLeftX, itemY);
            AddChild(ResetToDefaultsLabel);
            ScrollItemsList.Add(ResetToDefaultsLabel);

            ResetToDefaultsButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Text, "");
            ResetToDefaultsButton.Position = new CCPoint(itemRightX, itemY);
            ResetToDefaultsButton.Scale = 0.5f;
            ResetToDefaultsButton.Click_ended += HandleResetClickEnded;
            AddChild(ResetToDefaultsButton);
            ScrollItemsList.Add(ResetToDefaultsButton);

            // Records the Y of the reset row so that AddDeviceSettings can continue below it.
            LastDroneSettingsItemY = itemY;
        }

        /// <summary>
        /// Builds the application section: music, sound effects, language and the code entry. It
        /// continues from the drone section's cursor and then moves that cursor on.
        /// </summary>
        private void AddDeviceSettings()
        {
            SettingsLabel = LabelCreator.CreateLabel(Localization.Resx.AppResources.ApplicationSettings.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Center);
            // The heading is placed 80 units below the last drone row. The separators start 165
            // units below it, so the first row lands 165 + 38 = 203 units below the last drone
            // row.
            SettingsLabel.Position = new CCPoint(VisibleBoundsWorldspace.MidX, LastDroneSettingsItemY - 80);
            AddChild(SettingsLabel);
            ScrollItemsList.Add(SettingsLabel);

            // Five separator lines are drawn for the four rows of this section.
            DrawLines(LastDroneSettingsItemY - 165, 5);

            float itemLeftX = VisibleBoundsWorldspace.MinX + 100;
            float itemRightX = VisibleBoundsWorldspace.MaxX - 175;

            float itemY = LastDroneSettingsItemY - 165 - LineHeight / 2;

            BackgroundMusicLabel = LabelCreator.CreateLabel(Localization.Resx.AppResources.BackgroundMusic.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Left);
            BackgroundMusicLabel.AnchorPoint = new CCPoint(0, 0.5f);
            BackgroundMusicLabel.Position = new CCPoint(itemLeftX, itemY);
            AddChild(BackgroundMusicLabel);
            ScrollItemsList.Add(BackgroundMusicLabel);

            BackgroundMusicButton = new SwitchButton(GlobalVariables.CurrentPlayer.BackgroundMusic);
            BackgroundMusicButton.Scale = 0.5f;
            BackgroundMusicButton.Position = new CCPoint(itemRightX, itemY);
            BackgroundMusicButton.Click_ended += BackgroundMusicButtonClicked;
            AddChild(BackgroundMusicButton);
            ScrollItemsList.Add(BackgroundMusicButton);

            itemY -= LineHeight;

            SoundEffectsLabel = LabelCreator.CreateLabel(Localization.Resx.AppResources.SoundEffects.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Left);
            SoundEffectsLabel.AnchorPoint = new CCPoint(0, 0.5f);
            SoundEffectsLabel.Position = new CCPoint(itemLeftX, itemY);
            AddChild(SoundEffectsLabel);
            ScrollItemsList.Add(SoundEffectsLabel);

            SoundEffectsButton = new SwitchButton(GlobalVariables.CurrentPlayer.EffectMusic);
            SoundEffectsButton.Scale = 0.5f;
            SoundEffectsButton.Position = new CCPoint(itemRightX, itemY);
            SoundEffectsButton.Click_ended += SoundEffectButtonClicked;
            AddChild(SoundEffectsButton);
            ScrollItemsList.Add(SoundEffectsButton);

            itemY -= LineHeight;

            LanguageLabel = LabelCreator.CreateLabel(Localization.Resx.AppResources.Language.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Left);
            LanguageLabel.AnchorPoint = new CCPoint(0, 0.5f);
            LanguageLabel.Position = new CCPoint(itemLeftX, itemY);
            AddChild(LanguageLabel);
            ScrollItemsList.Add(LanguageLabel);

            // Any language other than German or Hungarian keeps the English label.
            string text = "English";

            if (Language.CurrentLanguage == SupportedLanguages.English)
            {
                text = "English";
            }
            else if (Language.CurrentLanguage == SupportedLanguages.German)
            {
                text = "Deutsch";
            }
            else if (Language.CurrentLanguage == SupportedLanguages.Hungarian)
            {
                text = "Magyar";
            }

            // The language button shows the current language's name in upper case. Tapping it
            // opens ChooseLanguageLayer as a child of this layer.
            LanguageButton = FancyButton.FancyButtonFactory(FancyButtonType.Wide, FancyButtonVisual.Text, text.ToUpper());
            LanguageButton.Scale = 0.5f;
            LanguageButton.Position = new CCPoint(itemRightX, itemY);
            LanguageButton.Click_ended += (object sender, EventArgs e) => { AddChild(new ChooseLanguageLayer()); };
            AddChild(LanguageButton);
            ScrollItemsList.Add(LanguageButton);

            itemY -= LineHeight;

            CodeShowLabel = LabelCreator.CreateLabel(Localization.Resx.AppResources.Code.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Left);
            CodeShowLabel.AnchorPoint = new CCPoint(0, 0.5f);
            CodeShowLabel.Position = new CCPoint(itemLeftX, itemY);
            AddChild(CodeShowLabel);
            ScrollItemsList.Add(CodeShowLabel);

            CodeShowButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Text, "");
            CodeShowButton.Scale = 0.5f;
            CodeShowButton.Position = new CCPoint(itemRightX, itemY);
            // The code entry layer is added with z-order 2000, above everything else this layer
            // adds, including the barometer layer at 1000.
            CodeShowButton.Click_ended += (s, ee) => { AddChild(new ApplyCodeLayer(), 2000); };
            AddChild(CodeShowButton);
            ScrollItemsList.Add(CodeShowButton);

            // Moves the cursor on to the code row so that AddARSettings can start below it.
            LastDroneSettingsItemY = itemY;

            // This value only holds until AddARSettings replaces it with its own last row.
            LastItem = CodeShowButton;
        }

        /// <summary>
        /// Builds the augmented-game section: the bumper colour auto-detection switch and the
        /// manual colour choice that it locks.
        /// </summary>
        private void AddARSettings()
        {
            ARSettingsLabel = LabelCreator.CreateLabel(Localization.Resx.AppResources.AugmentedGameSettings.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Center);
            ARSettingsLabel.Position = new CCPoint(VisibleBoundsWorldspace.MidX, LastDroneSettingsItemY - 80);
            AddChild(ARSettingsLabel);
            ScrollItemsList.Add(ARSettingsLabel);

            // Three separator lines are drawn for the two rows of this section.
            DrawLines(LastDroneSettingsItemY - 165, 3);

            float itemLeftX = VisibleBoundsWorldspace.MinX + 100;
            float itemRightX = VisibleBoundsWorldspace.MaxX - 175;

            float itemY = LastDroneSettingsItemY - 165 - LineHeight / 2;

            AutoDetectBumperColorLabel = LabelCreator.CreateLabel(Localization.Resx.AppResources.AutoColorDetection.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Left);
            AutoDetectBumperColorLabel.AnchorPoint = new CCPoint(0, 0.5f);
            AutoDetectBumperColorLabel.Position = new CCPoint(itemLeftX, itemY);
            AddChild(AutoDetectBumperColorLabel);
            ScrollItemsList.Add(AutoDetectBumperColorLabel);

            AutoDetectBumperColorButton = new SwitchButton(GlobalVariables.CurrentPlayer.AutoDetectBumperColor);
            AutoDetectBumperColorButton.Scale = 0.5f;
            AutoDetectBumperColorButton.Position = new CCPoint(itemRightX, itemY);
            // Flips the auto-detect flag, then locks the manual red/green choice while
            // auto-detection is on and unlocks it when off. RedHSVButton is only assigned further
            // down, but this handler runs on a later click, after that assignment.
            AutoDetectBumperColorButton.Click_ended += (sender, e) => 
            { 
                GlobalVariables.CurrentPlayer.AutoDetectBumperColor = !GlobalVariables.CurrentPlayer.AutoDetectBumperColor;
                if (GlobalVariables.CurrentPlayer.AutoDetectBumperColor == true)
                {
                    RedHSVButton.Disable();
                }
                else
                {
                    RedHSVButton.Enable();
                }
            };
            AddChild(AutoDetectBumperColorButton);
            ScrollItemsList.Add(AutoDetectBumperColorButton);

            itemY -= LineHeight;

            RedHSVLabel = LabelCreator.CreateLabel(Localization.Resx.AppResources.StickersColor.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Left);
            RedHSVLabel.AnchorPoint = new CCPoint(0, 0.5f);
            RedHSVLabel.Position = new CCPoint(itemLeftX, itemY);
            AddChild(RedHSVLabel);
            ScrollItemsList.Add(RedHSVLabel);

            // A two-state switch that shows Red or Green. Its starting state comes from
            // RedBumpers, and each click inverts that flag.
            RedHSVButton = new SwitchButtonVariableText(GlobalVariables.CurrentPlayer.RedBumpers, Localization.Resx.AppResources.Red.ToUpper(), Localization.Resx.AppResources.Green.ToUpper());
            RedHSVButton.Scale = 0.5f;
            RedHSVButton.Position = new CCPoint(itemRightX, itemY);
            RedHSVButton.Click_ended += (sender, e) => { GlobalVariables.CurrentPlayer.RedBumpers = !GlobalVariables.CurrentPlayer.RedBumpers; };
            AddChild(RedHSVButton);
            ScrollItemsList.Add(RedHSVButton);

            // Applies the lock at build time, so that the manual choice starts disabled when
            // auto-detection is already on.
            if (GlobalVariables.CurrentPlayer.AutoDetectBumperColor == true)
            {
                RedHSVButton.Disable();
            }

            // This is the final LastItem, so scrolling stops once this row rises to MinY + 120.
            LastItem = RedHSVButton;
        }



        /// <summary>
        /// Toggles the debug overlay. It decides from dbLayer.Visible but writes
        /// dbLayer.LayerVisible, and it shows or hides the time label along with it.
        /// </summary>
        private void HandleDebugButtonClick(object sender, EventArgs e)
        {
            if (GlobalVariables.ControlScreenLayer.dbLayer.Visible == true)
            {
                GlobalVariables.ControlScreenLayer.dbLayer.LayerVisible = false;
                GlobalVariables.ControlScreenLayer.TimeLabel.Visible = false;
            }
            else
            {
                GlobalVariables.ControlScreenLayer.dbLayer.LayerVisible = true;
                GlobalVariables.ControlScreenLayer.TimeLabel.Visible = true;
            }
        }

        #region Device Settings Eventhandlers
        /// <summary>
        /// Keeps the stored preference and the audio engine in step. Turning music on also starts
        /// playback right away, and turning it off stops it.
        /// </summary>
        private void BackgroundMusicButtonClicked(object sender, EventArgs e)
        {
            if (!GlobalVariables.CurrentPlayer.BackgroundMusic)
            {
                GlobalVariables.CurrentPlayer.BackgroundMusic = true;
                GlobalVariables.AudioEngine.MusicOn = true;
                GlobalVariables.AudioEngine.PlayBackgroundMusic();
            }
            else
            {
                GlobalVariables.CurrentPlayer.BackgroundMusic = false;
                GlobalVariables.AudioEngine.MusicOn = false;
                GlobalVariables.AudioEngine.StopBackgroundMusic();
            }
        }

        /// <summary>
        /// Mirrors the effects preference into the audio engine. Unlike music, nothing needs to
        /// start or stop immediately.
        /// </summary>
        private void SoundEffectButtonClicked(object sender, EventArgs e)
        {
            if (!GlobalVariables.CurrentPlayer.EffectMusic)
            {
                GlobalVariables.CurrentPlayer.EffectMusic = true;
                GlobalVariables.AudioEngine.EffectsOn = true;
            }
            else
            {
                GlobalVariables.CurrentPlayer.EffectMusic = false;
                GlobalVariables.AudioEngine.EffectsOn = false;
            }            
        }

        #endregion

        /// <summary>
        /// Sends the accelerometer calibration query, then starts a repeating callback every 0.5
        /// seconds that animates the calibration label.
        /// </summary>
        private void CalibrationButtonClickEnded(object sender, EventArgs e)
        {
            App.BLEMessage.MSPquery((byte)MSP.MSP_ACC_CALIBRATION);
            Schedule(ScheduleCalibrationStatusIndicator, 0.5f);
        }

        /// <summary>
        /// Each tick appends one, two or three dots in turn, chosen by counter % 3. After ten ticks
        /// (counter 0 to 9), roughly 5 seconds, the counter reaches 10. On that tick the dotted
        /// text is replaced by the calibrated message, the callback unschedules itself and the
        /// counter is reset.
        /// </summary>
        private void ScheduleCalibrationStatusIndicator(float delta)
        {
            string s = string.Empty;
            switch(counter % 3)
            {
                case 0:
                    s = Localization.Resx.AppResources.Calibrating + " .";
                    break;
                case 1:
                    s = Localization.Resx.AppResources.Calibrating + " . .";
                    break;
                case 2:
                    s = Localization.Resx.AppResources.Calibrating + " . . .";
                    break;

            }
            // The calibration name is padded with spaces to 34 characters, so the status text
            // appears after a gap. A name longer than 34 characters is left as it is, and the
            // status follows it directly.
            CalibrationLabel.Text = Localization.Resx.AppResources.Calibration.PadRight(34, ' ').ToUpper() + s.ToUpper();

            counter++;

            // Trace: on the tenth tick the counter is 9, so the label shows one dot (9 % 3 = 0).
            // The counter then becomes 10, which is greater than 9, so the final message replaces
            // the dots on that same tick.
            if (counter > 9)
            {
                CalibrationLabel.Text = Localization.Resx.AppResources.Calibration.PadRight(34, ' ').ToUpper() + Localization.Resx.AppResources.DroneCalibrated.ToUpper();
                Unschedule(ScheduleCalibrationStatusIndicator);                
                counter = 0;
            }

        }


        /// <summary>
        /// Flips the head-free flag and sends the matching heading setting: 0 when turning it off
        /// and 1 when turning it on.
        /// </summary>
        private void HeadfreeButtonClickEnded(object sender, EventArgs args)
        {
           
            if (GlobalVariables.CurrentPlayer.HeadfreeMode)
            {
                GlobalVariables.CurrentPlayer.HeadfreeMode = false;
                App.BLEMessage.SetHeading(0);
            }
            else
            {
                GlobalVariables.CurrentPlayer.HeadfreeMode = true;
                App.BLEMessage.SetHeading(1);
            }
        }


        /// <summary>
        /// Turning auto-altitude off first calls an emergency stop and switches the joystick type.
        /// It then sends a raw RC frame with dnb_throttle set to 1. Turning it on only switches the
        /// joystick type. In both cases the flag is updated before ChangeJoystickType runs.
        /// </summary>
        private void HandleAutoAtitudeClick(object sender, EventArgs e)
        {
            if (GlobalVariables.CurrentPlayer.Autoaltitude == true)
            {
                GlobalVariables.CurrentPlayer.Autoaltitude = false;
                App.BLEMessage.EmergencyStop();
                GlobalVariables.ControlScreenLayer.joystick.ChangeJoystickType();
                // The throttle field is set before send_raw_rc, so the frame that goes out carries
                // the value 1.
                App.BLEMessage.MwGui.dnb_throttle = 1;
                App.BLEMessage.send_raw_rc();
            }
            else
            {
                GlobalVariables.CurrentPlayer.Autoaltitude = true;
                GlobalVariables.ControlScreenLayer.joystick.ChangeJoystickType();
            }
        }

        /// <summary>
        /// Slider handlers write both the live value and its Advanced copy. The Advanced copies are
        /// what AdvancedButtonClicked restores, so manual Pro settings survive a trip through the
        /// preset modes.
        /// </summary>
        private void HandleSliderTiltSensitivityEnded(object sender, EventArgs args)
        {
            GlobalVariables.CurrentPlayer.TiltSensitivity = TiltSensitivitySliderControl.CurrentRealValue;
            GlobalVariables.CurrentPlayer.AdvancedTiltSensitivity = TiltSensitivitySliderControl.CurrentRealValue;
        }

        private void HandleSliderTiltMaxEnded(object sender, EventArgs args)
        {
            // The int cast truncates toward zero, so a slider value of 47.9 is stored as 47.
            GlobalVariables.CurrentPlayer.MaximalTilt = (int)TiltMaxSliderControl.CurrentRealValue;
            GlobalVariables.CurrentPlayer.AdvancedMaximalTilt = (int)TiltMaxSliderControl.CurrentRealValue;
        }

        private void HandleSliderMaxThrottleEnded(object sender, EventArgs args)
        {
            GlobalVariables.CurrentPlayer.MaximalThrottle = (int)MaxThrottleSliderControl.CurrentRealValue;
            GlobalVariables.CurrentPlayer.AdvancedMaximalThrottle = (int)MaxThrottleSliderControl.CurrentRealValue;
        }

        /// <summary>
        /// Keeps the live and Advanced crash flags equal and sends a sensitivity of 30 when crash
        /// detection is enabled, or 0 when it is disabled.
        /// </summary>
        private void HandleCrashDetectionClick(object sender, EventArgs args)
        {
            if (GlobalVariables.CurrentPlayer.CrashDetection)
            {
                GlobalVariables.CurrentPlayer.CrashDetection = false;
                GlobalVariables.CurrentPlayer.AdvancedCrashDetection = false;
                App.BLEMessage.SetCrashSensitivity(0);
            }
            else
            {
                GlobalVariables.CurrentPlayer.CrashDetection = true;
                GlobalVariables.CurrentPlayer.AdvancedCrashDetection = true;
                App.BLEMessage.SetCrashSensitivity(30);
            }

        }

        /// <summary>
        /// Moves the three sliders to fixed percentage positions (30, 45 and 25) and stores the
        /// resulting values as both live and Advanced settings. It then switches crash detection on
        /// at sensitivity 30 and sets the Pro start throttle. The stored control mode is not
        /// changed.
        /// </summary>
        private void HandleResetClickEnded(object sender, EventArgs args)
        {
            TiltSensitivitySliderControl.CurrentPercentageValue = 30;
            GlobalVariables.CurrentPlayer.TiltSensitivity = TiltSensitivitySliderControl.CurrentRealValue;
            GlobalVariables.CurrentPlayer.AdvancedTiltSensitivity = TiltSensitivitySliderControl.CurrentRealValue;

            TiltMaxSliderControl.CurrentPercentageValue = 45;
            GlobalVariables.CurrentPlayer.MaximalTilt = (int)TiltMaxSliderControl.CurrentRealValue;
            GlobalVariables.CurrentPlayer.AdvancedMaximalTilt = (int)TiltMaxSliderControl.CurrentRealValue;

            MaxThrottleSliderControl.CurrentPercentageValue = 25;
            GlobalVariables.CurrentPlayer.MaximalThrottle = (int)MaxThrottleSliderControl.CurrentRealValue;
            GlobalVariables.CurrentPlayer.AdvancedMaximalThrottle = (int)MaxThrottleSliderControl.CurrentRealValue;

            // The switch is set explicitly because changing the stored flag alone does not move
            // the switch on screen.
            CrashDetectionButton.On = true;
            GlobalVariables.CurrentPlayer.CrashDetection = true;
            GlobalVariables.CurrentPlayer.AdvancedCrashDetection = true;
            App.BLEMessage.SetCrashSensitivity(30);

            GlobalVariables.CurrentPlayer.MinimalStartThrottle = PROMODESTARTTHROTTLE;
            
        }

        #region Generate Difficult buttons

        /// <summary>
        /// Creates the three difficulty buttons spaced 165 units apart around the screen centre. It
        /// returns them in Easy, Medium, Pro order along with the button to show as selected.
        /// </summary>
        private Tuple<List<RadioButton>, RadioButton> GenerateDifficultyButtons(float yPosition)
            {
                
                EasyButton = new RadioButton(Localization.Resx.AppResources.Easy.ToUpper());
                EasyButton.Position = new CCPoint(VisibleBoundsWorldspace.MidX - 165, yPosition);
                EasyButton.Scale = 0.7f;
                EasyButton.Click_ended += EasyButtonClicked;

                MediumButton = new RadioButton(Localization.Resx.AppResources.Medium.ToUpper());
                MediumButton.Position = new CCPoint(VisibleBoundsWorldspace.MidX, yPosition);
                MediumButton.Scale = 0.7f;
                MediumButton.Click_ended += MediumButtonClicked;

                AdvancedButton = new RadioButton(Localization.Resx.AppResources.Pro.ToUpper());
                AdvancedButton.Position = new CCPoint(VisibleBoundsWorldspace.MidX + 165, yPosition);
                AdvancedButton.Scale = 0.7f;
                AdvancedButton.Click_ended += AdvancedButtonClicked;

                RadioButton currentButton;

                // Hover, and any value other than Easy or Medium, is shown with the Pro button
                // selected.
                switch (GlobalVariables.CurrentPlayer.CurrentPlayerSettings)
                {
                    case PlayerControlSettings.Easy:
                        currentButton = EasyButton;
                        break;
                    case PlayerControlSettings.Medium:
                        currentButton = MediumButton;
                        break;
                    default:
                        currentButton = AdvancedButton;
                        break;
                }

                List<RadioButton> radioButtonsList = new List<RadioButton>();
                radioButtonsList.Add(EasyButton);
                radioButtonsList.Add(MediumButton);
                radioButtonsList.Add(AdvancedButton);

                Tuple<List<RadioButton>, RadioButton> returnValue = new Tuple<List<RadioButton>, RadioButton>(radioButtonsList, currentButton);

                return returnValue;
            }

            /// <summary>
            /// Applies the Hover preset, which locks every manual control including the
            /// auto-altitude switch. It forces auto-altitude on and sends a crash sensitivity of 0
            /// while leaving the crash flag on. It is reached from SetPlayerSettingsType when the
            /// stored mode is Hover.
            /// </summary>
            private void HoverButtonClicked(object sender, EventArgs args)
            {
                GlobalVariables.CurrentPlayer.CurrentPlayerSettings = PlayerControlSettings.Hover;

                //----------
                AutoAltitudeButton.Disable();
                TiltSensitivitySliderControl.Disable();
                TiltMaxSliderControl.Disable();
                MaxThrottleSliderControl.Disable();
                ResetToDefaultsButton.Disable();
                CrashDetectionButton.Disable();

                //----------
                TiltSensitivitySliderControl.CurrentPercentageValue = 30;
                GlobalVariables.CurrentPlayer.TiltSensitivity = TiltSensitivitySliderControl.CurrentRealValue;

                TiltMaxSliderControl.CurrentPercentageValue = 0;
                // Here the maximum tilt is written as a fixed 20 rather than read back from the
                // slider.
                GlobalVariables.CurrentPlayer.MaximalTilt = 20;

                MaxThrottleSliderControl.CurrentPercentageValue = 0;
                GlobalVariables.CurrentPlayer.MaximalThrottle = (int)MaxThrottleSliderControl.CurrentRealValue;

                CrashDetectionButton.On = true;
                GlobalVariables.CurrentPlayer.CrashDetection = true;
                App.BLEMessage.SetCrashSensitivity(0);

                GlobalVariables.CurrentPlayer.MinimalStartThrottle = EASYMODESTARTTHROTTLE;
            //--------

                GlobalVariables.CurrentPlayer.Autoaltitude = true;

                // The joystick type is switched only after Autoaltitude has been set to true,
                // which matches the order used in HandleAutoAtitudeClick.
                GlobalVariables.ControlScreenLayer.joystick.ChangeJoystickType();
                AutoAltitudeButton.On = true;
            }

            /// <summary>
            /// Applies the Easy preset: sliders at 30%, 45% and 0%, crash sensitivity 15 and start
            /// throttle 90. The manual controls are locked, and the Advanced copies are left
            /// untouched.
            /// </summary>
            private void EasyButtonClicked(object sender, EventArgs args)
            {
                GlobalVariables.CurrentPlayer.CurrentPlayerSettings = PlayerControlSettings.Easy;

                //----------
                AutoAltitudeButton.Enable();
                TiltSensitivitySliderControl.Disable();
                TiltMaxSliderControl.Disable();
                MaxThrottleSliderControl.Disable();
                ResetToDefaultsButton.Disable();
                CrashDetectionButton.Disable();

                //----------
                TiltSensitivitySliderControl.CurrentPercentageValue = 30;
                GlobalVariables.CurrentPlayer.TiltSensitivity = TiltSensitivitySliderControl.CurrentRealValue;

                TiltMaxSliderControl.CurrentPercentageValue = 45;
                GlobalVariables.CurrentPlayer.MaximalTilt = (int)TiltMaxSliderControl.CurrentRealValue;

                MaxThrottleSliderControl.CurrentPercentageValue = 0;
                GlobalVariables.CurrentPlayer.MaximalThrottle = (int)MaxThrottleSliderControl.CurrentRealValue;

                CrashDetectionButton.On = true;
                GlobalVariables.CurrentPlayer.CrashDetection = true;
                App.BLEMessage.SetCrashSensitivity(15);

                GlobalVariables.CurrentPlayer.MinimalStartThrottle = EASYMODESTARTTHROTTLE;
            }

            /// <summary>
            /// Applies the Medium preset: sliders at 45%, 60% and 25%, crash sensitivity 30 and
            /// start throttle 80. As with Easy, the manual controls are locked and the Advanced
            /// copies are left untouched.
            /// </summary>
            private void MediumButtonClicked(object sender, EventArgs args)
            {
                GlobalVariables.CurrentPlayer.CurrentPlayerSettings = PlayerControlSettings.Medium;

                //----------
                AutoAltitudeButton.Enable();
                TiltSensitivitySliderControl.Disable();
                TiltMaxSliderControl.Disable();
                MaxThrottleSliderControl.Disable();
                ResetToDefaultsButton.Disable();
                CrashDetectionButton.Disable();

                //----------
                TiltSensitivitySliderControl.CurrentPercentageValue = 45;
                GlobalVariables.CurrentPlayer.TiltSensitivity = TiltSensitivitySliderControl.CurrentRealValue;

                TiltMaxSliderControl.CurrentPercentageValue = 60;
                GlobalVariables.CurrentPlayer.MaximalTilt = (int)TiltMaxSliderControl.CurrentRealValue;

                MaxThrottleSliderControl.CurrentPercentageValue = 25;
                GlobalVariables.CurrentPlayer.MaximalThrottle = (int)MaxThrottleSliderControl.CurrentRealValue;

                CrashDetectionButton.On = true;
                GlobalVariables.CurrentPlayer.CrashDetection = true;
                App.BLEMessage.SetCrashSensitivity(30);

                GlobalVariables.CurrentPlayer.MinimalStartThrottle = MEDIUMMODESTARTTHROTTLE;
            }

            /// <summary>
            /// Unlocks every manual control and restores the player's saved Advanced values. Those
            /// values are put on the sliders, and the crash switch and crash sensitivity are set
            /// from them. Start throttle is set to 60.
            /// </summary>
            private void AdvancedButtonClicked(object sender, EventArgs args)
            {
                GlobalVariables.CurrentPlayer.CurrentPlayerSettings = PlayerControlSettings.Advanced;

                //----------
                AutoAltitudeButton.Enable();
                TiltSensitivitySliderControl.Enable();
                TiltMaxSliderControl.Enable();
                MaxThrottleSliderControl.Enable();
                ResetToDefaultsButton.Enable();
                CrashDetectionButton.Enable();

                //----------
                TiltSensitivitySliderControl.CurrentRealValue = GlobalVariables.CurrentPlayer.AdvancedTiltSensitivity;
                TiltMaxSliderControl.CurrentRealValue = GlobalVariables.CurrentPlayer.AdvancedMaximalTilt;
                MaxThrottleSliderControl.CurrentRealValue = GlobalVariables.CurrentPlayer.AdvancedMaximalThrottle;

                // The live values are read back from the sliders after being set, so the stored
                // values match what the sliders show.
                GlobalVariables.CurrentPlayer.TiltSensitivity = TiltSensitivitySliderControl.CurrentRealValue;
                GlobalVariables.CurrentPlayer.MaximalTilt = (int)TiltMaxSliderControl.CurrentRealValue;
                GlobalVariables.CurrentPlayer.MaximalThrottle = (int)MaxThrottleSliderControl.CurrentRealValue;

                CrashDetectionButton.On = GlobalVariables.CurrentPlayer.AdvancedCrashDetection;
                GlobalVariables.CurrentPlayer.CrashDetection = GlobalVariables.CurrentPlayer.AdvancedCrashDetection;

                if (GlobalVariables.CurrentPlayer.AdvancedCrashDetection)
                {
                    App.BLEMessage.SetCrashSensitivity(30);
                }
                else
                {
                    App.BLEMessage.SetCrashSensitivity(0);
                }

                GlobalVariables.CurrentPlayer.MinimalStartThrottle = PROMODESTARTTHROTTLE;
            }

            /// <summary>
            /// Inside a battle or race setup, the mode controls are locked and the track is greyed
            /// out. Otherwise the handler for the stored mode is replayed. That brings the enabled
            /// states, slider positions, stored values and the crash sensitivity sent to the drone
            /// in line with the mode.
            /// </summary>
            private void SetPlayerSettingsType()
            {
                if (Parent is NewBattleLayer || Parent is NewRaceLayer)
                {
                    EasyButton.Disable();
                    MediumButton.Disable();
                    AdvancedButton.Disable();
                    TiltSensitivitySliderControl.Disable();
                    TiltMaxSliderControl.Disable();
                    MaxThrottleSliderControl.Disable();
                    CrashDetectionButton.Disable();
                    ResetToDefaultsButton.Disable();

                    // A grey tint on the radio track marks the difficulty choice as unavailable.
                    RadioButtonLine.Color = new CCColor3B(100, 100, 100);
                }
                else
                {
                    switch(GlobalVariables.CurrentPlayer.CurrentPlayerSettings)
                    {
                        case PlayerControlSettings.Hover:
                            // The click handlers are reused directly, passing this layer as the
                            // sender, so that startup applies exactly the same steps as a user
                            // tap.
                            HoverButtonClicked(this, new EventArgs());
                            break;
                        case PlayerControlSettings.Easy:
                            EasyButtonClicked(this, new EventArgs());
                            break;
                        case PlayerControlSettings.Medium:
                            MediumButtonClicked(this, new EventArgs());
                            break;
                        default:
                            AdvancedButtonClicked(this, new EventArgs());
                            break;
                    }
                }
            }

            #endregion


            /// <summary>
            /// Saves all settings, then closes the layer.
            /// </summary>
            private void HandleBackspaceClick(object sender, EventArgs e)
            {
                Data.Write();

                // The parent must be resumed before RemoveFromParent, because ResumeParentLayer
                // works through Parent, which stops pointing at the old parent once the layer is
                // removed.
                ResumeParentLayer();
                RemoveFromParent();
                Dispose();
            }

            /// <summary>
            /// This is an interface member. Nothing happens when the layer is brought forward.
            /// </summary>
            public void PopIn()
            {
            }

            /// <summary>
            /// Removes and disposes the layer without saving data or resuming the parent, unlike
            /// the exit button.
            /// </summary>
            public void PopOut()
            {
                RemoveFromParent();
                Dispose();
            }

            /// <summary>
            /// Closes every other layer in the control scene and keeps this one. Each child of the
            /// scene is expected to implement IGameLayerInterface, because the loop casts every
            /// child to it.
            /// </summary>
            public void PopOutAll()
            {
                // The children are copied into a new list first, because PopOut removes nodes from
                // the collection being looped over.
                foreach (IGameLayerInterface obj in new List<CCNode>(GlobalVariables.ControlCocosSharpScene.Children))
                {
                    if (obj != this)
                    {
                        obj.PopOut();
                    }
                }
            }

            /// <summary>
            /// Swaps this layer for newLayer in the control scene. This layer is removed and
            /// disposed before the new one is added.
            /// </summary>
            private void ReplaceLayer(CCLayer newLayer)
            {
                RemoveFromParent();
                Dispose();

                // Passing null just closes this layer without adding anything.
                if (newLayer != null)
                {
                    GlobalVariables.ControlCocosSharpScene.AddChild(newLayer);
                }
                
            }

            /// <summary>
            /// Scrolls every item in ScrollItemsList by the vertical drag distance of the first
            /// touch. The move is applied only when the heading stays above MaxY - 65 and the last
            /// item stays below MinY + 120.
            /// </summary>
            private void OnTouchesMoved(List<CCTouch> touches, CCEvent touchEvent)
            {
                float delta = touches[0].Delta.Y;

                // A move that would break either bound is dropped whole, not clamped. Example: the
                // heading starts at MaxY - 65, so a downward drag of -10 fails (MaxY - 75 is not
                // above MaxY - 65), while an upward drag of +10 passes if LastItem is still far
                // enough below the screen. If all the content fits above MinY + 120, the second
                // test fails and nothing scrolls.
                if (FirstItem.PositionY + delta > VisibleBoundsWorldspace.MaxY - 65 && LastItem.PositionY + delta < VisibleBoundsWorldspace.MinY + 120)
                {
                    foreach (var item in ScrollItemsList)
                    {
                        item.PositionY += delta;
                    }
                }
                
            }

            /// <summary>
            /// A LevelLayer parent is paused through its own PauseLayer method, and any other
            /// parent through the node's Pause. The parent's touch listeners are paused in both
            /// cases, so taps fall through only to this overlay.
            /// </summary>
            private void PauseParentLayer()
            {
                if (Parent is LevelLayer)
                {
                    (Parent as LevelLayer).PauseLayer();
                }
                else
                {
                    Parent.Pause();
                }

                // With the recursive flag, the listeners of the parent's children are paused as
                // well.
                Parent.PauseListeners(true);

                // The game control screen is frozen too, unless the constructor was given false.
                if (PauseGamelayer)
                {
                    GlobalVariables.ControlScreenLayer.Pause();
                    GlobalVariables.ControlScreenLayer.PauseListeners(true);
                }
            }

            /// <summary>
            /// Mirrors PauseParentLayer step for step, so that everything paused on entry is
            /// resumed on exit.
            /// </summary>
            private void ResumeParentLayer()
            {
                if (Parent is LevelLayer)
                {
                    (Parent as LevelLayer).ResumeLayer();
                }
                else
                {
                    Parent.Resume();
                }

                Parent.ResumeListeners(true);

                if (PauseGamelayer)
                {
                    GlobalVariables.ControlScreenLayer.Resume();
                    GlobalVariables.ControlScreenLayer.ResumeListeners(true);
                }          
            }
        #endregion
    }
}

/*
 * Camera screen that calibrates drone detection. Pressing Start first checks that the detection
 * model currently sees the drone, then calls CalibrateHSV and polls progress four times a second.
 * Progress comes from the current player's SampleSize and CalibrationSamplesTillEnough. When the
 * remaining count reaches zero, the PerfectDetection flag chooses the success or failure text and
 * the button is re-enabled. The info window offers two tappable link labels handled by one shared
 * touch listener, flight buttons and their periodic check are left empty here, and each HSV noise
 * warning raises the S and V minimums.
 */
using System;
using CocosSharp;

namespace WelmeZo
{
    public class CalibrateDetectionLayer : CameraControlLayer
    {

        #region Fields

        protected ShadedLabel InfoLabel;
        protected ShadedLabel CalibrationLabel;

        protected CCLabel FaqLink;
        protected CCLabel VideoLink;

        Button CalibrateButton;
        CCEventListenerTouchOneByOne TouchListener;
        /// <summary>
        /// Layer passed to CloseLayer when the back button is pressed.
        /// </summary>
        CCLayer PreviousLayer;

        /// <summary>
        /// Its LastDronePosition.Error gates the start of calibration, and its CalibrateHSV call
        /// begins the calibration.
        /// </summary>
        protected DetectionModel Detection;

        #endregion Fields



        #region Constructors

        public CalibrateDetectionLayer(DetectionModel detection, CCLayer previousLayer)
        {
            Detection = detection;
            PreviousLayer = previousLayer;
        }

        #endregion Constructors



        #region Methods

        protected override void AddedToScene()
        {
            base.AddedToScene();


            AddCalibrateAssets();
            // Sample sizes under 10 are replaced by 35, which keeps the denominator of the
            // progress percentage in ScheduleCalibrationCheck usable. A SampleSize of 0 would make
            // that float division give infinity or NaN.
            if (GlobalVariables.CurrentPlayer.SampleSize < 10)
            {
                GlobalVariables.CurrentPlayer.SampleSize = 35;
            }

            // The listener is created here but only attached in HandleInfoClick, so link taps are
            // tested only through an info window.
            TouchListener = new CCEventListenerTouchOneByOne();
            TouchListener.OnTouchBegan += CheckLinkClick;
        }

        protected override void HandleInfoClick(object sender, EventArgs args)
        {
            TextWindow window = new TextWindow("Put your drone on a ground pointing towards you. Floor surface should \nnot be glossy and the room should be evenly lit. Point your camera \ntowards the drone. White square should appear around the drone, indicating\na successful detection. Press start button to start the calibration. After \ncalibration successfully ends, areas detected by AR will be highlighted.\nYou should avoid flying your drone in Augmented reality or Follow me mode \nin front of those areas to avoid a crash.");
            AddChild(window, 1000);
            // The same listener instance is added to each new info window, and CheckLinkClick
            // tests every tap against the link label bounds.
            window.AddEventListener(TouchListener);
            window.Ok.PositionY = VisibleBoundsWorldspace.MidY - 200f;

            // Each link label is created only once and then added to every later window. The else
            // branch re-adds the existing label, which keeps the position computed when it was
            // first created.
            if (FaqLink == null)
            {
                FaqLink = LabelCreator.CreateLabel("More on our FAQ page".ToUpper(), "fonts/Montserrat-SemiBold.ttf", 20f, CCTextAlignment.Center);
                // The FAQ link sits 140 units above the OK button, the video link 70 above it, and
                // the OK button itself is 200 below the vertical centre.
                FaqLink.Position = new CCPoint(VisibleBoundsWorldspace.MidX, window.Ok.PositionY + 140f);
                FaqLink.Color = CCColor3B.Blue;
                window.AddChild(FaqLink, 2);
            }
            else
            {
                window.AddChild(FaqLink, 2);
            }


            if (VideoLink == null)
            {
                VideoLink = LabelCreator.CreateLabel("Video tutorial".ToUpper(), "fonts/Montserrat-SemiBold.ttf", 20f, CCTextAlignment.Center);
                VideoLink.Position = new CCPoint(VisibleBoundsWorldspace.MidX, window.Ok.PositionY + 70f);
                VideoLink.Color = CCColor3B.Blue;
                window.AddChild(VideoLink, 2);
            }
            else
            {
                window.AddChild(VideoLink, 2);
            }

        }

        /// <summary>
        /// Returns true for every touch, so the listener always claims it. Only the FAQ branch
        /// returns early, so a tap inside both boxes opens just the FAQ link.
        /// </summary>
        bool CheckLinkClick(CCTouch touch, CCEvent evt)
        {
            if (FaqLink != null)
            {
                if (FaqLink.BoundingBox.ContainsPoint(touch.Location))
                {
                    Uri uri = new Uri("https://www.ralvevo.example/faq/");
                    Xamarin.Forms.Device.OpenUri(uri);
                    return true;
                }
            }
            if (VideoLink != null)
            {
                if (VideoLink.BoundingBox.ContainsPoint(touch.Location))
                {
                    Uri uri = new Uri("https://media.example/calibration-tutorial");
                    Xamarin.Forms.Device.OpenUri(uri);
                }
            }
            return true;
        }

        /// <summary>
        /// Left empty so this calibration screen shows no flight controls.
        /// </summary>
        protected override void AddFlightButtons()
        {

        }


        /// <summary>
        /// Left empty so no periodic flight button check runs on this screen.
        /// </summary>
        protected override void ScheduleButtonsCheck(float delta)
        {

        }


        protected void AddCalibrateAssets()
        {
            CalibrationLabel = new ShadedLabel(Localization.Resx.AppResources.Calibration.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 20f, CCTextAlignment.Right);
            CalibrationLabel.AnchorPoint = new CCPoint(0.5f, 0.5f);
            CalibrationLabel.Position = new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MidY);
            // Hidden until calibration starts; HandleCalibrateClick makes it visible.
            CalibrationLabel.Visible = false;
            AddChild(CalibrationLabel);

            CalibrateButton = FancyButton.FancyButtonFactory(FancyButtonType.Wide, FancyButtonVisual.Text, Localization.Resx.AppResources.Start.ToUpper());


            CalibrateButton.Scale = 0.5f;
            CalibrateButton.Position = new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MaxY - 170f);
            // Click_ended, not press, starts the calibration flow.
            CalibrateButton.Click_ended += HandleCalibrateClick;
            AddChild(CalibrateButton);




            InfoLabel = new ShadedLabel(Localization.Resx.AppResources.TrackDroneAndClickStart.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 20f, CCTextAlignment.Center);
            InfoLabel.Position = new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MinY + 100f);
            AddChild(InfoLabel, 2);


        }

        void HandleCalibrateClick(object sender, EventArgs args)
        {

            // An Error above 1 is treated as no current detection. The label text is set and
            // spoken, but the label stays hidden if no calibration has started yet.
            if (Detection.LastDronePosition.Error > 1)
            {
                CalibrationLabel.Text = Localization.Resx.AppResources.DroneNotDetected.ToUpper();
                Speaker.speak(Localization.Resx.AppResources.DroneNotDetected);
            }
            else
            {
                // The button stays disabled until ScheduleCalibrationCheck sees the remaining
                // count reach zero, so Start can't begin another calibration while one is being
                // polled.
                CalibrateButton.Disable();
                Detection.CalibrateHSV();
                // Polls every 0.25 s; the first label text is set right away so 0% shows before
                // the first tick.
                Schedule(ScheduleCalibrationCheck, 0.25f);
                CalibrationLabel.Visible = true;
                CalibrationLabel.Text = Localization.Resx.AppResources.Calibration.ToUpper() + ": 0%";
                InfoLabel.Visible = false;
            }

        }

        void ScheduleCalibrationCheck(float delta)
        {
            // Percent done is 100 × (SampleSize − remaining) / SampleSize. For example, SampleSize
            // 35 with 14 remaining gives 100 × 21 / 35 = 60.00%. The multiplication is integer and
            // happens before the float division.
            float value = (100 * (GlobalVariables.CurrentPlayer.SampleSize - GlobalVariables.CurrentPlayer.CalibrationSamplesTillEnough)) / (float)GlobalVariables.CurrentPlayer.SampleSize;
            // A remaining count above SampleSize would give a negative percentage, so 0.01 is
            // shown instead.
            if (value < 0) value = 0.01f;
            string labelText = string.Format(Localization.Resx.AppResources.Calibration.ToUpper() + ": {0:0.00}%", value);


            CalibrationLabel.Text = labelText;

            // Only an exact zero ends polling, and the success or failure text overwrites the
            // percentage just written.
            if (GlobalVariables.CurrentPlayer.CalibrationSamplesTillEnough == 0)
            {
                if (!GlobalVariables.PerfectDetection)
                {
                    CalibrationLabel.Text = Localization.Resx.AppResources.ARCalibrationUnsuccessful.ToUpper();
                }
                else
                {
                    CalibrationLabel.Text = Localization.Resx.AppResources.ARCalibrationSuccessful.ToUpper();
                }
                Unschedule(ScheduleCalibrationCheck);
                CalibrateButton.Enable();
            }
        }

        protected override void HandleBackspaceClickEnded(object sender, EventArgs args)
        {
            // The global HSV flag is cleared before the layer closes.
            GlobalVariables.HSVOn = false;
            CloseLayer(PreviousLayer);
        }



        /// <summary>
        /// Each warning clears the noise flag and raises SMin and VMin by 3. For example, VMin 40
        /// with VMax 45 goes to 43 and then 46 on the second call, which reaches the limit and
        /// shows the failure dialog with the back handler passed to it.
        /// </summary>
        protected override void HSVNoiseWarning()
        {
            GlobalVariables.HSVNoiseDetected = false;
            GlobalVariables.CurrentPlayer.SMin += 3;
            GlobalVariables.CurrentPlayer.VMin += 3;
            if (GlobalVariables.CurrentPlayer.SMin >= GlobalVariables.CurrentPlayer.SMax || GlobalVariables.CurrentPlayer.VMin >= GlobalVariables.CurrentPlayer.VMax)
            {
                ShowWarningDialog(Localization.Resx.AppResources.ARCalibrationFailed.ToUpper(), HandleBackspaceClickEnded, 2.1f);
            }

        }
        #endregion Methods
    }
}

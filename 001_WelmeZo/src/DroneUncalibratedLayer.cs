/*
 * Modal prompt overlay with two modes. For an uncalibrated drone it asks for calibration, keeps OK
 * disabled until the timed calibration indicator finishes, and pauses every scene layer except
 * TopIndicatorLayer. Otherwise it asks for the drone to be put on flat ground and pauses every
 * other scene child. Calibrate sends an accelerometer calibration request and then animates a
 * dotted label for ten ticks, while OK resumes the paused layers and removes and disposes the
 * overlay. AddLayerToTop is the static entry point for the uncalibrated mode.
 */
using CocosSharp;
using WelmeZo.Localization.Resx;


namespace WelmeZo
{
	public class DroneUncalibratedLayer : CCLayer
	{
		private CCLabel TextLabel;
		private CCLabel CalibrationLabel;
		private Button OkButton;
		private Button CalibrateButton;

		private bool DroneUncalibrated;

		private int counter;

		public DroneUncalibratedLayer(bool droneUncalibrated = false)
		{
			DroneUncalibrated = droneUncalibrated;
		}

		protected override void AddedToScene()
		{
			base.AddedToScene();
			AddAssets();
			AddButtons();

			if (DroneUncalibrated)
			{
				PauseOtherLayers();
			}
			else
			{
				DisableAll();
			}

			// This is polled every 0.3 s: once the Bluetooth link is down, OK is enabled so the
			// prompt can be dismissed without finishing calibration.
			this.Schedule((delta) =>
			{
				if(!App.BluetoothLE.Connected)
				{
					OkButton.Enable();
				}
			}, 0.3f);
		}

		private void AddAssets()
		{
			var bg = new MovingBackground();
			bg.Position = VisibleBoundsWorldspace.Center;
			AddChild(bg);

			string text = DroneUncalibrated ? 
				AppResources.CalibrateYourDrone : AppResources.PutDroneOnTheFlatGround;
			TextLabel = LabelCreator.CreateLabel(text.ToUpper(), 
				ProjectConstants.FontSemiBold, 
				ProjectConstants.FontSizeNormal);
			TextLabel.Position = new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MidY + 100f);
			AddChild(TextLabel);

			CalibrationLabel = LabelCreator.CreateLabel("" , 
				ProjectConstants.FontSemiBold, 
				ProjectConstants.FontSizeNormal);
			CalibrationLabel.Position = new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MidY + 50f);
			AddChild(CalibrationLabel);

			Speaker.speak(text);
		}
			
		private void AddButtons()
		{
			CalibrateButton = FancyButton.FancyButtonFactory(
				FancyButtonType.Wide, FancyButtonVisual.Text, AppResources.Calibrate.ToUpper());
			CalibrateButton.Position = new CCPoint(
				VisibleBoundsWorldspace.MidX - 150f, 
				VisibleBoundsWorldspace.MidY - 50f);
			CalibrateButton.Click_ended += HandleCalibrateClickEnded;
			AddChild(CalibrateButton);

			OkButton = FancyButton.FancyButtonFactory(
				FancyButtonType.Wide, FancyButtonVisual.Text, AppResources.Ok.ToUpper());
			OkButton.Position = new CCPoint(
				VisibleBoundsWorldspace.MidX + 150f, 
				VisibleBoundsWorldspace.MidY - 50f);
			OkButton.Click_ended += HandleOkClickEnded;
			AddChild(OkButton);

			// In uncalibrated mode, OK stays disabled until calibration finishes or the link
			// drops.
			if (DroneUncalibrated)
			{
				OkButton.Disable();
			}
		}
			
		private void HandleOkClickEnded(object sender, System.EventArgs args)
		{
			if (DroneUncalibrated)
			{
				// Resuming mirrors the pause chosen in AddedToScene: the uncalibrated mode paused
				// all children except TopIndicatorLayer, and the other mode paused all other
				// children.
				ResumeOtherLayers();
			}
			else
			{
				EnableAll();
			}

			this.RemoveFromParent(true);
			this.Dispose();
		}

		private void HandleCalibrateClickEnded(object sender, System.EventArgs args)
		{
			// Activate calibration
			App.BLEMessage.MSPquery(MSP.MSP_ACC_CALIBRATION);
			// And wait and see if there is more info
			this.Schedule(ScheduleCalibrationStatusIndicator, ProjectConstants.TimeToUpdateCalibrationText);
		}

		private void ScheduleCalibrationStatusIndicator(float delta)
		{
			string text = string.Empty;
			// The counter cycles through one, two and three dots: ticks 0, 3, 6 and 9 show one
			// dot, ticks 1, 4 and 7 show two, and ticks 2, 5 and 8 show three.
			if (counter % 3 == 0)
			{
				text = AppResources.Calibrating.ToUpper() + " .";
			}
			else if (counter % 3 == 1)
			{
				text = AppResources.Calibrating.ToUpper() + " . .";
			} 
			else if (counter % 3 == 2)
			{
				text = AppResources.Calibrating.ToUpper() + " . . .";
			}

			CalibrationLabel.Text = text;
			counter++;
			// Completion is time-based. After the tenth tick the counter reaches 10 and the drone
			// is reported as calibrated, without reading any reply from the drone. The counter
			// then resets, so another press restarts the cycle.
			if (counter > 9)
			{
				CalibrationLabel.Text = AppResources.DroneCalibrated.ToUpper();
				Speaker.speak(AppResources.DroneCalibrated);
				this.Unschedule(ScheduleCalibrationStatusIndicator);
				counter = 0;
				if (DroneUncalibrated)
				{
					OkButton.Enable();
				}
			}
		}

		private void DisableAll()
		{
			// Pause stops a node's scheduled callbacks and actions, and PauseListeners stops its
			// input listeners, so the covered layers neither animate nor react to touches.
			foreach (var item in GlobalVariables.ControlCocosSharpScene.Children)
			{
				if (item != this)
				{
					item.Pause();
					item.PauseListeners();
				}
			}	
		}

		private void EnableAll()
		{
			foreach (var item in GlobalVariables.ControlCocosSharpScene.Children)
			{
				item.Resume();
				item.ResumeListeners();
			}
		}

		public static void AddLayerToTop()
		{
			// The work is deferred by 0.01 s on IndicatorLayer, and the check for existing
			// children runs when it fires. An existing DroneUncalibratedLayer or
			// BarometerCalibrationLayer stops a new prompt from being stacked on top.
			GlobalVariables.IndicatorLayer.ScheduleOnce((delta) => 
			{
				if (GlobalVariables.IndicatorLayer != null)
				{
					if (GlobalVariables.IndicatorLayer.Children != null)
					{
						foreach (CCNode item in GlobalVariables.IndicatorLayer.Children)
						{
							if (item is DroneUncalibratedLayer)
							{
								return;
							}
							if (item is BarometerCalibrationLayer)
							{
								return;
							}
						}
					}
					GlobalVariables.IndicatorLayer.AddChild(new DroneUncalibratedLayer(true));
					System.Console.WriteLine("Adding calib layer");
				}
			}, 0.01f);

		}

		private void PauseOtherLayers()
		{
			if (GlobalVariables.ControlCocosSharpScene.Children != null)
			{
				foreach (CCNode item in GlobalVariables.ControlCocosSharpScene.Children)
				{
					if (!(item is TopIndicatorLayer))
					{
						item.Pause();
						item.PauseListeners();
					}
				}
			}	
		}

		private void ResumeOtherLayers()
		{
			if (GlobalVariables.ControlCocosSharpScene.Children != null)
			{
				foreach (CCNode item in GlobalVariables.ControlCocosSharpScene.Children)
				{
					if (!(item is TopIndicatorLayer))
					{
						item.Resume();
						item.ResumeListeners();
					}
				}
			}			
		}
	}
}

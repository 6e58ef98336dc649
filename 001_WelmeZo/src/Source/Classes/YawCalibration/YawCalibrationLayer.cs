/*
 * A full-screen layer where the player turns a calibration control and watches a drone sprite
 * rotate with it. Every 0.05 s it copies the control's YawAngle to the sprite's rotation and to
 * the joystick's starting yaw compensation. While the layer is open it pauses the other children
 * of the control scene, and PopOut resumes them before disposing the layer. On the first visit it
 * also opens a three-page tutorial.
 */
using System;
using System.Collections.Generic;

using CocosSharp;

namespace WelmeZo
{
	public class YawCalibrationLayer : CCLayer, IGameLayerInterface
	{
		//Base background
		private MovingBackground Background;

		//Buttons
		private YawCalibrationButton CalibrationButton;

		//Labels
		private CCLabel ExplainLabel;

		//The sprites that indicate the yaw and compass angle
		private CCSprite DroneBackgroundSprite;
		private CCSprite DroneSprite;
		private CCSprite CompassSprite;

		public YawCalibrationLayer() : base()
		{

		}

		protected override void AddedToScene()
		{
			base.AddedToScene();

			AddAssets();
			AddButtons();

			//Continulously update the rotation
			Schedule(ScheduleDroneTurning, 0.05f);

			//Pause all screens beneth
			PauseAll();
		}

		private void AddAssets()
		{
			Background = new MovingBackground();
			Background.Position = VisibleBoundsWorldspace.Center;
			AddChild(Background);

			ExplainLabel = LabelCreator.CreateLabel(WelmeZo.Localization.Resx.AppResources.RotateJoystickToMatchOrientation.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Center);
			ExplainLabel.Position = new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MaxY - 50);
			AddChild(ExplainLabel);

			//Compass stuff
			var dronePosition = new CCPoint(VisibleBoundsWorldspace.MaxX - 250, VisibleBoundsWorldspace.MidY);
			var color = GlobalVariables.CurrentPlayer.GetColor();

			DroneBackgroundSprite = new CCSprite("images/APKA DATA/YAW CALIBRATION/yaw_calibration_drone_light.png");
			DroneBackgroundSprite.Position = dronePosition;
			DroneBackgroundSprite.Color = color;
			AddChild(DroneBackgroundSprite);

			DroneSprite = new CCSprite("images/APKA DATA/YAW CALIBRATION/yaw_calibration_drone.png");
			// The drone is a child of the background sprite and centered in it, so it rotates
			// along with it. The compass at the same position is a sibling and stays fixed.
			DroneSprite.Position = DroneBackgroundSprite.ContentSize.Center;
			DroneBackgroundSprite.AddChild(DroneSprite);

			CompassSprite = new CCSprite("images/APKA DATA/YAW CALIBRATION/yaw_calibration_compass.png");
			CompassSprite.Position = dronePosition;
			CompassSprite.Color = color;
			AddChild(CompassSprite);

			// This runs only while the flag is false. The flag is set and saved before the window
			// is added, so later visits skip the tutorial.
			if (GlobalVariables.CurrentPlayer.YawCalibrationFirstTime == false)
			{
				///Tutorial
				ScheduleOnce((obj) => {

					GlobalVariables.CurrentPlayer.YawCalibrationFirstTime = true;
					Data.Write();

					//Tutorial Window
					List<TutorialScene> tutorialScenes = new List<TutorialScene>();

					tutorialScenes.Add(new MatchOrientationTutorialScene());
					tutorialScenes.Add(new AutoAltitudeTakeoffScene());
					tutorialScenes.Add(new DroneAutoOrientationTutorialScene());

					// The tutorial pages appear in the order they were added.
					AddChild(new TutorialWindow(tutorialScenes.ToArray()));
				}, 0.01f);
			}
		}

		private void AddButtons()
		{
			CalibrationButton = new YawCalibrationButton();
			CalibrationButton.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 250, VisibleBoundsWorldspace.MidY);
			AddChild(CalibrationButton);
		}

		

		private void ScheduleDroneTurning(float delta)
		{
			DroneBackgroundSprite.Rotation = CalibrationButton.YawAngle;
			// Convert.ToInt16 rounds a fractional angle to the nearest whole number, so 12.6
			// becomes 13, and it throws OverflowException outside the Int16 range.
			GlobalVariables.ControlScreenLayer.joystick.StartYawCompensation = Convert.ToInt16(CalibrationButton.YawAngle);
		}

		public void PopIn()
		{
            
		}

		public void PopOut()
        {
            
			// Resumes what PauseAll stopped when the layer entered the scene.
			ResumeAll();
            
			RemoveFromParent();
            Dispose();
            
		}

		public void Reset()
		{

		}

		void PauseAll()
		{
			foreach (CCNode node in GlobalVariables.ControlCocosSharpScene.Children)
			{
				// The check keeps this layer's own schedule running if the layer is itself a
				// direct child of the scene.
				if (node != this)
				{
					node.Pause();
					node.PauseListeners(true);
				}
			}
		}

		void ResumeAll()
		{
			foreach (CCNode node in GlobalVariables.ControlCocosSharpScene.Children)
			{
				if (node != this)
				{
					node.Resume();
					node.ResumeListeners(true);
				}
			}
		}
	}
}

/*
 * Overlay layer for the quick start guide. When it is added, it builds a background, a heading, an
 * exit button and one row per topic, each a label and an info button. It also pauses its parent
 * and the parent's listeners, so the screen underneath stays frozen until PopOut resumes it and
 * disposes this layer. A topic button carries its InfoArray key in Name. HandleInfoClick maps that
 * key to an ordered list of tutorial scenes and opens them in a TutorialWindow.
 */
using System;
using System.Collections.Generic;
using CocosSharp;
using System.Timers;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
	public class InfoLayer : CCLayer,IGameLayerInterface
	{
		MovingBackground Background;
		CCLabel HeadingLabel;
		FancyButton BackspaceButton;

		VerticalMover Scroller;
		List<CCNode> ScrollList = new List<CCNode>();

		/// <summary>
		/// These keys must match the case labels in HandleInfoClick exactly. The array also has to
		/// stay the same length and order as LabelArray, because AddInfos indexes both with the
		/// same i.
		/// </summary>
		string[] InfoArray = new string[]{"BASICS","CHARGING","ALTITUDE CONTROL","THROTTLE CONTROL","STARTING ORIENTATION"};
		/// <summary>
		/// Localized, upper-cased captions that appear on screen, one for each key in InfoArray at
		/// the same index.
		/// </summary>
		string[] LabelArray = new string[]{AppResources.Basics.ToUpper(),AppResources.ChargingBatteries.ToUpper(),AppResources.AltitudeControl.ToUpper(),AppResources.ThrottleControl.ToUpper(),AppResources.StartingOrientation.ToUpper()};

		public InfoLayer()
		{
		}

		protected override void AddedToScene ()
		{
			base.AddedToScene ();

			AddAssets ();
			AddButtons ();
			AddInfos ();

			// The parent is paused last, after all children exist. PopOut reverses this before the
			// layer detaches.
			Parent.Pause ();
			Parent.PauseListeners (true);
		}

		void AddAssets ()
		{
			Background = new MovingBackground ();
			Background.Position = VisibleBoundsWorldspace.Center;
			AddChild (Background, 0);


			HeadingLabel = LabelCreator.CreateLabel (AppResources.QuickstartGuide.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 45, CCTextAlignment.Center);
			HeadingLabel.Position = new CCPoint (VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MaxY - 50f);
			AddChild (HeadingLabel, 0);
		}

		void AddButtons ()
		{
			BackspaceButton = FancyButton.FancyButtonFactory (FancyButtonType.Circle, FancyButtonVisual.Icon, "images/APKA DATA/BUTTON ICONS/exit", 1);
			BackspaceButton.Position = new CCPoint (VisibleBoundsWorldspace.MinX + 45, VisibleBoundsWorldspace.MaxY - 55f);
			BackspaceButton.Click_ended += HandleBackspaceClick;
			AddChild (BackspaceButton, 0);		
		}

		void AddInfos()
		{
			float fontSize = 30;
			float positionX = VisibleBoundsWorldspace.MinX + 150f;
			float positionY = VisibleBoundsWorldspace.MaxY - 150f;
			float step = 75f;

			// Rows are spaced 75 apart from MaxY − 150, so row 2 sits at MaxY − 300.
			for(int i=0; i< InfoArray.Length; i++)
			{
				CCLabel infoLabel = LabelCreator.CreateLabel (LabelArray[i], "fonts/Montserrat-SemiBold.ttf", fontSize, CCTextAlignment.Left);
				// The left-middle anchor makes positionX the label's left edge, which the button
				// placement below depends on.
				infoLabel.AnchorPoint = new CCPoint (0f, 0.5f);
				AddChild (infoLabel, 0);

				FancyButton infoButton = FancyButton.FancyButtonFactory (FancyButtonType.Circle, FancyButtonVisual.Icon, "images/APKA DATA/BUTTON ICONS/info.png", 1f);
				infoButton.Name = InfoArray [i];
				infoButton.Scale = 0.5f;
				infoButton.Click_ended += HandleInfoClick;
				AddChild (infoButton, 0);

				infoLabel.Position = new CCPoint (positionX, positionY - i*step);
				// The button sits 50 past the label's right edge, so a label 200 wide puts it at
				// positionX + 250.
				infoButton.Position = new CCPoint (positionX + infoLabel.ContentSize.Width + 50f, positionY - i*step);

				ScrollList.Add (infoLabel);
				ScrollList.Add (infoButton);
			}

			//Privacy

			CCLabel privacyLabel = LabelCreator.CreateLabel ("PRIVACY POLICY", "fonts/Montserrat-SemiBold.ttf", fontSize, CCTextAlignment.Left);
			privacyLabel.AnchorPoint = new CCPoint (0f, 0.5f);
			// Using LabelArray.Length as the row index puts the privacy row directly under the
			// last topic. With 5 topics it lands at MaxY − 150 − 375.
			privacyLabel.Position = new CCPoint (positionX, positionY - LabelArray.Length*step);
			AddChild (privacyLabel, 0);

			FancyButton privacyButton = FancyButton.FancyButtonFactory (FancyButtonType.Circle, FancyButtonVisual.Icon, "images/APKA DATA/BUTTON ICONS/info.png", 1f);		
			privacyButton.Scale = 0.5f;
			privacyButton.Click_ended += HandlePrivacyClick;
			privacyButton.Position = new CCPoint (positionX + privacyLabel.ContentSize.Width + 50f, positionY - LabelArray.Length*step);
			AddChild (privacyButton, 0);

			// Only the topic labels and buttons are in ScrollList; the privacy row is not. The
			// first item's Y is passed as the starting point, and scrolling is switched off right
			// after.
			Scroller = new VerticalMover (ScrollList, ScrollList[0].PositionY, 200f);
			AddChild (Scroller,0);
			Scroller.EnableScrolling = false;
		}

		void HandlePrivacyClick (object sender, EventArgs e)
		{
			Xamarin.Forms.Device.OpenUri (new Uri ("http://www.drone-app.example/privacy-policy.html"));
		}

		void HandleInfoClick (object sender, EventArgs e)
		{
			System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch ();
			sw.Start ();

			string senderName = string.Empty;

			// A sender that is not a Button leaves the name empty. No case matches then, the list
			// stays empty and no window opens.
			if (sender is Button) {
				senderName = (sender as Button).Name;
			}

			List<TutorialScene> SceneList = new List<TutorialScene>();

			switch (senderName) {
			case "BASICS":
				SceneList.Add (new BatteryIntoDroneTutorialScene ());
				SceneList.Add (new ConnectDroneTutorialScene ());
				SceneList.Add (new RemoveDroneBatteryTutorialScene ());          
				break;		
			case "CHARGING":
				SceneList.Add (new BatteryIntoBaseTutorialScene ());
				SceneList.Add (new BaseChargingOneBatteryTutorialScene ());
				break;
			case "ALTITUDE CONTROL":
				SceneList.Add (new DroneStartPositionScene ());
				SceneList.Add (new AutoAltitudeTakeoffScene ());
				SceneList.Add (new BasicControlsSceneRoll ());
				SceneList.Add (new BasicControlsScenePitch ());
				SceneList.Add (new AutoAltitudeLandScene ());
				break;
			case "THROTTLE CONTROL":
				SceneList.Add (new DroneStartPositionScene ());
				SceneList.Add (new ManualThrottleDescription());
				SceneList.Add (new ManualThrottleStart ());
				SceneList.Add (new BasicControlsSceneRoll ());
				SceneList.Add (new BasicControlsScenePitch ());
				SceneList.Add (new ManualThrottleLand ());
				break;
			case "STARTING ORIENTATION":
				SceneList.Add (new MatchOrientationTutorialScene ());
				SceneList.Add (new AutoAltitudeTakeoffScene ());
				SceneList.Add (new DroneAutoOrientationTutorialScene ());
				break;
			}

			// The scenes are passed in the order they were added, which is the order the tutorial
			// plays them.
			if (SceneList.Count>0) AddChild (new TutorialWindow (SceneList.ToArray ()),0);

			sw.Stop ();
		}

		void HandleBackspaceClick (object sender, EventArgs e)
		{
			PopOut ();
		}

		public void PopIn(){}

		public void PopOut()
		{	
			// Parent is used before RemoveFromParent detaches this layer, and Dispose comes last,
			// once nothing refers to it.
			Parent.Resume ();
			Parent.ResumeListeners (true);
			RemoveFromParent (true);
			Dispose ();
		}

		public void Reset(){}
	}
}

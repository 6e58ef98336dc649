/*
 * Shows the control-mode chooser: a title, a back button and two large mode buttons that slide in
 * from the sides on entry and slide back out before the layer is swapped. AddedToScene builds the
 * label and buttons, then PopIn stores the slide actions in LeftAction and RightAction, which
 * PopOut later reverses, so PopOut relies on PopIn having run first. PopOut chains the title fade
 * to either ReplaceLayer or a caller-supplied action, and ReplaceLayer removes and disposes this
 * layer before attaching any successor to the shared control scene.
 */
using System;
using CocosSharp;
using WelmeZo.Localization.Resx;
using Xamarin.Forms;

namespace WelmeZo
{
	public class ChooseFreerideLayer : CCLayer, IGameLayerInterface
	{
		private Button BackspaceButton;
		private CCLabel ChooseModeLabel;
		LevelButton ManualControlButton;
        LevelButton CameraControlButton;
		private Button CalibrateButton;
		private CCLabel CalibrateLabel;

		public ChooseFreerideLayer()
		{
		}

		#region Initialization

		protected override void AddedToScene()
		{
			base.AddedToScene();
			AddAssets();
			AddButtons();
			PopIn();
            AppAnalytics.SetScreenName();
		}

		private void AddAssets()
		{
			ChooseModeLabel = LabelCreator.CreateLabel(AppResources.ChooseControlMode.ToUpper(),
				ProjectConstants.FontSemiBold,
				ProjectConstants.FontSizeExtraBig,
				CCTextAlignment.Center);
			ChooseModeLabel.Position = new CCPoint(VisibleBoundsWorldspace.MidX,
				VisibleBoundsWorldspace.MaxY - 50f);
			// The title starts fully transparent so that the fade in PopIn reveals it.
			ChooseModeLabel.Opacity = 0;
			ChooseModeLabel.Scale = 0.9f;
			AddChild(ChooseModeLabel);
		}
			
		private void AddButtons()
		{
            this.BackspaceButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon, "images/APKA DATA/BUTTON ICONS/exit");
			this.BackspaceButton.Position = new CCPoint(this.VisibleBoundsWorldspace.MinX + 45f, this.VisibleBoundsWorldspace.MaxY - 55);
			BackspaceButton.Click_ended += HandleBackspaceClick;
			AddChild(this.BackspaceButton);

			CalibrateButton = new Button(ProjectConstants.TrackerCalibrationBtn);
			CalibrateButton.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 75f, VisibleBoundsWorldspace.MaxY - 75f);
			CalibrateButton.Scale = .5f;
			CalibrateButton.Click_ended += HandleCalibrateClick;

			// The resource string holds a literal backslash-n sequence, which is turned into a
			// real line break here.
			CalibrateLabel = LabelCreator.CreateLabel(AppResources.TrackerCalibration.Replace(@"\n", "\n").ToUpper(),
				ProjectConstants.FontSemiBold,
				ProjectConstants.FontSizeSmall,
				CCTextAlignment.Center);
			CalibrateLabel.HorizontalAlignment = CCTextAlignment.Center;
			CalibrateLabel.Scale = 0.75f;
			CalibrateLabel.Position = new CCPoint(CalibrateButton.PositionX,CalibrateButton.PositionY - 60f);

			// Both mode buttons sit this far either side of centre, and the same offset is passed
			// to DrawOutlines; for example, the manual button lands at MidX - 125 and the camera
			// button at MidX + 125.
			float PosAdjust = 125f;
			LevelButton.DrawOutlines(this,2, VisibleBoundsWorldspace, PosAdjust);

			ManualControlButton = new LevelButton(
				new CCSprite("images/APKA DATA/CHOOSE FREEFLIGHT/joystick_mode.png"),
                AppResources.ManualControl.ToUpper());
			ManualControlButton.Position = new CCPoint(VisibleBoundsWorldspace.MidX - PosAdjust, 
				VisibleBoundsWorldspace.MidY);
			ManualControlButton.Click_ended += HandleManualClick;
			AddChild(ManualControlButton);

            CameraControlButton = new LevelButton(
				new CCSprite("images/APKA DATA/CHOOSE FREEFLIGHT/camera_mode.png"),
                AppResources.ComingSoon.ToUpper());
            CameraControlButton.Position = new CCPoint(VisibleBoundsWorldspace.MidX + PosAdjust,
                VisibleBoundsWorldspace.MidY);
            CameraControlButton.Click_ended += HandleFollowClick;
			// Camera mode stays disabled unless the current player has the developer password set;
			// even when it is enabled, its handler only announces that it is coming soon.
			if (!GlobalVariables.CurrentPlayer.DevPasswordSet)
			{
				CameraControlButton.Disable();
			}
            AddChild(CameraControlButton);


		}


		#endregion

		private void HandleCalibrateClick(object sender, EventArgs args)
		{
		    Speaker.speak(AppResources.ComingSoon);
		}

		#region Controls setup
		private void HandleBackspaceClick(object sender, EventArgs args)
		{
		    PopOut(new IntroLayer());
		}



		void HandleManualClick(object sender, EventArgs e)
		{
			// Manual mode proceeds only when the shared ControlScreenLayer is already a child of
			// the control scene; otherwise the click does nothing. The action removes this layer
			// with no replacement and then animates ControlScreenLayer in, instead of adding a new
			// layer.
			if (GlobalVariables.ControlCocosSharpScene.Children.Contains(GlobalVariables.ControlScreenLayer))
			{
				Action action = () =>
				{
					ReplaceLayer(null);
					GlobalVariables.ControlScreenLayer.PopIn();
				};
                PopOut(null, action);
			}
		}

        void HandleFollowClick(object sender, EventArgs e)
		{
			Speaker.speak(AppResources.ComingSoon);
		}
		#endregion

		#region Animating scene
		CCFiniteTimeAction RightAction;
		CCFiniteTimeAction LeftAction;
		float TimeToTake = 0.25f;
		public void PopIn()
		{
			// Each button is first pushed 500 units outward from its final spot and then moved
			// back by the same amount, so the manual button travels from MidX - 625 to MidX - 125
			// while fading in over 0.25 s.
			float PosAdjust = 500f;
			ManualControlButton.PositionX -= PosAdjust;
			CameraControlButton.PositionX += PosAdjust;

			CCFadeIn fade = new CCFadeIn(TimeToTake);
			CCEaseIn leftEase = new CCEaseIn(new CCMoveBy(TimeToTake, new CCPoint(PosAdjust, 0)), TimeToTake);
			CCEaseIn rightEase = new CCEaseIn(new CCMoveBy(TimeToTake, new CCPoint(-PosAdjust, 0)), TimeToTake);

			LeftAction = new CCSpawn(fade, leftEase);
			RightAction = new CCSpawn(fade, rightEase);
			ManualControlButton.RunAction(LeftAction);
			CameraControlButton.RunAction(RightAction);
			ChooseModeLabel.RunAction(fade);
		}

		public void PopOut(){}

		public void Reset(){}

		public void PopOut(CCLayer newLayer, Action action = null)
		{
			// Reversing the stored spawns fades each button out and moves it 500 units back
			// outward.
			ManualControlButton.RunAction(LeftAction.Reverse());
			CameraControlButton.RunAction(RightAction.Reverse());
			CCFadeOut fade = new CCFadeOut(TimeToTake);
			CCSequence seq;
			// With no custom action the sequence ends in ReplaceLayer(newLayer); with one, that
			// action runs instead and newLayer is ignored. Only the title's fade sets the timing,
			// so the switch happens after 0.25 s.
			if (action == null)
			{
				seq = new CCSequence(fade, new CCCallFunc(() => ReplaceLayer(newLayer)));
			}
			else {
				seq = new CCSequence(fade, new CCCallFunc(action));
			}
			ChooseModeLabel.RunAction(seq);
		}

		private void ReplaceLayer(CCLayer newLayer)
		{
			// The layer is detached and disposed first; the successor is attached through
			// GlobalVariables, so that step does not need this layer. A null successor means
			// nothing is added.
			this.RemoveFromParent();
			this.Dispose();
			if (newLayer != null)
			{
				GlobalVariables.ControlCocosSharpScene.AddChild(newLayer);
			}
		}
		#endregion

	}
}

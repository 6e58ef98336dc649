/*
 * Banner that slides down from above the screen to report a lost drone connection, with a
 * countdown from 20 and a spinning loading icon. The static GenerateMessageIndicator creates one
 * instance on the global indicator layer, guarded by the static IsActive flag. It records the
 * instance in CurrentIndicator so that RemoveIndicator can hide it. Once the banner is added, two
 * schedules run: the countdown text drops by one each second, and every half second
 * App.BluetoothLE.Connected is checked to decide whether to hide. Hiding clears the static state
 * and slides the node back up before it removes itself.
 */
using System;
using CocosSharp;
using System.Timers;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
	public class ConnectionLostIndicator : CCNode
	{
		private CCSprite BackgroundSprite;
		private CCSprite LeftHolderSprite;
		private CCSprite LeftHolderLightSprite;

		private CCSprite RightHolderSprite;
		private CCSprite RightHolderLightSprite;

		private CCLabel TextLabel;

		private CCSprite LoadingSprite;

		/// <summary>
		/// Decremented once per second by ScheduleCountDown and frozen at 0.
		/// </summary>
		private int TimeRemaining = 20;

		private static ConnectionLostIndicator CurrentIndicator;

		/// <summary>
		/// Set true before the node is created and false in HideIndicator; while true, new
		/// indicators are not generated.
		/// </summary>
		public static bool IsActive { get; private set; }

		public ConnectionLostIndicator()
		{

		}

		protected override void AddedToScene()
		{
			base.AddedToScene();

			// Requires GlobalVariables.CurrentPlayer to be set; its colour tints the background
			// and both holder lights.
			CCColor3B color = GlobalVariables.CurrentPlayer.GetColor();

			// Main part
			BackgroundSprite = new CCSprite("images/APKA DATA/POPUP INFO/backlight_new.png");
			BackgroundSprite.Position = ContentSize.Center;
			BackgroundSprite.Color = color;
			AddChild(BackgroundSprite);

			LeftHolderSprite = new CCSprite("images/APKA DATA/POPUP INFO/left_holder.png");
			AddChild(LeftHolderSprite);

			LeftHolderLightSprite = new CCSprite("images/APKA DATA/POPUP INFO/left_holder_light.png");
			LeftHolderLightSprite.Position = LeftHolderSprite.ContentSize.Center;
			LeftHolderLightSprite.Color = color;
			LeftHolderSprite.AddChild(LeftHolderLightSprite);

			RightHolderSprite = new CCSprite("images/APKA DATA/POPUP INFO/right_holder.png");
			AddChild(RightHolderSprite);

			RightHolderLightSprite = new CCSprite("images/APKA DATA/POPUP INFO/right_holder_light.png");
			RightHolderLightSprite.Position = RightHolderSprite.ContentSize.Center;
			RightHolderLightSprite.Color = color;
			RightHolderSprite.AddChild(RightHolderLightSprite);


			TextLabel = LabelCreator.CreateLabel($"{AppResources.DroneConnectionLost.ToUpper()}\n{AppResources.Reconnecting.ToUpper()} {TimeRemaining}", LabelCreator.FONT_NAME, LabelCreator.FONT_TEXT);
			TextLabel.AnchorPoint = new CCPoint(0f, CCPoint.AnchorMiddle.Y);
			AddChild(TextLabel);

			LoadingSprite = new CCSprite("images/APKA DATA/POPUP INFO/loading_logo.png");
			LoadingSprite.RepeatForever(new CCRotateBy(2, -360));
			AddChild(LoadingSprite);

			// Set positions 
			float texSize = TextLabel.ContentSize.Width + 80 + 40;
			float mainSize = BackgroundSprite.ContentSize.Width;
			float scaleSize = texSize / mainSize;
			BackgroundSprite.ScaleX = scaleSize;

			// Positions are relative to the node origin. The left-anchored text starts 30 in from
			// the stretched left edge, and the spinner sits 40 past the text's right end.
			TextLabel.Position = new CCPoint(-BackgroundSprite.ScaledContentSize.Width / 2f + 30, 0);
			LoadingSprite.Position = new CCPoint(TextLabel.PositionX + TextLabel.ContentSize.Width + 40, -3);

			float diff = 13;
			// The holders sit at the stretched background's edges, pulled inward by 13 times the
			// scale so that they follow the stretch.
			LeftHolderSprite.Position = new CCPoint(-BackgroundSprite.ScaledContentSize.Center.X + diff * scaleSize, ContentSize.Center.Y);
			RightHolderSprite.Position = new CCPoint(BackgroundSprite.ScaledContentSize.Center.X - diff * scaleSize, ContentSize.Center.Y);

			// The node starts 100 above the visible top, and StartShow slides it to 30 below the
			// top in 0.75 s.
			this.Position = new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MaxY + 100);
			this.StartShow();
			this.Schedule(ScheduleRemove, 0.5f);
			this.Schedule(ScheduleCountDown, 1f);
		}

		private void StartShow()
		{
			float time = 0.75f;
			CCMoveTo moveIn = new CCMoveTo(time, new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MaxY - 30f));

			this.RunAction(moveIn);
		}

		private void StartHide()
		{
			float time = 0.75f;
			CCMoveTo moveOut = new CCMoveTo(time, new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MaxY + 100));
			// CCRemoveSelf detaches the node only after it has moved off screen.
			CCSequence sequence = new CCSequence(moveOut, new CCRemoveSelf());

			RunAction(sequence);
		}

		private void ScheduleRemove(float delta)
		{
			if (!App.BluetoothLE.Connected)
			{
				this.HideIndicator();
			}
		}

		private void ScheduleCountDown(float delta)
		{
			TimeRemaining--;
			TextLabel.Text = $"{AppResources.DroneConnectionLost.ToUpper()}\n{AppResources.Reconnecting.ToUpper()} {TimeRemaining}";

			// Stopping at 0 keeps the label from showing negative numbers.
			if (TimeRemaining == 0)
			{
				this.Unschedule(ScheduleCountDown);
			}
		}

		private void HideIndicator()
		{
			// Unscheduling the check first keeps it from calling HideIndicator again while the
			// node slides out.
			this.Unschedule(ScheduleRemove);

			IsActive = false;
			CurrentIndicator = null;
			StartHide();
		}

		#region Statics Methods

		public static void GenerateMessageIndicator()
		{
			// The work is deferred 0.1 s on ControlScreenLayer, so IsActive is read when the
			// callback runs. A second call made before then finds IsActive already set, provided
			// the first callback has run.
			GlobalVariables.ControlScreenLayer.ScheduleOnce((obj) =>
			{
				if (IsActive)
				{
					return;
				}

				// Without an indicator layer nothing happens, and IsActive stays false so that a
				// later call can try again.
				if (GlobalVariables.IndicatorLayer != null)
				{
					Speaker.speak(AppResources.DroneConnectionLost);
					IsActive = true;
					GlobalVariables.AudioEngine.PlaySound("statusBarShow.mp3");
					ConnectionLostIndicator newIndicator = new ConnectionLostIndicator();
					CurrentIndicator = newIndicator;
					// The z-order int.MaxValue draws the banner above the layer's other children.
					GlobalVariables.IndicatorLayer.AddChild(newIndicator, int.MaxValue);
				}

			}, 0.1f);
		}

		public static void RemoveIndicator()
		{
			if (IsActive)
			{
				// HideIndicator clears both IsActive and CurrentIndicator, so repeated calls do
				// nothing.
				CurrentIndicator?.HideIndicator();
			}
		}

		#endregion
	}
}

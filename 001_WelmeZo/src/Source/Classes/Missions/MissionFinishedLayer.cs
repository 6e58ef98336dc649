/*
 * Overlay shown when a mission ends, in a success or failure form chosen by the flag passed to the
 * constructor. On entering the scene it builds its visuals and buttons, records completion or
 * plays a failure sound, and pauses its parent along with the parent's listeners so play
 * underneath stops. Both OK and Try again end in PopOut, which resumes the parent and disposes the
 * overlay; Try again first restarts the same mission and its timer.
 */
using System;

using CocosSharp;

using WelmeZo.Localization.Resx;

namespace WelmeZo
{
	public class MissionFinishedLayer : CCLayer, IGameLayerInterface
	{
		//Background
		private MovingBackground Background;
		private PlayerColorSprite OutlineSprite;

		//Buttons
		private FancyButton OKButton;
		private FancyButton TryAgainButton;

		//Labels
		private CCLabel MissionStatusLabel;
		private CCLabel MissionNameLabel;
		private CCLabel OutOfTimeLabel;

		private FreeFlightMissionAttribute TimeAttribute;
		private FreeFlightMissionAttribute RewardAttribute;

		MissionBase Mission;
		Boolean Success;

		public MissionFinishedLayer(MissionBase mission, bool success) : base()
		{
			this.Mission = mission;
			this.Success = success;
		}

		protected override void AddedToScene()
		{
			base.AddedToScene();

			AddAssets();
			AddButtons();

			// The mission is completed as soon as the success overlay appears, not when OK is
			// pressed.
			if (Success)
			{
				//Mission successful
				
				GlobalVariables.CurrentPlayer.PlayerMissionSystem.CompleteActiveMission();

				GlobalVariables.AudioEngine.PlaySound("missionCompleted.mp3");
			}
			else
			{
				//Mission failed
				GlobalVariables.AudioEngine.PlaySound("missionFailed.mp3");
			}

			//Pause all underlying layers
			Parent.Pause();
			Parent.PauseListeners(true);
		}

		private void AddAssets()
		{
			Background = new MovingBackground();
			Background.Position = VisibleBoundsWorldspace.Center;
			AddChild(Background);

			//Add outline
			string outlineFilepath = Success ? "FREE FLIGHT MISSIONS/mission_done_outline.png" : "FREE FLIGHT MISSIONS/mission_failed_outline.png";

			OutlineSprite = new PlayerColorSprite(outlineFilepath);
			OutlineSprite.Position = ContentSize.Center;
			AddChild(OutlineSprite);

			//Mission Failed Label
			MissionStatusLabel = LabelCreator.CreateLabel(AppResources.YouFailed.ToUpper()+"!", "fonts/Montserrat-SemiBold.ttf", 45, CCTextAlignment.Center);
			MissionStatusLabel.Position = ContentSize.Center;
			AddChild(MissionStatusLabel);

			//Change to the success text
			if (Success)
			{
				// The label is built with the failure text and is overwritten here on success.
				MissionStatusLabel.Text = AppResources.Done.ToUpper()+"!";
			}

			//Mission Name Label
			MissionNameLabel = LabelCreator.CreateLabel(Mission.MissionName, "fonts/Montserrat-SemiBold.ttf", 30, CCTextAlignment.Center);
			MissionNameLabel.Position = new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MidY + 150);
			MissionNameLabel.Color = GlobalVariables.CurrentPlayer.GetColor();
			AddChild(MissionNameLabel);

			//Out Of Time Label
			OutOfTimeLabel = LabelCreator.CreateLabel(AppResources.OutOfTime.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 30, CCTextAlignment.Center);
			// OutOfTimeLabel and TimeAttribute share the spot 75 below the middle, and only one of
			// them is added, depending on Success. Both are created either way.
			OutOfTimeLabel.Position = new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MidY - 75);
			if (!Success)
			{
				AddChild(OutOfTimeLabel);
			}

			//Time & Reward Labels
			TimeAttribute = new FreeFlightMissionAttribute("images/APKA DATA/FREE FLIGHT MISSIONS/mission_time_icon.png", (Mission.TimeTaken / 1000).ToString() + " " + AppResources.Seconds.ToUpper(), 15f);
			// Anchoring at the left edge makes the time and reward rows line up from MidX - 100.
			TimeAttribute.AnchorPoint = new CCPoint(0, 0.5f);
			TimeAttribute.Position = new CCPoint(VisibleBoundsWorldspace.MidX - 100, VisibleBoundsWorldspace.MidY - 75);
			if (Success)
			{
				AddChild(TimeAttribute);
			}

			RewardAttribute = new FreeFlightMissionAttribute("images/APKA DATA/FREE FLIGHT MISSIONS/mission_credit_icon.png", "+"+Mission.Reward.ToString() + " " + AppResources.Credits.ToUpper(), 15f);
			RewardAttribute.AnchorPoint = new CCPoint(0, 0.5f);
			RewardAttribute.Position = new CCPoint(VisibleBoundsWorldspace.MidX - 100, VisibleBoundsWorldspace.MidY - 125);
			if (Success)
			{
				AddChild(RewardAttribute);
			}
		}

		private void AddButtons()
		{
			OKButton = FancyButton.FancyButtonFactory(FancyButtonType.Wide, FancyButtonVisual.Text, AppResources.Ok.ToUpper(), 1f);
			OKButton.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 200, VisibleBoundsWorldspace.MinY + 60);
			OKButton.Click_ended += HandleOKClick;
			AddChild(OKButton);

			TryAgainButton = FancyButton.FancyButtonFactory(FancyButtonType.Wide, FancyButtonVisual.Text, AppResources.TryAgain.ToUpper(), 1f);
			// Try again sits to the left of OK and is added only when the mission failed, though
			// its handler is attached either way.
			TryAgainButton.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 475, VisibleBoundsWorldspace.MinY + 60);
			TryAgainButton.Click_ended += HandleTryAgainButton;
			if (!Success)
			{
				AddChild(TryAgainButton);
			}

		}

		private void HandleOKClick(object sender, EventArgs e)
		{
			// On success the mission was already completed in AddedToScene; on failure the active
			// mission is cleared here.
			if (!Success)
			{
				//Remove active mission
				GlobalVariables.CurrentPlayer.PlayerMissionSystem.ActiveMission = null;
			}

			PopOut();
		}

		private void HandleTryAgainButton(object sender, EventArgs e)
		{
			// Restarts the same mission object: the timer is given the mission's full duration and
			// reset, the mission is set up again, and the countdown starts before the overlay
			// closes.
			GlobalVariables.ControlScreenLayer.MissionTimerLabel.StartingValue = (Int32)Mission.MissionDuration;
			GlobalVariables.ControlScreenLayer.MissionTimerLabel.resetTimer();

			Mission.SetupMission();
			GlobalVariables.ControlScreenLayer.StartCountdown();

			PopOut();
		}

		public void PopIn()
		{

		}

		public void PopOut()
		{
			// Undoes the pause from AddedToScene. After removal and Dispose the layer must not be
			// used again.
			Parent.Resume();
			Parent.ResumeListeners(true);

			RemoveFromParent();
			Dispose();
		}

		public void Reset()
		{

		}
	}
}

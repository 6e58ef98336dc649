/*
 * Seven tutorial scenes share BaseRaceMultiplayerScene and differ only in AddedToScene. Each step
 * follows base.AddedToScene: the scene shows, hides or moves some inherited sprites, sets the game
 * name and the instruction from localized resources in upper case, and passes FadeAllWithException
 * the nodes exempted from it. What a scene teaches lies in which nodes are visible and which of
 * them are on that list.
 */
using CocosSharp;
using System.Collections.Generic;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
	public class BaseDistributionRaceScene : BaseRaceMultiplayerScene
	{
		public BaseDistributionRaceScene()
		{
		}

		protected override void AddedToScene()
		{
			base.AddedToScene();

			// Four checkpoints are shown and the add sprite hidden, so the track looks fully laid
			// out.
			Checkpoint3.Visible = true;
			Checkpoint4.Visible = true;
			AddCheckpointSprite.Visible = false;

			GameNameLabel.Text = AppResources.RaceTrack.ToUpper();
			Label.Text = AppResources.BaseDistributionRace.ToUpper();

			// Any node not named here, for example DeleteSprite, is not exempted from the fade.
			var nodesToShowAfterFade = new List<CCNode>
			{
				GameNameLabel, Label,
				RaceTrackLabel,
				Checkpoint1, Checkpoint2, Checkpoint3, Checkpoint4
			};

			FadeAllWithException(nodesToShowAfterFade);
		}
	}

	public class AddBaseRaceScene : BaseRaceMultiplayerScene
	{
		public AddBaseRaceScene()
		{
		}

		protected override void AddedToScene()
		{
			base.AddedToScene();

			// The checkpoint info is shown and kept together with the add sprite, next to the
			// first two checkpoints.
			RaceCheckpointInfo.Visible = true;

			GameNameLabel.Text = AppResources.RaceTrack.ToUpper();
			Label.Text = AppResources.AddBase.ToUpper();

			var nodesToShowAfterFade = new List<CCNode>
			{
				GameNameLabel, Label,
				RaceTrackLabel,
				Checkpoint1, Checkpoint2,
				AddCheckpointSprite, RaceCheckpointInfo
			};

			FadeAllWithException(nodesToShowAfterFade);
		}
	}

	public class DeleteBaseRaceScene : BaseRaceMultiplayerScene
	{
		public DeleteBaseRaceScene()
		{
		}

		protected override void AddedToScene()
		{
			base.AddedToScene();

			Checkpoint3.Visible = true;
			// The add sprite takes the fourth checkpoint's place, beside the third; it is left out
			// of the exempted nodes below, while the delete sprite stays.
			AddCheckpointSprite.PositionX = Checkpoint4.PositionX;
			DeleteSprite.Visible = true;
			RaceCheckpointInfo.Visible = true;

			GameNameLabel.Text = AppResources.RaceTrack.ToUpper();
			Label.Text = AppResources.DeleteBase.ToUpper();

			var nodesToShowAfterFade = new List<CCNode>
			{
				GameNameLabel, Label,
				RaceTrackLabel,
				Checkpoint1, Checkpoint2, Checkpoint3,
				DeleteSprite, RaceCheckpointInfo
			};

			FadeAllWithException(nodesToShowAfterFade);
		}
	}

	public class ChangeBaseColorRaceScene : BaseRaceMultiplayerScene
	{
		public ChangeBaseColorRaceScene()
		{
		}

		protected override void AddedToScene()
		{
			base.AddedToScene();

			Checkpoint3.Visible = true;
			// Same layout as the delete scene, but without the delete sprite and with the add
			// sprite also left off the exempted nodes.
			AddCheckpointSprite.PositionX = Checkpoint4.PositionX;
			RaceCheckpointInfo.Visible = true;

			GameNameLabel.Text = AppResources.RaceTrack.ToUpper();
			Label.Text = AppResources.ChangeBaseColor.ToUpper();

			var nodesToShowAfterFade = new List<CCNode>
			{
				GameNameLabel, Label,
				RaceTrackLabel,
				Checkpoint1, Checkpoint2, Checkpoint3,
				RaceCheckpointInfo
			};

			FadeAllWithException(nodesToShowAfterFade);
		}
	}

	public class StartRaceScene : BaseRaceMultiplayerScene
	{
		public StartRaceScene()
		{
		}

		protected override void AddedToScene()
		{
			base.AddedToScene();

			// Nothing is shown or moved; only the first two checkpoints and the track label are
			// exempted.
			GameNameLabel.Text = AppResources.Race.ToUpper();
			Label.Text = AppResources.RaceStarting.ToUpper();

			var nodesToShowAfterFade = new List<CCNode>
			{
				GameNameLabel, Label,
				RaceTrackLabel,
				Checkpoint1, Checkpoint2
			};

			FadeAllWithException(nodesToShowAfterFade);
		}
	}

	public class CheckpointPickUpRaceScene : BaseRaceMultiplayerScene
	{
		public CheckpointPickUpRaceScene()
		{
		}

		protected override void AddedToScene()
		{
			base.AddedToScene();

			// The same layout as BaseDistributionRaceScene, under the race name and the collect
			// instruction.
			Checkpoint3.Visible = true;
			Checkpoint4.Visible = true;
			AddCheckpointSprite.Visible = false;

			GameNameLabel.Text = AppResources.Race.ToUpper();
			Label.Text = AppResources.CollectCheckpoints.ToUpper();

			var nodesToShowAfterFade = new List<CCNode>
			{
				GameNameLabel, Label,
				RaceTrackLabel,
				Checkpoint1, Checkpoint2, Checkpoint3, Checkpoint4
			};

			FadeAllWithException(nodesToShowAfterFade);
		}
	}

	public class RaceInProgressRaceScene : BaseRaceMultiplayerScene
	{
		public RaceInProgressRaceScene()
		{
		}

		protected override void AddedToScene()
		{
			base.AddedToScene();

			GameNameLabel.Text = AppResources.Race.ToUpper();
			Label.Text = AppResources.RaceCompletedYouCanLandNow.ToUpper();

			// The lap counter nodes are exempted here in place of the track label.
			var nodesToShowAfterFade = new List<CCNode>
			{
				GameNameLabel, Label,
				LapCount, LapOutline, LapCountLabel,
				LapCountSprite,
				Checkpoint1, Checkpoint2
			};

			FadeAllWithException(nodesToShowAfterFade);
		}
	}
}

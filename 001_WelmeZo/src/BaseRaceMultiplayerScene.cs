/*
 * Builds the settings screen for multiplayer race modes. BaseRaceMultiplayerScene lays out a
 * race-track row of four checkpoint slots and three option rows. Each option row has a
 * right-anchored caption, with a background, an outline and an icon or count stacked to its right,
 * and a hidden description label. Four small subclasses reuse that layout: each sets the scene
 * title, reveals one description where it has one, and passes the nodes of that step to
 * FadeAllWithException. AddAssets creates every node, and AdjustFor16To9 later shifts nodes and
 * recomputes the stacked positions, so it relies on AddAssets having run.
 */
using System;
using CocosSharp;
using System.Collections.Generic;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
    public class ChangeColorRaceScene : BaseRaceMultiplayerScene
    {
		public ChangeColorRaceScene()
		{
		}

		/// <summary>
		/// Calls base.AddAssets first so the race nodes exist. Unlike the other three subclasses,
		/// this one works in AddAssets rather than AddedToScene, and it starts the color change
		/// after the fade list has been passed on.
		/// </summary>
		protected override void AddAssets()
		{
			base.AddAssets();

			GameNameLabel.Text = AppResources.ChangeColor.ToUpper();

			// The list holds only the title and the color picker pair; none of the race-row nodes
			// built by base.AddAssets are in it.
			var nodesToShowAfterFade = new List<CCNode>
			{
				GameNameLabel,
				ColorPickerSprite, ColorPickerBackgroundSprite
			};

			FadeAllWithException(nodesToShowAfterFade);

			StartColorChange();
		}
	}

    public class LapInfoRaceScene : BaseRaceMultiplayerScene
    {
		public LapInfoRaceScene()
		{
		}

		protected override void AddedToScene()
		{
			base.AddedToScene();

			// LapInfo is created hidden by AddAssets, so this line depends on AddAssets having run
			// by the time base.AddedToScene returns; otherwise LapInfo is null here.
			LapInfo.Visible = true;

			GameNameLabel.Text = AppResources.Laps.ToUpper();

			// The list names the whole lap row (caption, count, outline, background) together with
			// the revealed description.
			var nodesToShowAfterFade = new List<CCNode>
			{
				GameNameLabel,
				LapInfo,
				LapCount, LapOutline, LapCountLabel,
			    LapCountSprite
			};

			FadeAllWithException(nodesToShowAfterFade);
		}
	}

	public class DeathRaceInfoRaceScene : BaseRaceMultiplayerScene
	{
		public DeathRaceInfoRaceScene()
		{
		}

		protected override void AddedToScene()
		{
			base.AddedToScene();

			DeathRaceInfo.Visible = true;

			// The field names and the on-screen titles differ: DeathRace* nodes are captioned with
			// the Weapons text, and Mortality* nodes with the DeathRace text.
			GameNameLabel.Text = AppResources.Weapons.ToUpper();

			var nodesToShowAfterFade = new List<CCNode>
			{
				GameNameLabel,
				DeathRaceInfo,
				DeathRaceLabel, DeathRaceSprite, DeathRaceOutline,
				DeathRaceSkullSprite
			};

			FadeAllWithException(nodesToShowAfterFade);
		}
	}

	public class MortalityInfoRaceScene : BaseRaceMultiplayerScene
	{
		public MortalityInfoRaceScene()
		{
		}

		protected override void AddedToScene()
		{
			base.AddedToScene();

			MortalityInfo.Visible = true;

			// Matches MortalityLabel, which uses the same DeathRace resource.
			GameNameLabel.Text = AppResources.DeathRace.ToUpper();

			var nodesToShowAfterFade = new List<CCNode>
			{
				GameNameLabel,
				MortalityInfo,
				MortalityLabel, MortalitySprite, MortalityOutline,
				MortalityGraveSprite
			};

			FadeAllWithException(nodesToShowAfterFade);
		}
	}

	public class BaseRaceMultiplayerScene : BaseMultiplayerScene
	{
		protected PlayerColorSprite Outline;

		protected CCLabel RaceTrackLabel;

		protected CCLabel LapCountLabel;
		protected CCSprite LapCountSprite;
		protected PlayerColorSprite LapOutline;
		protected CCLabel LapCount;

		protected CCLabel DeathRaceLabel;
		protected CCSprite DeathRaceSprite;
		protected PlayerColorSprite DeathRaceOutline;
		protected CCSprite DeathRaceSkullSprite;

		protected CCLabel MortalityLabel;
		protected CCSprite MortalitySprite;
		protected PlayerColorSprite MortalityOutline;
		protected CCSprite MortalityGraveSprite;

		/// <summary>
		/// These are four race-track slots spaced 95 apart, and only the first two start visible.
		/// </summary>
		protected RaceCheckpointSprite Checkpoint1;
		protected RaceCheckpointSprite Checkpoint2;
		protected RaceCheckpointSprite Checkpoint3;
		protected RaceCheckpointSprite Checkpoint4;

		protected CCSprite AddCheckpointSprite;
		protected CCSprite DeleteSprite;

		protected CCLabel RaceCheckpointInfo;

		protected CCLabel LapInfo;
		protected CCLabel DeathRaceInfo;
		protected CCLabel MortalityInfo;

		public BaseRaceMultiplayerScene()
		{
		}

		protected override void AddedToScene()
		{
			base.AddedToScene();
		}

		protected override void AddAssets()
		{
			base.AddAssets();

			Outline = new PlayerColorSprite("MULTIPLAYER/outline.png");
			Outline.Position = VisibleBoundsWorldspace.Center;
			AddChild(Outline);

			RaceTrackLabel = LabelCreator.CreateLabel(AppResources.RaceTrack.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Left);
			RaceTrackLabel.AnchorPoint = new CCPoint(0, 0.5f);
			// Placed 150 below ColorPickerSprite, which base.AddAssets must already have created;
			// the checkpoint row is positioned from this label's Y.
			RaceTrackLabel.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 50, ColorPickerSprite.PositionY - 150);
			AddChild(RaceTrackLabel);

			LapCountLabel = LabelCreator.CreateLabel($"{AppResources.Laps.ToUpper()}:", "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Center);
			// Right-anchored at MinX + 525, so captions of any length end at the same x. The three
			// rows sit at MinY + 510, 410 and 310, which is 100 apart.
			LapCountLabel.AnchorPoint = new CCPoint(1, 0.5f);
			LapCountLabel.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 525, VisibleBoundsWorldspace.MinY + 510);
			AddChild(LapCountLabel);

			LapCountSprite = new CCSprite("MULTIPLAYER GAME/podklad pod menu ikonky.png");
			// The background, outline and count are all centered 70 right of the caption's right
			// edge, so they stack in one spot; because later AddChild calls draw on top, the count
			// ends above the outline, which is above the background.
			LapCountSprite.Position = LapCountLabel.Position + new CCPoint(70, 0);
			AddChild(LapCountSprite);

			LapOutline = new PlayerColorSprite("MULTIPLAYER GAME/outline ikonky.png");
			LapOutline.Position = LapCountLabel.Position + new CCPoint(70, 0);
			AddChild(LapOutline);

			LapCount = LabelCreator.CreateLabel("0", "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Center);
			LapCount.Position = LapCountLabel.Position + new CCPoint(70, 0);
			AddChild(LapCount);

			LapInfo = LabelCreator.CreateLabel(AppResources.SetLapCount.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 15, CCTextAlignment.Left);
			LapInfo.AnchorPoint = new CCPoint(0, 0.5f);
			// Left-anchored 75 beyond the icon center, that is caption x + 145, and hidden until a
			// subclass reveals it.
			LapInfo.Position = LapCountSprite.Position + new CCPoint(75, 0);
			LapInfo.Visible = false;
			AddChild(LapInfo);

			DeathRaceLabel = LabelCreator.CreateLabel($"{AppResources.Weapons.ToUpper()}:", "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Right);
			DeathRaceLabel.AnchorPoint = new CCPoint(1, 0.5f);
			DeathRaceLabel.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 525, VisibleBoundsWorldspace.MinY + 410);
			AddChild(DeathRaceLabel);

			DeathRaceSprite = new CCSprite("MULTIPLAYER GAME/podklad pod menu ikonky.png");
			DeathRaceSprite.Position = DeathRaceLabel.Position + new CCPoint(70, 0);
			AddChild(DeathRaceSprite);

			DeathRaceOutline = new PlayerColorSprite("MULTIPLAYER GAME/outline ikonky.png");
			DeathRaceOutline.Position = DeathRaceLabel.Position + new CCPoint(70, 0);
			AddChild(DeathRaceOutline);

			DeathRaceSkullSprite = new CCSprite("images/APKA DATA/BUTTON ICONS/skull");
			DeathRaceSkullSprite.Position = DeathRaceSprite.Position;
			AddChild(DeathRaceSkullSprite);

			// The resource text stores line breaks as the two characters backslash and n; this
			// turns them into real newlines before upper-casing.
			var raceDescription = AppResources.RaceShootDescription.Replace("\\n", "\n");
			DeathRaceInfo = LabelCreator.CreateLabel(raceDescription.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 15, CCTextAlignment.Left);
			DeathRaceInfo.AnchorPoint = new CCPoint(0, 0.5f);
			DeathRaceInfo.Position = DeathRaceSprite.Position + new CCPoint(75, 0);
			DeathRaceInfo.Visible = false;
			AddChild(DeathRaceInfo);

			MortalityLabel = LabelCreator.CreateLabel(AppResources.DeathRace.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Right);
			MortalityLabel.AnchorPoint = new CCPoint(1, 0.5f);
			MortalityLabel.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 525, VisibleBoundsWorldspace.MinY + 310);
			AddChild(MortalityLabel);

			// Here the outline is added before the background sprite, so the background draws
			// above it, the reverse of the other two rows.
			MortalityOutline = new PlayerColorSprite("MULTIPLAYER GAME/outline ikonky.png");
			MortalityOutline.Position = MortalityLabel.Position + new CCPoint(70, 0);
			AddChild(MortalityOutline);

			MortalitySprite = new CCSprite("MULTIPLAYER GAME/podklad pod menu ikonky.png");
			MortalitySprite.Position = MortalityLabel.Position + new CCPoint(70, 0);
			AddChild(MortalitySprite);

			MortalityGraveSprite = new CCSprite("images/APKA DATA/BUTTON ICONS/grave");
			MortalityGraveSprite.Position = MortalitySprite.Position;
			AddChild(MortalityGraveSprite);

			var deathRaceDescription = AppResources.DeathRaceDescription.Replace("\\n", "\n");
			MortalityInfo = LabelCreator.CreateLabel(deathRaceDescription.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 15, CCTextAlignment.Left);
			MortalityInfo.AnchorPoint = new CCPoint(0, 0.5f);
			MortalityInfo.Position = MortalitySprite.Position + new CCPoint(75, 0);
			MortalityInfo.Visible = false;
			AddChild(MortalityInfo);

			// Must run last, because RaceCheckpointInfo takes its x from MortalitySprite, which is
			// created just above.
			AddCheckpoints();
		}

		private void AddCheckpoints()
		{
			// Slot x is MinX + 100 + i * 95, which gives offsets 100, 195, 290 and 385 for slots
			// one to four, all 100 below RaceTrackLabel.
			float distance = 95;

			Checkpoint1 = new RaceCheckpointSprite();
			Checkpoint1.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 100, RaceTrackLabel.PositionY - 100);
			Checkpoint1.Scale = 0.4f;
			AddChild(Checkpoint1);
			Checkpoint1.ChangeStatus(CCColor3B.Red, "");

			Checkpoint2 = new RaceCheckpointSprite();
			Checkpoint2.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 100 + distance, RaceTrackLabel.PositionY - 100);
			Checkpoint2.Scale = 0.4f;
			AddChild(Checkpoint2);
			Checkpoint2.ChangeStatus(CCColor3B.Green, "Nitro");

			Checkpoint3 = new RaceCheckpointSprite();
			Checkpoint3.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 100 + 2 * distance, RaceTrackLabel.PositionY - 100);
			Checkpoint3.Scale = 0.4f;
			Checkpoint3.Visible = false;
			// A z-order of 2 keeps this slot above AddCheckpointSprite, which is added later at
			// the default order and sits on the same spot.
			AddChild(Checkpoint3, 2);
			Checkpoint3.ChangeStatus(CCColor3B.Blue, "");

			Checkpoint4 = new RaceCheckpointSprite();
			Checkpoint4.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 100 + 3 * distance, RaceTrackLabel.PositionY - 100);
			Checkpoint4.Scale = 0.4f;
			Checkpoint4.Visible = false;
			AddChild(Checkpoint4);
			Checkpoint4.ChangeStatus(new CCColor3B(0, 255, 255), "Freeze");

			AddCheckpointSprite = new CCSprite("images/HDGraphic/PickNumberLabel/plusko.png");
			// Takes Checkpoint3's x (offset 290) and the shared row Y, so the plus icon fills the
			// hidden third slot.
			AddCheckpointSprite.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 100 + 2 * distance, Checkpoint4.PositionY);
			AddChild(AddCheckpointSprite);

			var raceCheckpointDescription = AppResources.RaceCheckpointDescription.Replace("\\n", "\n").ToUpper();
			RaceCheckpointInfo = LabelCreator.CreateLabel(raceCheckpointDescription, "fonts/Montserrat-SemiBold.ttf", 15, CCTextAlignment.Left);
			RaceCheckpointInfo.AnchorPoint = new CCPoint(0, 0.5f);
			// Uses the same x column as MortalityInfo (MortalitySprite + 75), but on the
			// checkpoint row.
			RaceCheckpointInfo.Position = new CCPoint(MortalitySprite.PositionX + 75, Checkpoint4.PositionY);
			RaceCheckpointInfo.Visible = false;
			AddChild(RaceCheckpointInfo);

			DeleteSprite = new CCSprite("images/HDGraphic/ic_close.png");
			// Sits 75 below the third slot at half scale, hidden at start.
			DeleteSprite.Position = new CCPoint(Checkpoint3.PositionX, Checkpoint3.PositionY - 75);
			DeleteSprite.Scale = 0.5f;
			DeleteSprite.Visible = false;
			AddChild(DeleteSprite);
		}

		/// <summary>
		/// CCPoint is a struct, so a node positioned from a caption does not follow it when the
		/// caption moves; each such node is recomputed below after its caption shifts.
		/// </summary>
		protected override void AdjustFor16To9()
		{
			base.AdjustFor16To9();

			Checkpoint1.PositionY -= 30;
			Checkpoint2.PositionY -= 30;
			Checkpoint3.PositionY -= 30;
			Checkpoint4.PositionY -= 30;

			// The track label drops 65 but the slots drop only 30, so the gap shrinks: a label at
			// Y with slots at Y - 100 becomes Y - 65 and Y - 130, which is 65 apart.
			RaceTrackLabel.PositionY -= 65;

			LapCountLabel.PositionY -= 40;
			DeathRaceLabel.PositionY -= 40;
			MortalityLabel.PositionY -= 40;

			LapCountSprite.Position = LapCountLabel.Position + new CCPoint(70, 0);
			LapOutline.Position = LapCountLabel.Position + new CCPoint(70, 0);
			LapCount.Position = LapCountLabel.Position + new CCPoint(70, 0);
			// Info labels move from caption x + 145 (70 + 75) to caption x + 260, which is 115
			// further right than in AddAssets.
			LapInfo.Position = LapCountLabel.Position + new CCPoint(260, 0);

			DeathRaceSprite.Position = DeathRaceLabel.Position + new CCPoint(70, 0);
			DeathRaceOutline.Position = DeathRaceLabel.Position + new CCPoint(70, 0);
			DeathRaceSkullSprite.Position = DeathRaceLabel.Position + new CCPoint(70, 0);
			DeathRaceInfo.Position = DeathRaceLabel.Position + new CCPoint(260, 0);

			MortalityOutline.Position = MortalityLabel.Position + new CCPoint(70, 0);
			MortalitySprite.Position = MortalityLabel.Position + new CCPoint(70, 0);
			MortalityGraveSprite.Position = MortalityLabel.Position + new CCPoint(70, 0);
			MortalityInfo.Position = MortalityLabel.Position + new CCPoint(260, 0);

			RaceCheckpointInfo.Position = new CCPoint(MortalityLabel.PositionX + 260, Checkpoint4.PositionY);

			// Checkpoint4 has already dropped 30, so this gives the plus icon the same 30.
			AddCheckpointSprite.PositionY = Checkpoint4.PositionY;

			DeleteSprite.Position = new CCPoint(Checkpoint3.PositionX, Checkpoint3.PositionY - 75);
		}
	}
}

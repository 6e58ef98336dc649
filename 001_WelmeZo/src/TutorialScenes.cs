/*
 * Two tutorial steps for multiplayer battle. AgainstBattleScene draws a ground line, a player and
 * a drone on each side, hidden laser shots and a distance graphic. StartFightBattleScene reuses
 * that layout, lifts the drones and shows the shots. In AddedToScene the assets are built, then
 * shifted for some resolutions, and the parent TutorialWindow, if there is one, gets ShowFrame
 * set; the subclass adjusts nodes only after all of this.
 */
using System;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
	public class AgainstBattleScene : TutorialScene
	{
		protected CCSprite StartLine;

		protected CCSprite Player1Sprite;
		protected CCSprite Drone1Sprite;
		protected CCSprite Shot1;

		protected CCSprite Player2Sprite;
		protected CCSprite Drone2Sprite;
		protected CCSprite Shot2;

		protected CCSprite DistanceSprite;

		public AgainstBattleScene()
		{
		}

		protected override void AddedToScene()
		{
			base.AddedToScene();

			AddAssets();

			// Only ResN and Res16x10 get the shift; other resolutions keep the AddAssets layout.
			if (GlobalVariables.ScreenResolution == Resolution.ResN || GlobalVariables.ScreenResolution == Resolution.Res16x10)
			{
				RepositionFor16x9();
			}

			// The as-cast yields null when there is no parent or the parent is another type, so
			// ShowFrame is set only inside a TutorialWindow.
			var window = Parent as TutorialWindow;
			if (window != null)
			{
				(Parent as TutorialWindow).ShowFrame = true;
			}
		}

		protected virtual void AddAssets()
		{
			Label.Text = AppResources.PutDronesAgainst.ToUpper();

			StartLine = new CCSprite("TUTORIALS/MULTIPLAYER/BATTLE/ground_line.png");
			StartLine.Position = new CCPoint(Bounds.Width / 2, 200);
			AddChild(StartLine);

			Player1Sprite = new CCSprite("TUTORIALS/MULTIPLAYER/BATTLE/person_side_smaller_left.png");
			// A bottom anchor puts each figure's base at MinY + 200; the players sit 325 from MidX
			// and the drones 225.
			Player1Sprite.AnchorPoint = new CCPoint(0.5f, 0);
			Player1Sprite.Position = new CCPoint(VisibleBoundsWorldspace.MidX - 325, VisibleBoundsWorldspace.MinY + 200);
			AddChild(Player1Sprite);

			Drone1Sprite = new CCSprite("TUTORIALS/MULTIPLAYER/BATTLE/drone_side_small_left.png");
			Drone1Sprite.AnchorPoint = new CCPoint(0.5f, 0);
			Drone1Sprite.Position = new CCPoint(VisibleBoundsWorldspace.MidX - 225, VisibleBoundsWorldspace.MinY + 200);
			AddChild(Drone1Sprite);


			Shot1 = new CCSprite("TUTORIALS/MULTIPLAYER/BATTLE/laser_left.png");
			// Starts 150 toward the center and 25 above the drone.
			Shot1.Position = Drone1Sprite.Position + new CCPoint(150, 25);
			Shot1.Visible = false;
			AddChild(Shot1);

			Player2Sprite = new CCSprite("TUTORIALS/MULTIPLAYER/BATTLE/person_side_smaller_right.png");
			Player2Sprite.AnchorPoint = new CCPoint(0.5f, 0);
			Player2Sprite.Position = new CCPoint(VisibleBoundsWorldspace.MidX + 325, VisibleBoundsWorldspace.MinY + 200);
			AddChild(Player2Sprite);

			Drone2Sprite = new CCSprite("TUTORIALS/MULTIPLAYER/BATTLE/drone_side_small_right.png");
			Drone2Sprite.AnchorPoint = new CCPoint(0.5f, 0);
			Drone2Sprite.Position = new CCPoint(VisibleBoundsWorldspace.MidX + 225, VisibleBoundsWorldspace.MinY + 200);
			AddChild(Drone2Sprite);

			Shot2 = new CCSprite("TUTORIALS/MULTIPLAYER/BATTLE/laser_right.png");
			Shot2.Position = Drone2Sprite.Position + new CCPoint(-150, 25);
			Shot2.Visible = false;
			AddChild(Shot2);

			DistanceSprite = new CCSprite("TUTORIALS/MULTIPLAYER/BATTLE/distance_between_drones.png");
			DistanceSprite.Position = new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MidY - 85);
			AddChild(DistanceSprite);
		}


		protected virtual void RepositionFor16x9()
		{
			// Every node except DistanceSprite drops 50.
			float changeInY = 50;

			StartLine.PositionY -= changeInY;

			Player1Sprite.PositionY -= changeInY;
			Drone1Sprite.PositionY -= changeInY;
			Shot1.PositionY -= changeInY;

			Player2Sprite.PositionY -= changeInY;
			Drone2Sprite.PositionY -= changeInY;
			Shot2.PositionY -= changeInY;
		}
	}

	public class StartFightBattleScene : AgainstBattleScene
	{
		public StartFightBattleScene()
		{
		}

		protected override void AddedToScene()
		{
			base.AddedToScene();

			Label.Text = AppResources.StartBattle.ToUpper();

			DistanceSprite.Visible = false;

			// Each shot moves by the same amount as its drone, so it keeps its 150/25 offset, and
			// the right pair ends 50 higher than the left pair.
			Drone1Sprite.PositionY += 150;
			Shot1.PositionY += 150;
			Shot1.Visible = true;

			Drone2Sprite.PositionY += 200;
			Shot2.PositionY += 200;
			Shot2.Visible = true;
		}
	}
}

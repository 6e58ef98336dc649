/*
 * Five-star rank display for a player. Inactive star sprites are laid out on a curve, then
 * star-active progress timers are stacked on them and filled from the bottom up. The overall fill
 * comes from the player's summed score divided by three times the level count. It is spread across
 * the stars in 20-point segments.
 */
using System;
using System.Collections.Generic;
using CocosSharp;

namespace WelmeZo
{
	public class PlayerRank : CCNode
	{
		private List<CCProgressTimer> FrontStarsList = new List<CCProgressTimer>();
		private List<CCSprite> BackgroundStarsList = new List<CCSprite>();

		private Player CurrentPlayer;
		/// <summary>
		/// Returns 0 without a player; the maximum score is taken as three per level.
		/// </summary>
		private float CurrentPercentage
		{
			get
			{
				if (CurrentPlayer != null)
				{
					var foo = CurrentPlayer.PlayerLevels.LevelCount * 3;
					var foo2 = CurrentPlayer.PlayerLevels.CountScore();

					return ((float) foo2) / (float)(foo) * 100f;
				}

				return 0;
			}
		}

		public PlayerRank(Player player)
		{
			this.CurrentPlayer = player;
		}

		protected override void AddedToScene()
		{
			base.AddedToScene();

			AddBackgroundStars();
			AddFrontStars();

		}

		private void AddBackgroundStars()
		{
			// Star offsets come out as x = -30, -12, 0, -12, -30 for y = 0, 45, 90, 135, 180, so
			// the middle star sits farthest right.
			float width = -12;
			float height = 45;
			for (int i = 0; i < 5; i++)
			{
				var sprite = new CCSprite("images/HDGraphic/star-inactive.png");
				sprite.Scale = 0.5f;

				CCPoint point = default(CCPoint);

				switch (i)
				{
					case 0:
						point = new CCPoint(width * 2 - 6, height * 0f);
						break;

					case 1:
						point = new CCPoint(width * 1, height * 1);
						break;

					case 2:
						point = new CCPoint(width * 0, height * 2);
						break;

					case 3:
						point = new CCPoint(width * 1, height * 3);
						break;

					case 4:
						point = new CCPoint(width * 2 - 6, height * 4);
						break;
				}

				sprite.Position = point;
				this.AddChild(sprite);
				BackgroundStarsList.Add(sprite);
			}
		}

		private void AddFrontStars()
		{
			float currentPercentage = CurrentPercentage;
			float segment = 20f;

			// This loop walks the background list, so AddBackgroundStars must run first.
			for (int i = 0; i < BackgroundStarsList.Count; i++)
			{
				var front = new CCProgressTimer("images/HDGraphic/star-active");
				front.Position = BackgroundStarsList[i].Position;
				front.Type = CCProgressTimerType.Bar;
				// Midpoint (0,0) with change rate (0,1) makes each bar fill vertically from the
				// bottom edge.
				front.Midpoint = new CCPoint(0, 0);
				front.BarChangeRate = new CCPoint(0, 1);
				front.Scale = 0.5f;
				// Each star covers 20 points: a full segment gives 100, and a partial one is
				// scaled by 5. For example, 47 fills stars one and two fully, star three to 35 and
				// the rest to 0.
				front.Percentage = (currentPercentage >= segment) ? 100f : ((currentPercentage < segment) && currentPercentage > 0) ? currentPercentage * 5 : 0f;
				currentPercentage -= segment;
				this.AddChild(front);
				FrontStarsList.Add(front);
			}
		}
	}
}

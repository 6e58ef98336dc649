/*
 * Scrolls a looping backdrop: three copies of one image sit side by side and drift left one unit
 * per tick, and any copy that leaves on the left is moved behind the rightmost one. Three cloud
 * sprites drift at their own speeds and wrap around the visible edges. AddedToScene builds every
 * sprite and only then schedules ScheduleMoving every 0.02 s, so the list and clouds exist before
 * the first tick. Movement is a fixed step per tick and does not use delta.
 */
using System.Collections.Generic;

using CocosSharp;

namespace WelmeZo
{
	public class MovingBackground : CCNode
	{
		//The sprites that will move
		private List<CCSprite> MovingSprites;

		//Clouds
		private CCSprite Cloud1;
		private CCSprite Cloud2;
		private CCSprite Cloud3;

		public MovingBackground() : base()
		{
		}

		protected override void AddedToScene()
		{
			base.AddedToScene();

			// The list is created here, and ScheduleMoving reads it, which is safe because the
			// schedule is only set up at the end of this method.
			MovingSprites = new List<CCSprite>();

			var backgroundSprite1 = new CCSprite("Background/background1.jpg");
			backgroundSprite1.Position = ContentSize.Center;
			AddChild(backgroundSprite1);

			var backgroundSprite2 = new CCSprite("Background/background1.jpg");
			backgroundSprite2.Position = ContentSize.Center;
			// Copies start at the center, one width left and one width right, so together they
			// cover three widths without gaps.
			backgroundSprite2.PositionX -= backgroundSprite1.ContentSize.Width;
			AddChild(backgroundSprite2);

			var backgroundSprite3 = new CCSprite("Background/background1.jpg");
			backgroundSprite3.Position = ContentSize.Center;
			backgroundSprite3.PositionX += backgroundSprite3.ContentSize.Width;
			AddChild(backgroundSprite3);

			// On Res16x10 all three copies are scaled, and the outer two are re-spaced by the
			// scaled width so they still touch.
			if (GlobalVariables.ScreenResolution == Resolution.Res16x10)
			{
				float Factor = 1.11f;
				backgroundSprite1.Scale = Factor;
				backgroundSprite2.Scale = Factor;
				backgroundSprite3.Scale = Factor;

				backgroundSprite2.PositionX = ContentSize.Center.X - backgroundSprite1.ScaledContentSize.Width;
				backgroundSprite3.PositionX = ContentSize.Center.X + backgroundSprite1.ScaledContentSize.Width;
			}


			MovingSprites.Add(backgroundSprite1);
			MovingSprites.Add(backgroundSprite2);
			MovingSprites.Add(backgroundSprite3);

			//Add Clouds

			Cloud1 = new CCSprite("images/APKA DATA/BACKGROUND/cloud1.png");
			Cloud1.Position = ContentSize.Center + new CCPoint(100,0);
			AddChild(Cloud1);

			Cloud2 = new CCSprite("images/APKA DATA/BACKGROUND/cloud2.png");
			Cloud2.Position = ContentSize.Center + new CCPoint(0, 100);
			AddChild(Cloud2);

			Cloud3 = new CCSprite("images/APKA DATA/BACKGROUND/cloud3.png");
			Cloud3.Position = ContentSize.Center + new CCPoint(50, -150);
			AddChild(Cloud3);

			Cloud1.BlendFunc = CCBlendFunc.NonPremultiplied;
			Cloud3.BlendFunc = CCBlendFunc.NonPremultiplied;

			Schedule(ScheduleMoving, 0.02f);
		}

		private void ScheduleMoving(float delta)
		{
			//Check if it needs to teleport

			for (int i = 0; i < MovingSprites.Count; i++)
			{
				//For background
				if (MovingSprites[i].PositionX < ContentSize.Center.X - MovingSprites[i].ScaledContentSize.Width - 5)
				{
					// Jumping by three widths lands the copy just past the rightmost one. With
					// width 1000 and center 500 the copies start at -500, 500 and 1500; after six
					// ticks the left one is at -506, below -505, and moves to 2494, one width
					// after the copy now at 1494.
					MovingSprites[i].PositionX += 3 * MovingSprites[i].ScaledContentSize.Width;
				}
			}

			//Move background
			for (int i = 0; i < MovingSprites.Count; i++)
			{
				MovingSprites[i].PositionX -= 1;
			}

			//For clouds
			//Cloud1
			if (PositionX + Cloud1.PositionX > VisibleBoundsWorldspace.MaxX + Cloud1.ScaledContentSize.Width)
			{
				// Once Cloud1 is fully past the right edge of the visible area in world space, it
				// restarts to the left.
				Cloud1.PositionX = ContentSize.Center.X - PositionX - Cloud1.ContentSize.Width;
			}

			
			Cloud1.PositionX += 2;

			//Cloud2
			if (PositionX + Cloud2.PositionX > VisibleBoundsWorldspace.MaxX + Cloud2.ScaledContentSize.Width)
			{
				Cloud2.PositionX = ContentSize.Center.X - PositionX - Cloud2.ContentSize.Width;
			}

			Cloud2.PositionX += 1.5f;

			//Cloud3
			if (PositionX + Cloud3.PositionX < VisibleBoundsWorldspace.MinX - Cloud3.ScaledContentSize.Width)
			{
				Cloud3.PositionX = ContentSize.Center.X + PositionX + Cloud1.ContentSize.Width;
			}

			// Cloud3 moves the other way, 3 units left per tick, and wraps once it is past the
			// left edge.
			Cloud3.PositionX -= 3;
		}
	}
}

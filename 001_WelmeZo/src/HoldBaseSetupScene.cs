/*
 * Extends the person-and-drone scene with a base on the ground, 270 left of center, and a distance
 * graphic. The graphic starts at the base's X, 100 above the ground. The drone is then moved right
 * by the graphic's width, so the graphic spans from the base to the drone.
 */
using System;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
	public class HoldBaseSetupScene : DroneAndPersonScene
	{
		protected CCSprite Base, Distance;

		protected override void AddedToScene()
		{
			base.AddedToScene();

			Label.Text = AppResources.HoldBaseSetup.ToUpper();

			Base = new CCSprite("TUTORIALS/ACADEMY 3/base_side.png");
			Base.AnchorPoint = new CCPoint(0.5f, 0);
			Base.Position = new CCPoint(Bounds.Center.X - 270, GroundLine.PositionY+2);
			AddChild(Base, 0);

			Distance = new CCSprite("TUTORIALS/ACADEMY 3/distance.png");
			// The left-middle anchor makes the graphic's left edge start exactly at the base's X.
			Distance.AnchorPoint = new CCPoint(0, 0.5f);
			Distance.Position = new CCPoint(Base.PositionX, GroundLine.PositionY + 100);
			AddChild(Distance, 0);

			Drone.PositionX = Base.PositionX + Distance.ScaledContentSize.Width;
		}

		protected virtual void Animate()
		{ }
	}
}

/*
 * Lays out the basic side-view scene: a ground line, with a person and a drone standing on it.
 * Bottom-centre anchors put both sprites 2 points above the line's position. On 4:3 and 16:10
 * screens the line is lowered by 35 and the person is scaled to 90%. The fields are protected
 * because derived scenes position more sprites relative to GroundLine and Drone.
 */
using System;
using CocosSharp;
using WelmeZo;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
	public class DroneAndPersonScene : TutorialScene
	{


		protected CCSprite GroundLine, Matus, Drone;
		protected override void AddedToScene()
		{
			Label.Text = AppResources.PutDroneOnTheGroud.ToUpper();

			GroundLine = new CCSprite("TUTORIALS/ground line.png");

			GroundLine.Position = new CCPoint(Bounds.Center.X, 200);
			if (GlobalVariables.ScreenResolution == Resolution.Res4x3 || GlobalVariables.ScreenResolution == Resolution.Res16x10)
			{
				GroundLine.PositionY -= 35;
			}
			AddChild(GroundLine, 0);

			Matus = new CCSprite("TUTORIALS/ACADEMY 3/person side.png");
			// The person stands 335 right of center and the drone 100 left of it.
			Matus.Position = new CCPoint(Bounds.Center.X + 335, GroundLine.PositionY+2);
			Matus.AnchorPoint = new CCPoint(0.5f, 0);
			if (GlobalVariables.ScreenResolution == Resolution.Res4x3 || GlobalVariables.ScreenResolution == Resolution.Res16x10)
			{
				Matus.Scale = 0.9f;
			}
			AddChild(Matus, 0);

			Drone = new CCSprite("TUTORIALS/ACADEMY 2/Drone_side.png");
			Drone.AnchorPoint = new CCPoint(0.5f, 0);
			Drone.Position = new CCPoint(Bounds.Center.X - 100, GroundLine.PositionY+2);
			AddChild(Drone, 0);

		}
	}
}

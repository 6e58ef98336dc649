/*
 * Tutorial scene that, once added, shows the upper-cased localized drone-position text. It places
 * a top-down drone sprite 150 units left of the visible center, turned 180 degrees, and a player
 * sprite 150 units to the right.
 */
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
	public class DroneDirectionARTutorialScene : TutorialScene
	{
		CCSprite DroneSprite;
		CCSprite PlayerSprite;

		protected override void AddedToScene()
		{
			base.AddedToScene ();

		    this.Label.Text = AppResources.DronePositionAR.ToUpper();

            DroneSprite = new CCSprite ("TUTORIALS/MULTIPLAYER/RACE/drone_top_landed.png");
			DroneSprite.Position = VisibleBoundsWorldspace.Center + new CCPoint(-150, 0);
			DroneSprite.Rotation = 180;
			base.AddChild (DroneSprite);

			PlayerSprite = new CCSprite ("TUTORIALS/MULTIPLAYER/man_top.png");
			PlayerSprite.Position = VisibleBoundsWorldspace.Center + new CCPoint(150, 0);
			base.AddChild (PlayerSprite);
		}
	}
}

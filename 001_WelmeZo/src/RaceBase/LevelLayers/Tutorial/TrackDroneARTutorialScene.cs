/*
 * Shows the AR tracking instruction as upper-case label text above a tablet image placed 50 units
 * below center.
 */
using CocosSharp;

namespace WelmeZo
{
	public class TrackDroneARTutorialScene : TutorialScene
	{
		public TrackDroneARTutorialScene()
		{
           
		}

		protected override void AddedToScene()
		{
			base.AddedToScene();

			Label.Text = WelmeZo.Localization.Resx.AppResources.TrackDroneAR.ToUpper();

			CCSprite image = new CCSprite("AR/tablet_track_drone.png");
			image.Position = VisibleBoundsWorldspace.Center + new CCPoint(0, -50);
			AddChild(image, 0);
		}
	}
}

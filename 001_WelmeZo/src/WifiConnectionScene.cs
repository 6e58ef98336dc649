/*
 * Tutorial page about joining the same Wi-Fi network. It turns the window frame on, sets the
 * caption, and places a Wi-Fi icon at the center with three rotated copies of one figure image
 * around it.
 */
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
    public class WifiConnectionScene : TutorialScene
    {
        public WifiConnectionScene()
        {
        }

        protected override void AddedToScene()
        {
			// After base setup, the parent must be a TutorialWindow, or the cast below yields null
			// and setting ShowFrame throws.
			base.AddedToScene();
            (Parent as TutorialWindow).ShowFrame = true;

            Label.Text = AppResources.SameWifi.ToUpper();

			var imageWifi = new CCSprite("TUTORIALS/MULTIPLAYER/wifi.png");
			imageWifi.Position = VisibleBoundsWorldspace.Center;
			AddChild(imageWifi);

			var image = "TUTORIALS/MULTIPLAYER/man_top.png";
			var image1 = new CCSprite(image);
			// The copies sit 200 units right, 200 left (turned 180 degrees) and 175 above (turned
			// -90 degrees) of the icon.
			image1.Position = imageWifi.Position + new CCPoint(200, 0);
			AddChild(image1);

			var image2 = new CCSprite(image);
			image2.Position = imageWifi.Position + new CCPoint(-200, 0);
			image2.Rotation = 180;
			AddChild(image2);

			var image3 = new CCSprite(image);
			image3.Rotation = -90;
			image3.Position = imageWifi.Position + new CCPoint(0, 175);
			AddChild(image3);
        }


    }
}

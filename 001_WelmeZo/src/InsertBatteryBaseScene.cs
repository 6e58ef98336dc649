/*
 * Tutorial scene that, once added, shows the upper-cased battery-insertion text and a battery
 * illustration at 90 percent scale, 50 units above the visible center.
 */
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
	public class InsertBatteryBaseScene : TutorialScene
	{
		CCSprite InsertBatterySprite;

		protected override void AddedToScene()
		{
			base.AddedToScene ();

            this.Label.Text = AppResources.InsertBatteryToBase.ToUpper();

			InsertBatterySprite = new CCSprite("BASIC/insert_battery.png");
			InsertBatterySprite.Position = VisibleBoundsWorldspace.Center + new CCPoint(0, 50);

			InsertBatterySprite.Scale = 0.9f;

			base.AddChild(InsertBatterySprite);
		}

	}
}

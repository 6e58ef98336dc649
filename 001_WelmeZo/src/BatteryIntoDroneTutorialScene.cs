/*
 * Tutorial page that sets the label to the insert-battery text and places an image whose bottom
 * edge sits 45 units above the label, shrunk to 75% on 24x10 and 16x10 screens.
 */
using System;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
    public class BatteryIntoDroneTutorialScene : TutorialScene
    {
        protected CCSprite Sprite;

        protected override void AddedToScene()
        {
            Label.Text = AppResources.InsertBatteryToDrone.ToUpper();

            Sprite = new CCSprite("TUTORIALS/BASIC/drone_insert_battery.png");
            Sprite.AnchorPoint = new CCPoint(0.5f, 0);
            Sprite.Position = new CCPoint(Bounds.Center.X, Label.PositionY + 45);
            AddChild(Sprite);

            if (GlobalVariables.ScreenResolution == Resolution.Res24x10 || GlobalVariables.ScreenResolution == Resolution.Res16x10)
            {
                Sprite.Scale = 0.75f;
            }
        }
    }
}

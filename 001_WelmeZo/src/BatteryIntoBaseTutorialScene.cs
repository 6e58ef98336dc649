/*
 * Tutorial page showing the base charging slots caption with a picture standing on it, scaled to
 * 0.75 on 4:3 and 16:10 screens.
 */
using System;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
    public class BatteryIntoBaseTutorialScene : TutorialScene
    {
        CCSprite Sprite;
        protected override void AddedToScene()
        {
            Label.Text = AppResources.BaseChargingSlots.ToUpper();

            Sprite = new CCSprite("TUTORIALS/BASIC/battery base.png");
            // The bottom-center anchor puts the image's lower edge 45 units above the caption's Y
            // position.
            Sprite.AnchorPoint = new CCPoint(0.5f, 0f);
            Sprite.Position = new CCPoint(Bounds.Center.X, Label.PositionY + 45);
            AddChild(Sprite);

            if (GlobalVariables.ScreenResolution == Resolution.Res4x3 || GlobalVariables.ScreenResolution == Resolution.Res16x10)
            {
                Sprite.Scale = 0.75f;
            }



        }
    }
}

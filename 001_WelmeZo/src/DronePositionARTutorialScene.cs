/*
 * Tutorial page that shows the AR clear-space text and a distance image above the label, scaled to
 * 75% on 24x10 and 16x10 screens.
 */
using System;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
    public class DronePositionARTutorialScene : TutorialScene
    {
        protected CCSprite Distance;

        protected override void AddedToScene()
        {
            base.AddedToScene();

            Label.Text = AppResources.ClearSpaceAR.ToUpper();

            Distance = new CCSprite("TUTORIALS/AR/distance.png");
            // A bottom-centre anchor makes the image grow upward, away from the label 45 units
            // below it.
            Distance.AnchorPoint = new CCPoint(0.5f, 0);
            Distance.Position = new CCPoint(Bounds.Center.X, Label.PositionY + 45);
            AddChild(Distance);

            if (GlobalVariables.ScreenResolution == Resolution.Res24x10 || GlobalVariables.ScreenResolution == Resolution.Res16x10)
            {
                Distance.Scale = 0.75f;
            }
        }
    }
}

/*
 * Tutorial scene showing that bumpers come in two colours. A localized "or" label sits 75 points
 * above screen centre, with the green bumper image 100 points above it and the red one 100 points
 * below it. Nothing is animated.
 */
using System;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
    public class BumperColorARTutorialScene : TutorialScene
    {
        #region Constructors

        public BumperColorARTutorialScene()
        {
        }

        #endregion

        #region ON ADDED TO SCENE

        protected override void AddedToScene()
        {
            base.AddedToScene();

            Label.Text = AppResources.SetBumpersColor.ToUpper();

            CCLabel orLabel = LabelCreator.CreateLabel(AppResources.Or.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 20);
            orLabel.Position = VisibleBoundsWorldspace.Center + new CCPoint(0, 75);
            AddChild(orLabel, 0);

            CCSprite greenBumpersCCSprite = new CCSprite("AR/green bumpers.png");
            greenBumpersCCSprite.Position = orLabel.Position + new CCPoint(0, 100);
            AddChild(greenBumpersCCSprite, 0);

            CCSprite redBumpersCCSprite = new CCSprite("AR/red bumpers.png");
            redBumpersCCSprite.Position = orLabel.Position + new CCPoint(0, -100);
            AddChild(redBumpersCCSprite, 0);
        }

        #endregion
    }
}

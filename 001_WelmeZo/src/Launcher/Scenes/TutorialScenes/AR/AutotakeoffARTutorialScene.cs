/*
 * Tutorial scene for automatic takeoff. It sets the heading from the localized Autotakeoff string
 * and places one static tablet image 50 points below screen centre, with no animation.
 */
using System;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
    public class AutotakeoffARTutorialScene : TutorialScene
    {
        #region Constructors

        public AutotakeoffARTutorialScene()
        {
        }

        #endregion

        #region ON ADDED TO SCENE

        protected override void AddedToScene()
        {
            base.AddedToScene();

            Label.Text = AppResources.Autotakeoff.ToUpper();

            CCSprite tablet = new CCSprite("AR/tablet_take_off.png");
            tablet.Position = VisibleBoundsWorldspace.Center + new CCPoint(0, -50);
            AddChild(tablet, 0);
        }

        #endregion
    }
}

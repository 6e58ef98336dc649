/*
 * Tutorial scene showing lens cleaning. A cloth sprite, with a hand attached as its child, sits
 * below and to the right of a camera image and moves diagonally back and forth forever.
 */
using System;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
    public class CleanLensARTutorialScene : TutorialScene
    {
        private CCSprite Cloth;
        private CCSprite Hand;

        #region Constructors

        public CleanLensARTutorialScene()
        {
        }

        #endregion

        #region ON ADDED TO SCENE

        protected override void AddedToScene()
        {
            base.AddedToScene();

            Label.Text = AppResources.CleanLens.ToUpper();

            CCSprite droneSprite = new CCSprite("AR/camera clean.png");
            droneSprite.Position = VisibleBoundsWorldspace.Center + new CCPoint(0, 50);
            AddChild(droneSprite, 0);

            Cloth = new CCSprite("AR/cloth.png");
            Cloth.Position = droneSprite.Position + new CCPoint(500, -150);
            AddChild(Cloth, 0);

            Hand = new CCSprite("AR/hand right.png");
            // Set in the cloth's local coordinates, so the hand moves along with the cloth.
            Hand.Position = Cloth.ContentSize.Center + new CCPoint(60, 25);
            Cloth.AddChild(Hand, 0);

            StartAnimation();
        }

        #endregion

        private void StartAnimation()
        {
            // The two 0.5 s moves are equal and opposite, so each cycle returns the cloth to its
            // start and it never drifts.
            var moveLeft = new CCMoveBy(0.5f, new CCPoint(-50, 50));
            var moveRight = new CCMoveBy(0.5f, new CCPoint(50, -50));

            Cloth.RepeatForever(new CCSequence(moveLeft, moveRight));
        }
    }
}

/*
 * Tutorial scene for fighting. A drone image with a target marker over it sits above a tablet held
 * in hands. The drone sways 90 points to each side of its starting point and tilts 15 degrees
 * toward the side it moves to, while the target stays still.
 */
using System;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
    public class FightDroneARTutorialScene : TutorialScene
    {

        CCSprite DroneSprite;

        #region Constructors

        public FightDroneARTutorialScene()
        {
        }

        #endregion

        #region ON ADDED TO SCENE

        protected override void AddedToScene()
        {
            base.AddedToScene();

            Label.Text = AppResources.Fight.ToUpper();

            DroneSprite = new CCSprite("AR/drone_front.png");
            DroneSprite.Position = VisibleBoundsWorldspace.Center + new CCPoint(0, 50);
            AddChild(DroneSprite, 0);

            CCSprite target = new CCSprite("AR/target.png");
            target.Position = DroneSprite.Position;
            AddChild(target, 0);

            CCSprite tdblet = new CCSprite("AR/tablet_hands.png");
            tdblet.Position = VisibleBoundsWorldspace.Center + new CCPoint(0, -50);
            AddChild(tdblet, 0);

            StartAnimation();

        }

        #endregion

        private void StartAnimation()
        {
            // The targets are absolute and computed once from the start position, so the sway
            // stays centred there. The first leg covers only 90 points in 1 s, while every later
            // leg covers 180 points in the same time.
            var moveLeft = new CCMoveTo(1f, new CCPoint(DroneSprite.PositionX - 90, DroneSprite.PositionY));
            var moveRight = new CCMoveTo(1f, new CCPoint(DroneSprite.PositionX + 90, DroneSprite.PositionY));

            var rotateLeft = new CCRotateTo(1f, -15f);
            var rotateRight = new CCRotateTo(1f, 15f);

            var spawnRight = new CCSpawn(moveRight, rotateRight);
            var spawnLeft = new CCSpawn(moveLeft, rotateLeft);

            var seq = new CCSequence(spawnLeft, spawnRight);

            DroneSprite.RepeatForever(seq); 
        }
    }
}

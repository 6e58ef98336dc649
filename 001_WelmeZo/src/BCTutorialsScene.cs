/*
 * Builds a chain of tutorial screens for base-conquer mode. Each is a TutorialScene that, when
 * added to the scene, sets its localized heading and lays out sprites or a BaseCircle. Later steps
 * build on earlier ones by inheritance. BaseConquerStart extends BaseConquerSetup and then reworks
 * its drone and distance sprites. DefendBaseConquer and BaseConquerWin extend ShootBaseConquer and
 * then change the base's animation and color. Every override calls base.AddedToScene first, so the
 * parent's fields exist before they are read, and the subclass's label text replaces the parent's.
 */
using System;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
    /// <summary>
    /// Tutorial step showing a yellow base with its turn-on and power-up buttons visible, with a
    /// hand sprite on each side.
    /// </summary>
    public class TurnOnBaseConquerBase : TutorialScene
    {
        /// <summary>
        /// Data
        /// </summary>
        protected BaseCircle Base;
        protected CCSprite HandRight, HandLeft;

        /// <summary>
        /// Called when added to scene
        /// </summary>
        protected override void AddedToScene()
        {
            base.AddedToScene();

            // Text
            Label.Text = AppResources.TurnOnBaseConquerMode.ToUpper();

            // Add base
            Base = new BaseCircle(CCColor3B.Yellow, "TUTORIALS/BASIC/base.png", 75);
            // The base is centered horizontally and raised 50 points above the visible center, and
            // both hands below are placed relative to this point.
            Base.Position = VisibleBoundsWorldspace.Center + new CCPoint(0, 50);
            AddChild(Base);

            // Enable buttons
            Base.TurnOnButton.Visible = true;
            Base.PowerUpButton.Visible = true;

            // Add right hand
            HandRight = new CCSprite("TUTORIALS/MULTIPLAYER/RACE/hand right.png");
            // The hands mirror each other about the base: 410 points to the right or left and 140
            // points below it.
            HandRight.Position = new CCPoint(Base.PositionX + 410, Base.PositionY - 140);
            AddChild(HandRight);

            // Add left hand
            HandLeft = new CCSprite("TUTORIALS/MULTIPLAYER/RACE/hand left.png");
            HandLeft.Position = new CCPoint(Base.PositionX - 410, Base.PositionY - 140);
            AddChild(HandLeft);
        }
    }

    /// <summary>
    /// Side-view tutorial step; its three sprite fields are protected so that BaseConquerStart can
    /// adjust them after this layout is built.
    /// </summary>
    public class BaseConquerSetup : TutorialScene
    {
        /// <summary>
        /// Data
        /// </summary>
        protected CCSprite BaseSprite, DistanceSprite, DroneSprite;

        /// <summary>
        /// Called when added to scene
        /// </summary>
        protected override void AddedToScene()
        {
            base.AddedToScene();

            // Text
            Label.Text = AppResources.BaseConquerSetup.ToUpper();

            // Add Base
            BaseSprite = new CCSprite("TUTORIALS/BASE CONQUER/base_conquer_attack_side.png");
            BaseSprite.Position = VisibleBoundsWorldspace.Center + new CCPoint(0, 50);
            AddChild(BaseSprite);

            // Add distances
            DistanceSprite = new CCSprite("TUTORIALS/BASE CONQUER/base_conquer_distances.png");
            // Children of BaseSprite use its local coordinates, so these offsets are measured from
            // the center of the base image, not from the screen.
            DistanceSprite.Position = BaseSprite.ContentSize.Center + new CCPoint(-135, -75);
            BaseSprite.AddChild(DistanceSprite);

            // Add Drone
            DroneSprite = new CCSprite("TUTORIALS/MULTIPLAYER/RACE/drone_side.png");
            DroneSprite.Scale = 0.55f;
            DroneSprite.Position = BaseSprite.ContentSize.Center + new CCPoint(60, -205);
            BaseSprite.AddChild(DroneSprite);

            // The distances and drone sprites are children of BaseSprite, so scaling the base
            // shrinks the whole layout together.
            RepositionFor16x9();
        }

        void RepositionFor16x9()
        {
            // Only 16:9 and 16:10 screens get the 0.9 scale; every other resolution keeps the
            // default scale.
            if (GlobalVariables.ScreenResolution == Resolution.Res16x9 || GlobalVariables.ScreenResolution == Resolution.Res16x10)
            {
                BaseSprite.Scale = 0.9f;
            }
        }
    }

    /// <summary>
    /// Takeoff step that reuses the full setup layout, then hides the distances, lifts the drone
    /// and adds a shot beside it.
    /// </summary>
    public class BaseConquerStart : BaseConquerSetup
    {
        /// <summary>
        /// Data
        /// </summary>
        CCSprite ShotSprite;

        /// <summary>
        /// Called when added to scene
        /// </summary>
        protected override void AddedToScene()
        {
            // Builds the complete BaseConquerSetup layout first; the lines below then replace its
            // label text and adjust its sprites.
            base.AddedToScene();

            // Text
            Label.Text = AppResources.BaseConquerTakeOff.ToUpper();
            DistanceSprite.Visible = false;
            // In BaseSprite's local space this moves the drone from -205 to +20 relative to the
            // center of the base image.
            DroneSprite.PositionY += 225;

            // Add Base shot
            ShotSprite = new CCSprite("TUTORIALS/MULTIPLAYER/BATTLE/laser_right.png");
            // This reads the drone's position after it has been raised, so the shot sits 200
            // points to the drone's left at its new height.
            ShotSprite.Position = DroneSprite.Position + new CCPoint(-200, 0);
            BaseSprite.AddChild(ShotSprite);
        }
    }

    /// <summary>
    /// Shooting step: a base scaled to 0.6 plays its hit animation while a drone sprite sways below
    /// it; DefendBaseConquer and BaseConquerWin start from this state.
    /// </summary>
    public class ShootBaseConquer : TutorialScene
    {
        /// <summary>
        /// Data
        /// </summary>
        protected BaseCircle Base;
        protected CCSprite DroneSprite;

        /// <summary>
        /// Called when added to scene
        /// </summary>
        protected override void AddedToScene()
        {
            base.AddedToScene();

            // Text
            Label.Text = AppResources.BaseConquerShoot.ToUpper();

            // Add base
            Base = new BaseCircle(CCColor3B.Yellow, "TUTORIALS/BASIC/base.png", 75);
            Base.Scale = 0.6f;
            Base.Position = VisibleBoundsWorldspace.Center + new CCPoint(0, 50);
            AddChild(Base);

            // Start shooting animation
            Base.StartBaseConquerHit();

            // Add drone
            DroneSprite = new CCSprite("TUTORIALS/BASE CONQUER/base_conquer_drone_back.png");
            // The drone sits 100 points below the base, since the base is at +50 and the drone at
            // -50 from the center.
            DroneSprite.Position = VisibleBoundsWorldspace.Center + new CCPoint(0, -50);
            DroneSprite.Scale = 0.6f;
            AddChild(DroneSprite);

            // Start animation
            StartAnimation();
        }

        // Shooting animation
        void StartAnimation()
        {
            float moveTime = 1.5f;
            // Both targets are computed once from the starting point. The first leg covers 200
            // points to the right, and every later leg swings the full 400 points between +200 and
            // -200, each in 1.5 s.
            CCMoveTo moveTo = new CCMoveTo(moveTime, DroneSprite.Position + new CCPoint(200, 0));
            CCRotateTo rotateTo = new CCRotateTo(moveTime, 15);
            CCMoveTo moveBack = new CCMoveTo(moveTime, DroneSprite.Position + new CCPoint(-200, 0));
            CCRotateTo rotateBack = new CCRotateTo(moveTime, -15);

            // CCSpawn runs the move and the rotation together, so the drone tilts to +15 or -15
            // degrees while it slides.
            CCSpawn movingFromSpawn = new CCSpawn(moveTo, rotateTo);
            CCSpawn movingBackSpawn = new CCSpawn(moveBack, rotateBack);

            CCSequence oscilateSequence = new CCSequence(movingFromSpawn, movingBackSpawn);

            // The two-leg sequence loops until the action is stopped or the sprite leaves the
            // scene.
            DroneSprite.RepeatForever(oscilateSequence);
        }
    }

    /// <summary>
    /// Defend step: starts from the shooting layout, then swaps the base's hit animation for the
    /// base firing back in red.
    /// </summary>
    public class DefendBaseConquer : ShootBaseConquer
    {
        /// <summary>
        /// Called when added to scene
        /// </summary>
        protected override void AddedToScene()
        {
            base.AddedToScene();

            // Text
            Label.Text = AppResources.BaseConquerDefend.ToUpper();
            // The hit animation started by ShootBaseConquer is stopped before the color change and
            // the shooting animation.
            Base.StopBaseConquerHit();

            // Start attack
            Base.ChangeColor(CCColor3B.Red);
            Base.StartBaseConquerShooting();
        }
    }

    /// <summary>
    /// Win step: the hit animation is stopped and only SetRingColor is applied. Unlike
    /// DefendBaseConquer, it does not call ChangeColor and starts no shooting.
    /// </summary>
    public class BaseConquerWin : ShootBaseConquer
    {
        /// <summary>
        /// Called when added to scene
        /// </summary>
        protected override void AddedToScene()
        {
            base.AddedToScene();

            // Text
            Label.Text = AppResources.BaseConquerDefeat.ToUpper();
            Base.StopBaseConquerHit();
            Base.SetRingColor(CCColor3B.Red);
        }
    }
}

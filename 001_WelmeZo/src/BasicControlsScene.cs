/*
 * Animates the tilt controls in a loop. A tilt-direction sprite switches sides while the drone
 * rotates and slides one way, then rotates the other way and slides back, so it ends each cycle
 * where it started. The roll class draws a front view, and the pitch class reuses the same timing
 * with side-view and front/back tilt art. Right and Left overlap at one position, and only one of
 * them is shown at a time.
 */
using System;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
    public class BasicControlsSceneRoll : TutorialScene
    {
        /// <summary>
        /// Fields are protected so the pitch subclass can replace the sprites its base constructor
        /// created.
        /// </summary>
        protected CCSprite GroundLine, Left, Right, Drone;
        protected CCPoint FirstMove;

        public BasicControlsSceneRoll()
        {
            Left = new CCSprite("TUTORIALS/ACADEMY 2/tilt left.png");
            Right = new CCSprite("TUTORIALS/ACADEMY 2/tilt right.png");
            Drone = new CCSprite("TUTORIALS/ACADEMY 2/drone_front.png");

            // On 4:3 and 16:10 screens the tilt images are shrunk to 85%.
            if (GlobalVariables.ScreenResolution == Resolution.Res4x3 || GlobalVariables.ScreenResolution == Resolution.Res16x10)
            {
                Left.Scale = 0.85f;
                Right.Scale = 0.85f;
            }
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            Label.Text = AppResources.TiltDeviceInstruction.ToUpper();

            GroundLine = new CCSprite("TUTORIALS/ground line.png");
            GroundLine.Position = new CCPoint(Bounds.Center.X, 200);
            if (GlobalVariables.ScreenResolution == Resolution.Res4x3 || GlobalVariables.ScreenResolution == Resolution.Res16x10)
            {
                GroundLine.PositionY -= 35;
            }
            AddChild(GroundLine, 0);

            // Bottom-right anchoring sits both tilt images on the ground line, 335 right of
            // center.
            Right.AnchorPoint = new CCPoint(1, 0);
            Left.AnchorPoint = Right.AnchorPoint;

            Right.Position = new CCPoint(Bounds.Center.X + 335, GroundLine.PositionY);
            Left.Position = Right.Position;

            Drone.Position = new CCPoint(Bounds.Center.X - 110, GroundLine.PositionY + 228);
            AddChild(Drone, 0);

            // Stage1 moves by this offset and Stage2 by its reverse, so the drone's net travel per
            // cycle is zero.
            FirstMove = new CCPoint(-200, 0);

            AddChild(Right, 0);
            AddChild(Left, 0);

            // Runs one cycle at once, then one every 2 s, because the scheduler does not fire
            // until the first interval has passed.
            RunAnimation(2);
            Schedule(obj => RunAnimation(obj), 2);
        }


        /// <summary>
        /// The duration is split in half. With 2, Stage1 runs for 1 s, and Stage2 starts 1 s later
        /// and also runs for 1 s, so the cycle fits inside the 2 s repeat.
        /// </summary>
        protected void RunAnimation(float duration)
        {
            var stage1dur = duration * 0.5f;
            var stage2dur = duration - stage1dur;

            Stage1(stage1dur);
            ScheduleOnce(dur => Stage2(stage2dur), stage2dur);

        }

        public void Stage1(float duration)
        {
            Right.Visible = true;
            Left.Visible = false;

            // The 0.2 s rotation and the slide are separate actions that run in parallel.
            Drone.AddAction(new CCEaseSineInOut(new CCRotateTo(0.2f, -35f)));
            Drone.AddAction(new CCEaseSineIn(new CCMoveBy(duration, FirstMove)));
        }

        public void Stage2(float duration)
        {
            Right.Visible = false;
            Left.Visible = true;

            Drone.AddAction(new CCEaseSineInOut(new CCRotateTo(0.2f, 35f)));
            Drone.AddAction(new CCEaseSineIn(new CCMoveBy(duration, FirstMove).Reverse()));
        }
    }

    /// <summary>
    /// Calls the roll constructor first, then swaps in the pitch art for the same sprite fields.
    /// </summary>
    public class BasicControlsScenePitch : BasicControlsSceneRoll
    {
        public BasicControlsScenePitch()
        {
            Right = new CCSprite("TUTORIALS/ACADEMY 2/tilt front.png");
            Left = new CCSprite("TUTORIALS/ACADEMY 2/tilt back.png");
            Drone = new CCSprite("TUTORIALS/ACADEMY 2/Drone_side.png");
        }
    }
}

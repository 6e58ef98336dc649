/*
 * Loops a demo of turning the drone by a full circle with the joystick. Stage0 resets the
 * joystick, thumb and hovering drone. After 0.2 s, Stage1 swaps in a side-view stick and slides it
 * and the thumb 80 to the right. At 0.7 s, Stage2 turns the drone through 360 degrees.
 * RunAnimation returns the cycle length, which is then used as the repeat interval.
 */
using System;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
    public class RotateScene : TutorialScene
    {
        protected CCSprite Joystick, JoystickMoving, Thumb, Drone;
        protected override void AddedToScene()
        {
            base.AddedToScene();

            Label.Text = AppResources.RotateBy360.ToUpper();

            Joystick = new CCSprite("TUTORIALS/ACADEMY 4/joystick");
            AddChild(Joystick, 0);

            Thumb = new CCSprite("TUTORIALS/ACADEMY 4/palec.png");
            AddChild(Thumb, 10);
            Thumb.AnchorPoint = new CCPoint(1, 1);
            base.AddedToScene();

            JoystickMoving = new CCSprite("TUTORIALS/ACADEMY 5/joystick_side.png");
            JoystickMoving.AnchorPoint = new CCPoint(1, 0.5f);
            // The side-view stick is anchored at its right edge, so this first position puts that
            // edge at the static stick's left edge; Stage1 moves it to the right edge.
            JoystickMoving.Position = Joystick.Position - new CCPoint(Joystick.ScaledContentSize.Width / 2f, 0);
            AddChild(JoystickMoving, 0);

            Drone = new CCSprite("TUTORIALS/ACADEMY 5/drone top_rotate.png");
            Drone.Position = new CCPoint(664, 409);
            AddChild(Drone, 0);

            var duration = 1f;
            var delta = RunAnimation(duration);

            // The callback ignores its elapsed-time argument and always reruns with a rate of 1.
            Schedule(obj => RunAnimation(duration), delta);
        }

        protected virtual float RunAnimation(float rate)
        {
            Stage0();
            // With rate 1, Stage1 fires at 0.2 s and runs for 1 s. Stage2 fires at 0.7 s and turns
            // for 4 s. The returned total is 0.2 + 4 + 0.5 = 4.7 s.
            var timerate = rate * 0.2f;
            var stage1delta = rate * 1f;
            var stage2delta = rate * 4f;

            var totalDelta = timerate;

            ScheduleOnce(obj => Stage1(stage1delta), totalDelta);
            ScheduleOnce(obj => Stage2(stage2delta), totalDelta + 0.5f);

            totalDelta += stage2delta + 0.5f;

            return totalDelta;
        }

        protected virtual void Stage0()
        {
            Joystick.Position = new CCPoint(220, Bounds.Center.Y + 40);
            Joystick.Visible = true;
            JoystickMoving.Visible = false;
            // With its top-right anchor, the thumb sits 36 right of the stick's centre and 58
            // above its top edge.
            Thumb.Position = Joystick.Position + new CCPoint(36, 58 + Joystick.ScaledContentSize.Height / 2f);
            Thumb.Visible = true;

            // The rotation is reset, since Stage2 turns by a relative 360 degrees.
            Drone.Rotation = 0;
            Drone.StopAllActions();
            Drone.Position = new CCPoint(664, 409);

            var stage0 = new CCEaseSineInOut(new CCMoveBy(1, new CCPoint(0, 14)));
            var stage1 = new CCEaseSineInOut(new CCMoveBy(1.3f, new CCPoint(21, 0)));

            Drone.RepeatForever(new CCSequence(stage0, stage0.Reverse()));
            Drone.RepeatForever(new CCSequence(stage1, stage1.Reverse()));
        }

        protected virtual void Stage1(float delta)
        {
            Joystick.Visible = false;
            JoystickMoving.Visible = true;
            JoystickMoving.Position = Joystick.Position + new CCPoint(Joystick.ScaledContentSize.Width / 2f, 0);

            var seq = new CCEaseSineInOut(new CCMoveBy(delta, new CCPoint(80, 0)));

            JoystickMoving.AddAction(seq);
            Thumb.Visible = true;
            // The stick and the thumb are given the same 80-point slide, so they move together.
            Thumb.AddAction(seq);
        }

        protected virtual void Stage2(float delta)
        {
            Drone.AddAction(new CCEaseSineIn(new CCRotateBy(delta, 360)));
        }
    }
}

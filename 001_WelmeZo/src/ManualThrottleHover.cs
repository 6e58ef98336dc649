/*
 * Shows the drone hovering 200 units above the ground line while the joystick bobs around 43
 * percent of its track and the progress bar fills. RunAnimation does not call the base version, so
 * Stage0 and Stage1 never run. Instead, the base AddedToScene refills the bar on every cycle.
 */
using System;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
    public class ManualThrottleHoverScene : ManualThrottleUpScene
    {
        protected override void AddedToScene()
		{
            base.AddedToScene ();

		    this.ProgressBar.Visible = true;
		    this.ProgressOutline.Visible = true;

		    this.Drone.StopAllActions();
		    this.Joystick.StopAllActions();

		    this.Drone.PositionY = this.Lines.PositionY + 2 + 200;
            CCEaseSineInOut jumpUp = new CCEaseSineInOut(new CCMoveBy(1, new CCPoint(0, 9)));
            CCEaseSineInOut jumpOut = new CCEaseSineInOut(new CCMoveBy(1.3f, new CCPoint(30, 0)));
            this.Drone.RepeatForever(new CCSequence(jumpUp, jumpUp.Reverse()));
            this.Drone.RepeatForever(new CCSequence(jumpOut, jumpOut.Reverse()));

            CCEaseSineInOut jumpUp2 = new CCEaseSineInOut(new CCMoveBy(1, new CCPoint(0, 15)));
            this.Joystick.Position = JoystickLine.Position + new CCPoint(0, JoystickLine.ScaledContentSize.Height * 0.43f);

		    ScheduleOnce((obj) =>
		    {
                Joystick.RepeatForever(new CCSequence(jumpUp2, jumpUp2.Reverse()));
		    }, 0.1f);
        }

        protected override float RunAnimation(float rate)
        {
            ProgressBar.AddAction(new CCProgressFromTo(3 * rate, 0, 100));

            // The base passes rate 1, so each fill takes 3 seconds and the base schedules the next
            // fill every 3 seconds.
            return 3 * rate;
        }
	}
}

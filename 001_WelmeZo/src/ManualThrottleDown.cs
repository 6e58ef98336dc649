/*
 * Plays the climb tutorial in reverse. The drone starts 200 units above the ground line and the
 * joystick near the top of its track; each cycle the joystick slides down and the drone descends
 * to the ground. Each override lets the base version act first, then corrects the positions and
 * actions it set.
 */
using System;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
    public class ManualThrottleDownScene : ManualThrottleUpScene
    {
        public ManualThrottleDownScene()
        {
        }

        protected override void AddedToScene()
		{
            Label.Text = AppResources.LandSafely.ToUpper();

            base.AddedToScene ();

		    // The progress bar starts full here; the base constructor has already hidden it.
		    ProgressBar.Percentage = 100;
          
            Joystick.PositionY = JoystickLine.PositionY + JoystickLine.ScaledContentSize.Height* 0.8f;
            Drone.Position = new CCPoint(Bounds.Center.X + 141, Lines.PositionY + 2 + 200);
        }

	    protected override void Stage0(float duration)
	    {
	        base.Stage0(duration);

            Joystick.PositionY = JoystickLine.PositionY + JoystickLine.ScaledContentSize.Height * 0.8f;
            CCPoint finalAnalogePosition = JoystickLine.Position + new CCPoint(0, JoystickLine.ScaledContentSize.Height* 0.1f);
            Joystick.AddAction(new CCEaseSineInOut(new CCMoveTo(duration, finalAnalogePosition)));

            Drone.Position = new CCPoint(Bounds.Center.X + 141, Lines.PositionY + 2 + 200);
            CCEaseSineInOut jumpUp = new CCEaseSineInOut(new CCMoveBy(1, new CCPoint(0, 9)));
            CCEaseSineInOut jumpOut = new CCEaseSineInOut(new CCMoveBy(1.3f, new CCPoint(14, 0)));
            Drone.RepeatForever(new CCSequence(jumpUp, jumpUp.Reverse()));
            Drone.RepeatForever(new CCSequence(jumpOut, jumpOut.Reverse()));
        }

	    protected override void Stage1(float duration)
	    {
	        base.Stage1(duration);

            // Cancels the climb and bobbing that base.Stage1 just added, so only the descent to
            // the ground line runs.
            Drone.StopAllActions();
	        CCEaseSineInOut mSlideToCenter = new CCEaseSineInOut(new CCMoveTo(duration, 
                new CCPoint(Bounds.Center.X + 141, Lines.PositionY + 2)));
            Drone.AddAction(mSlideToCenter);

        }
	}
}

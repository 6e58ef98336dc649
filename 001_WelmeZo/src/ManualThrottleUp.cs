/*
 * Animated throttle tutorial: a joystick with a thumb on it pushes up its track while a side-view
 * drone climbs 200 units past altitude lines, then the cycle restarts. The constructor builds all
 * sprites and sets the default title. AddedToScene resets positions and starts a repeating
 * schedule whose interval is the length RunAnimation returns. RunAnimation times Stage0, which
 * moves the joystick, and Stage1, which lifts and bobs the drone; subclasses override these three
 * methods to change the motion.
 */
using System;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
    public class ManualThrottleUpScene : TutorialScene
	{
		protected CCSprite Thumb;

		protected CCSprite Joystick;
		protected CCSprite JoystickLine;

        protected CCSprite Lines;
		protected CCSprite Drone;

	    protected CCSprite ProgressOutline;
	    protected CCProgressTimer ProgressBar;

		public ManualThrottleUpScene()
		{
		    this.Label.Text = AppResources.ReachAndHoldAltitude.ToUpper();

            this.Joystick = new CCSprite("TUTORIALS/ACADEMY 8/joystick_manual.png");
			// Z order 5 draws the joystick above its track and the other sprites, which use 0.
			base.AddChild(this.Joystick, 5);

			JoystickLine = new CCSprite("TUTORIALS/ACADEMY 8/manual throtle.png");
			this.JoystickLine.AnchorPoint = new CCPoint(0.5f, 0);
			this.JoystickLine.Position = new CCPoint(220, 183);
            base.AddChild(this.JoystickLine, 0);

			this.Thumb = new CCSprite("TUTORIALS/ACADEMY 4/palec.png");
			this.Thumb.AnchorPoint = new CCPoint(1, 1);
			this.Thumb.Position = this.Joystick.ScaledContentSize.Center + new CCPoint(36, 58 + this.Joystick.ScaledContentSize.Height/2);
            // The thumb is a child of the joystick, so it moves with it without any actions of its
            // own.
            this.Joystick.AddChild(this.Thumb, 10);

		    Lines = new CCSprite("TUTORIALS/ACADEMY 8/8 lines.png");
		    this.Lines.AnchorPoint = new CCPoint(0.5f, 0f);
		    this.Lines.Position = new CCPoint(Bounds.Center.X + 141, 200);
		    base.AddChild(this.Lines, 0);

            this.Drone = new CCSprite("TUTORIALS/ACADEMY 2/Drone_side.png");
			this.Drone.AnchorPoint = new CCPoint(0.5f, 0f);
            this.Drone.Position = new CCPoint(Bounds.Center.X + 141, Lines.PositionY + 2);
            base.AddChild(this.Drone, 0);

            ProgressOutline = new CCSprite("TUTORIALS/Progress bar outline.png");

            ProgressOutline.Position = new CCPoint(Bounds.Center.X, Bounds.Height - 136);
            base.AddChild(ProgressOutline, 0);

            ProgressBar = new CCProgressTimer("TUTORIALS/Progress bar inside.png");
            //Create a progress timer which will be used as a progress bar.
            ProgressBar.Type = CCProgressTimerType.Bar;
            ProgressBar.Midpoint = new CCPoint(0f, 0f);
            ProgressBar.BarChangeRate = new CCPoint(1f, 0);
            ProgressBar.Percentage = 0;
            ProgressBar.Position = ProgressOutline.Position;
            //Add the progress to the scene
            AddChild(ProgressBar, 0);

            this.ProgressBar.Visible = false;
		    this.ProgressOutline.Visible = false;

            // The later assignments overwrite the 65-unit shift: with Lines at y 200, both bars
            // end at y 560 on these resolutions.
            if (GlobalVariables.ScreenResolution == Resolution.Res19x10 || GlobalVariables.ScreenResolution == Resolution.Res16x10)
            {
                this.ProgressBar.PositionY += 65;
                this.ProgressOutline.PositionY += 65;

                this.ProgressBar.PositionY = Lines.PositionY + 360;
                this.ProgressOutline.PositionY = Lines.PositionY + 360;
            }

        }

		protected override void AddedToScene()
		{
            base.AddedToScene();

            Drone.Position = new CCPoint(Bounds.Center.X + 141, Lines.PositionY + 2);

            this.Joystick.Position = JoystickLine.Position + new CCPoint(0, JoystickLine.ScaledContentSize.Height * 0.1f);

		    int rate = 1;
            // RunAnimation returns the cycle length, so the schedule fires one cycle after the
            // first run and then back to back. The base version ignores rate.
            float time = RunAnimation(rate);

            Schedule((obj) =>
            {
                RunAnimation(rate);
            }, time);
        }

	    protected virtual float RunAnimation(float rate)
	    {
            float d = 0.5f;
            float stage1dur = 0.5f;
            float stage2dur = 1;

            ScheduleOnce((obj) =>
            {
                Stage0(stage1dur);
            }, d);

            ScheduleOnce((obj) =>
            {
                Stage1(stage2dur);
            }, d + stage1dur - 0.3f);

            // Stage0 fires at 0.5 s and Stage1 at 0.5 + 0.5 - 0.3 = 0.7 s, so the drone starts
            // climbing before the joystick finishes. The cycle lasts 0.5 * 2 + 0.5 + 1 = 2.5 s.
            return d * 2 + stage1dur + stage2dur;
        }

        protected virtual void Stage0(float duration)
        {
            // Stops the bobbing left running by the previous cycle's Stage1 and returns the drone
            // and joystick to their start positions, so every cycle begins from the same place.
            Drone.StopAllActions();
            Drone.Position = new CCPoint(Bounds.Center.X + 141, Lines.PositionY + 2);
            this.Joystick.Position = JoystickLine.Position + new CCPoint(0, JoystickLine.ScaledContentSize.Height * 0.1f);
            // A relative move of 80 percent of the track height takes the joystick from 10 to 90
            // percent.
            CCPoint finalAnalogePosition = new CCPoint(0, JoystickLine.ScaledContentSize.Height * 0.8f);

            CCEaseSineInOut mMoveThrottleAnalog = new CCEaseSineInOut(new CCMoveBy(duration/1, finalAnalogePosition));
            
            Joystick.AddAction(mMoveThrottleAnalog);
        }

	    protected virtual void Stage1(float duration)
	    {
	        CCEaseSineInOut mSlideToPlace = new CCEaseSineInOut(new CCMoveBy(duration / 1, new CCPoint(0, 200)));
	        Drone.AddAction(mSlideToPlace);

            CCEaseSineInOut jumpUp = new CCEaseSineInOut(new CCMoveBy(0.6f, new CCPoint(0, 10)));
            CCEaseSineInOut jumpOut = new CCEaseSineInOut(new CCMoveBy(0.8f, new CCPoint(17, 0)));
            // Two forever-repeating moves run at once, 10 units vertical and 17 sideways with
            // different periods, giving an uneven hover until the next Stage0 stops them.
            Drone.RepeatForever(new CCSequence(jumpUp, jumpUp.Reverse()));
            Drone.RepeatForever(new CCSequence(jumpOut, jumpOut.Reverse()));
        }
	}

	/// <summary>
	/// Keeps the base joystick animation but hides the drone, lines and progress bar, and shows a
	/// description label 110 units right of center instead.
	/// </summary>
	public class ManualThrottleDescription : ManualThrottleUpScene
	{
        public ManualThrottleDescription() { }

		private CCLabel DescriptionLabel;

		protected override void AddedToScene()
		{
		    base.AddedToScene();
		    Label.Text = AppResources.ManualThrottleControl.ToUpper();

            // Turns literal backslash-n sequences in the resource text into real line breaks
            // before upper-casing.
            var description = AppResources.ManualThrottleControlDescription.Replace("\\n", "\n").ToUpper();
		    DescriptionLabel = LabelCreator.CreateLabel(description,
		        "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Center);    
		    DescriptionLabel.Position = VisibleBoundsWorldspace.Center + new CCPoint(110, 0);
		    AddChild(DescriptionLabel);

		    this.ProgressBar.Visible = false;
		    this.ProgressOutline.Visible = false;
		    this.Lines.Visible = false;
		    this.Drone.Visible = false;
        }
	}
}

/*
 * Reuses the climb animation with the joystick throttle text, and hides the progress bar, its
 * outline and the altitude lines.
 */
using System;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
	public class ManualThrottleStart : ManualThrottleUpScene
	{
		public ManualThrottleStart() {}

		protected override void AddedToScene()
		{
			base.AddedToScene ();

			Label.Text = AppResources.JoystickControlThrottle.ToUpper();

            ProgressBar.Visible = false;
            ProgressOutline.Visible = false;
            Lines.Visible = false;
        }
	}
}

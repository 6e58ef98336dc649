/*
 * Reuses the descent animation with the joystick landing text, and hides the progress bar, its
 * outline and the altitude lines.
 */
using System;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
	public class ManualThrottleLand : ManualThrottleDownScene
	{
		public ManualThrottleLand() {}

		protected override void AddedToScene()
		{
			base.AddedToScene ();

			Label.Text = AppResources.LandSafelyWithJoystick.ToUpper();

			this.ProgressBar.Visible = false;
			this.ProgressOutline.Visible = false;
			this.Lines.Visible = false;
		}
	}
}

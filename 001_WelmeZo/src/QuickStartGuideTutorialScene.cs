/*
 * Minimal tutorial scene with no sprites: it centres the inherited label and shows the quick start
 * guide title in capitals.
 */
using System;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
	public class QuickStartGuideTutorialScene:TutorialScene
	{
		public QuickStartGuideTutorialScene ()
		{
		}

		protected override void AddedToScene ()
		{
			base.AddedToScene ();

			Label.Position = VisibleBoundsWorldspace.Center;
			Label.Text = AppResources.QuickstartGuide.ToUpper();		
		}
	}
}

/*
 * Explains the nitro power-up: the inherited label shows the description, above a green base
 * circle with the nitro image running its power-up animation.
 */
using CocosSharp;

namespace WelmeZo
{
	public class NitroExplanation : TutorialScene
	{
		public NitroExplanation()
		{
            
		}

		protected override void AddedToScene()
		{
			base.AddedToScene();


			if (Parent is TutorialWindow)
				(Parent as TutorialWindow).ShowFrame = true;

			Label.Text = WelmeZo.Localization.Resx.AppResources.NitroDescription.ToUpper();

			BaseCircle circle = new BaseCircle(CCColor3B.Green, "TUTORIALS/MULTIPLAYER/RACE/base_nitro.png", 75);
			circle.Position = VisibleBoundsWorldspace.Center + new CCPoint(0, 50);
			AddChild(circle, 0);
			circle.StartPowerUpAnimation();
		}
	}
}

/*
 * Explains the freeze power-up with the inherited Label and one base circle using the freeze
 * image, running its power-up animation.
 */
using CocosSharp;

namespace WelmeZo
{
	public class FreezeExplanation : TutorialScene
	{
		public FreezeExplanation()
		{

		}

		protected override void AddedToScene()
		{
			base.AddedToScene();


			if (Parent is TutorialWindow)
				(Parent as TutorialWindow).ShowFrame = true;

			// Label belongs to the base TutorialScene.
			Label.Text = WelmeZo.Localization.Resx.AppResources.FreezeDescription.ToUpper();

			BaseCircle circle = new BaseCircle(new CCColor3B(0, 255, 255), "TUTORIALS/MULTIPLAYER/RACE/base_freeze.png", 75);
			circle.Position = VisibleBoundsWorldspace.Center + new CCPoint(0, 50);
			AddChild(circle, 0);
            circle.StartPowerUpAnimation();
		}
	}
}

/*
 * Shows how to turn on a power-up. A single base circle runs the power-up animation with only its
 * power-up button visible, and a hand sprite is placed to the lower left of it.
 */
using CocosSharp;

namespace WelmeZo
{
	public class PowerUpTurnOn : TutorialScene
	{
		BaseCircle Base;

		CCSprite Hand;

		public PowerUpTurnOn()
		{
            
		}

		protected override void AddedToScene()
		{
			base.AddedToScene();


			if (Parent is TutorialWindow)
				(Parent as TutorialWindow).ShowFrame = true;

			Label.Text = WelmeZo.Localization.Resx.AppResources.TurnOnPowerUp.ToUpper();

			Base = new BaseCircle(new CCColor3B(0, 255, 255), "TUTORIALS/BASIC/base.png", 75);
			Base.Position = VisibleBoundsWorldspace.Center + new CCPoint(0, 50);
			AddChild(Base, 0);
			Base.StartPowerUpAnimation();

			Base.TurnOnButton.Visible = false;
            // The turn-on button is hidden so the power-up button is the only control shown.
            Base.PowerUpButton.Visible = true;

            Hand = new CCSprite("TUTORIALS/MULTIPLAYER/RACE/hand left.png");
            // The hand sits 410 units left of and 140 below the base.
            Hand.Position = new CCPoint(Base.PositionX - 410, Base.PositionY - 140);
            AddChild(Hand, 0);
		}
	}
}

/*
 * Shows two identical base circles side by side, 250 units left and right of center. The left one
 * runs the normal animation and the right one the power-up animation, each with a label 250 units
 * below it, so the two kinds of checkpoint can be compared. Both circles' buttons are hidden, so
 * the scene is only an illustration.
 */
using CocosSharp;

namespace WelmeZo
{
	public class CheckpointPowerUpDifference : TutorialScene
	{
		BaseCircle BaseNormal;

		CCLabel NormalLabel;

		BaseCircle BasePowerUp;

		CCLabel PowerUpLabel;

		public CheckpointPowerUpDifference()
		{
            
		}

		protected override void AddedToScene()
		{
			base.AddedToScene();


			// The frame is turned on only when the scene is hosted in a TutorialWindow.
			if (Parent is TutorialWindow)
				(Parent as TutorialWindow).ShowFrame = true;

            BaseNormal = new BaseCircle(new CCColor3B(0, 255, 255), "TUTORIALS/BASIC/base.png", 75);
			BaseNormal.Position = VisibleBoundsWorldspace.Center + new CCPoint(-250, 50);
			AddChild(BaseNormal, 0);
			BaseNormal.StartAnimation();

			BaseNormal.TurnOnButton.Visible = false;
			BaseNormal.PowerUpButton.Visible = false;


			NormalLabel = LabelCreator.CreateLabel(WelmeZo.Localization.Resx.AppResources.Checkpoint.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Center);
			NormalLabel.Position = BaseNormal.Position + new CCPoint(0, -250);
			AddChild(NormalLabel, 0);

			BasePowerUp = new BaseCircle(new CCColor3B(0, 255, 255), "TUTORIALS/BASIC/base.png", 75);
            BasePowerUp.Position = VisibleBoundsWorldspace.Center + new CCPoint(250, 50);
			AddChild(BasePowerUp, 0);
			BasePowerUp.StartPowerUpAnimation();

			BasePowerUp.TurnOnButton.Visible = false;
			BasePowerUp.PowerUpButton.Visible = false;


			PowerUpLabel = LabelCreator.CreateLabel(WelmeZo.Localization.Resx.AppResources.CheckpointWithPowerup.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Center);
			PowerUpLabel.Position = BasePowerUp.Position + new CCPoint(0, -250);
			AddChild(PowerUpLabel, 0);
		}
	}
}

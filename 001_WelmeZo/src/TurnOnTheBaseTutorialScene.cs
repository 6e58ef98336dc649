/*
 * Tutorial page showing a red base with its turn-on button visible and its power-up button hidden,
 * plus a hand sprite at the lower right, under the turn-on-base label.
 */
namespace WelmeZo
{
    using CocosSharp;
    using WelmeZo.Localization.Resx;

    public class TurnOnTheBaseTutorialScene : TutorialScene
    {
        protected BaseCircle Base;
        protected CCSprite Hand;

        protected override void AddedToScene()
        {
            base.AddedToScene();
            this.Label.Text = AppResources.TurnOnBase.ToUpper();

            this.Base = new BaseCircle(CCColor3B.Red, "TUTORIALS/BASIC/base.png", pHeight: 75);
            this.Base.Position = this.VisibleBoundsWorldspace.Center + new CCPoint(0, 50);
            AddChild(this.Base);
            this.Base.StartAnimation();
            this.Base.TurnOnButton.Visible = true;
            this.Base.PowerUpButton.Visible = false;


            this.Hand = new CCSprite("TUTORIALS/MULTIPLAYER/RACE/hand right.png");
            // Offset from the base's position, 410 points right and 140 down, so moving the base
            // moves the hand with it.
            this.Hand.Position = new CCPoint(this.Base.PositionX + 410, this.Base.PositionY - 140);

            AddChild(this.Hand);
        }
    }
}

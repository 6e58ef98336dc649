/*
 * A player-selection button that shows the player's avatar, a glow tinted with the player's color,
 * and the player's name below. Selected shows or hides the glow, which starts hidden. Selected
 * works only after AddedToScene has created the glow sprite.
 */
using CocosSharp;

namespace WelmeZo
{
  public class SelectPlayerButton : Button
  {
    CCSprite SelectedSprite;
    CCSprite TopSprite;
    CCLabel NameLabel;

    Player CurrentPlayer;

    public bool Selected
    {
      get
      {
        return SelectedSprite.Visible;
      }
      set
      {
        SelectedSprite.Visible = value;
      }
    }

    public SelectPlayerButton(Player player) : base(player.Avatar)
    {
      CurrentPlayer = player;
    }

    protected override void AddedToScene()
    {
      base.AddedToScene();

      // The node's Name is taken from the player's name when the button joins the scene.
      Name = CurrentPlayer.Name;

      SelectedSprite = new CCSprite("images/Log/AvatarGlow.png");
      SelectedSprite.Position = ContentSize.Center;
      SelectedSprite.Color = CurrentPlayer.GetColor();
      AddChild(SelectedSprite, 0);
      SelectedSprite.Visible = false;

      TopSprite = new CCSprite(CurrentPlayer.Avatar);
      TopSprite.Position = ContentSize.Center;
      AddChild(TopSprite, 0);

      NameLabel = LabelCreator.CreateLabel(CurrentPlayer.Name, "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Center);
      // At a fixed y of −50, the name sits below the button's bottom edge.
      NameLabel.Position = new CCPoint(ContentSize.Center.X, -50);
      AddChild(NameLabel, 0);
    }
  }
}

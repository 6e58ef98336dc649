/*
 * A level-selection button built from a backdrop, two player-colored overlay sprites, an icon and
 * a caption. The constructor creates the children, and AddedToScene positions and attaches them
 * before showing the rest state. The rest and pressed states swap which overlay is visible.
 * Disable and Enable dim or restore the rest overlay unless ForibidenAction is set. The static
 * DrawOutlines places a row of connecting outline sprites spaced DISTANCE apart.
 */
using CocosSharp;
using System;

namespace WelmeZo
{
  public class LevelButton : Button, IVariableColor
  {
    private PlayerColorSprite RestSprite;
    private PlayerColorSprite ActiveSprite;
    private CCSprite Icon;
    private CCLabel Label;

    /// <summary>
    /// Horizontal spacing between consecutive outlines in DrawOutlines.
    /// </summary>
    public const float DISTANCE = 250f;

    public LevelButton(CCSprite icon, string label = "") : base("GAMES/podklad-pod-ikonky.png")
    {
      RestSprite = new PlayerColorSprite("GAMES/neoznacena ikonka.png");
      ActiveSprite = new PlayerColorSprite("GAMES/oznacena ikonka.png");
      Icon = icon;

      // Scale is set to 120 divided by the larger scaled side. An unscaled 240×180 icon therefore
      // gets Scale 0.5 and becomes 120×90, while icons at most 120 keep their scale.
      float maxDimension = Math.Max(Icon.ScaledContentSize.Width, Icon.ScaledContentSize.Height);
      if (maxDimension > 120)
      {
        Icon.Scale = (float)(120d / maxDimension);
      }

      Label = LabelCreator.CreateLabel(label, "fonts/Montserrat-SemiBold.ttf", 17, CCTextAlignment.Center);
    }

    protected override void AddedToScene()
    {
      base.AddedToScene();

      RestSprite.Position = ContentSize.Center;
      AddChild(RestSprite, 5);

      // The active overlay sits one unit lower than the rest overlay.
      ActiveSprite.Position = ContentSize.Center - (new CCPoint(0, 1));
      AddChild(ActiveSprite, 10);

      Icon.Position = ContentSize.Center;
      AddChild(Icon, 20);

      // At 0.62 of the height below the center, the caption lies below the button's bottom edge,
      // which is 0.5 of the height below the center.
      Label.Position = ContentSize.Center - (new CCPoint(0, ContentSize.Height * 0.62f));
      AddChild(Label, 20);

      ChangeVisualRest();
    }

    public static CCSprite[] DrawOutlines(CCLayer parent, int count, CCRect Bounds, float xLeft)
    {
      // Outline i is centered at (Bounds.MidX − xLeft + i × 250, Bounds.MidY). The first outline
      // uses the open-right image, the last the open-left image, and inner ones open both sides.
      // With count 1 only the open-right image is used, and count 0 returns an empty array.
      float minX = Bounds.MidX - xLeft;

      CCSprite[] resultArray = new CCSprite[count];

      for (int i = 0; i < count; i++)
      {
        PlayerColorSprite outline;
        if (i == 0)
        {
          outline = new PlayerColorSprite("GAMES/outline open right.png");
        }
        else if (i == count - 1)
        {
          outline = new PlayerColorSprite("GAMES/outline open left.png");
        }
        else
        {
          outline = new PlayerColorSprite("GAMES/outline open both sides.png");
        }
        outline.Position = new CCPoint(minX + (i * DISTANCE), Bounds.MidY);
        resultArray[i] = outline;
        parent.AddChild(outline, 100);
      }

      return resultArray;
    }

    protected override void ChangeVisualRest()
    {
      ActiveSprite.Visible = false;
      RestSprite.Visible = true;
      // In the rest state the caption is shown at three-quarter scale.
      Label.Scale = 0.75f;
    }

    protected override void ChangeVisualPressed()
    {
      ActiveSprite.Visible = true;
      RestSprite.Visible = false;

      // The pressed state replaces the caption instead of rescaling it. The old label is removed
      // with cleanup, and a freshly created label with the same text is attached, so Label always
      // refers to the attached child.
      CCLabel newLabel = LabelCreator.CreateLabel(Label.Text, "fonts/Montserrat-SemiBold.ttf", 17, CCTextAlignment.Center);
      newLabel.Position = ContentSize.Center - (new CCPoint(0, ContentSize.Height * 0.62f));
      this.RemoveChild(Label, true);
      Label = newLabel;
      AddChild(Label, 20);
    }

    public override void Disable()
    {
      base.Disable();

      // The opacity is changed only when ForibidenAction is false.
      if (!ForibidenAction)
      {
        RestSprite.Opacity = 100;
      }
    }

    public override void Enable()
    {
      base.Enable();

      if (!ForibidenAction)
      {
        RestSprite.Opacity = 255;
      }
    }

    public void UpdatePlayerColor()
    {
      // Only direct children are visited, so nested nodes are not refreshed here.
      foreach (var child in Children)
      {
        if (child is IVariableColor)
        {
          (child as IVariableColor).UpdatePlayerColor();
        }
      }
    }

    public void StartIconPulsate()
    {
      if (Icon != null) Icon.RepeatForever(GeneratePulsateEffect());
    }

    public void StopIconPulsate()
    {
      // StopAllActions halts every action on the icon, not only the pulse, and leaves the scale
      // wherever the pulse had reached.
      if (Icon != null) Icon.StopAllActions();
    }

    CCFiniteTimeAction GeneratePulsateEffect()
    {
      // The targets are fixed from ScaleX when the action is built, so the icon swings to that
      // value plus 0.1 and then minus 0.1. For example, a scale of 0.5 pulses to 0.6 and then 0.4.
      CCScaleTo scaleUp = new CCScaleTo(0.5f, Icon.ScaleX + 0.1f);
      CCScaleTo scaleDown = new CCScaleTo(0.5f, Icon.ScaleX - 0.1f);

      CCSequence pulsate = new CCSequence(scaleUp, scaleDown);
      return pulsate;
    }
  }
}

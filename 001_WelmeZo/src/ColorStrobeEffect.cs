/*
 * A drone trick that toggles the LED effect. When the default effect is active, a click replaces
 * it with a blinking effect in the current player's color. Any other effect is replaced by the
 * default, and DisableTrick always restores the default.
 */
using CocosSharp;
using System;

namespace WelmeZo
{
  [Serializable]
  public class ColorStrobeEffect : TrickBase
  {
    public override int Cost => 3000;

    public override string Description => Localization.Resx.AppResources.ColorStrobeEffectDescription;

    public override string ButtonLogo => "images/MissionSystemImages/TrickLogos/strobeColorBody.png";

    public override string TrickName { get; } = "ColorStrobe";

    public override void ClickEndedActionEvent(object sender, EventArgs args)
    {
      if (DroneDevice.Effect is DefaultLedEffect)
      {
        DroneDevice.Effect = new BlickLedEffect(0, GlobalVariables.CurrentPlayer.GetColor(), false);
      }
      else
      {
        DroneDevice.Effect = new DefaultLedEffect();
      }
    }

    public override void DisableTrick()
    {
      DroneDevice.Effect = new DefaultLedEffect();
    }
  }
}

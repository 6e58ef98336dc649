/*
 * A trick that toggles stealth mode. From the default effect, a click switches the drone LEDs to a
 * plain black color effect; from any other effect, it restores the default. DisableTrick always
 * restores the default effect.
 */
using CocosSharp;
using WelmeZo.Localization.Resx;
using System;
using System.Timers;

namespace WelmeZo
{
  [Serializable]
  public class StealthModeEffect : TrickBase
  {
    public override string TrickName { get; } = "StealthMode";

    public override int Cost => 1000;

    public override string Description => AppResources.StealthModeEffectDescription;

    public override string ButtonLogo => "images/MissionSystemImages/TrickLogos/stealthMode.png";

    public override void ClickEndedActionEvent(object sender, EventArgs args)
    {
      if (DroneDevice.Effect is DefaultLedEffect)
      {
        // Only the default effect leads to stealth; any other active effect is reset to the
        // default.
        DroneDevice.Effect = new PlainColorLedEffect(CCColor3B.Black);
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

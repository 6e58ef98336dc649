/*
 * RainbowLedEffect cycles the drone color around the hue wheel, with saturation and brightness
 * taken from pure green. RainbowEffect is the trick that toggles between that effect and the
 * default one. Each SendLedData call advances the hue by 0.02 and sends the resulting color.
 */
using CocosSharp;
using System;
using System.Drawing;

namespace WelmeZo
{
  public class RainbowLedEffect : LedEffect
  {
    float Hue;
    float Saturation;
    float Brightness;

    public RainbowLedEffect()
    {
      SetLifespan();
      SetupColors();
    }

    public RainbowLedEffect(float lifespanSeconds)
    {
      SetLifespan(lifespanSeconds);
      SetupColors();
    }

    private void SetupColors()
    {
      // Pure green gives a hue of 120/360, about 0.333, saturation 1 and brightness 0.5. These
      // values are HSL components, which FromHSL receives.
      Color color = Color.FromArgb(0, 255, 0);

      Hue = color.GetHue() / 360f;
      Saturation = color.GetSaturation();
      Brightness = color.GetBrightness();
    }

    protected override void SendLedData()
    {
      // A full cycle takes 50 calls; once the hue exceeds 1 it wraps back down by 1.
      Hue += 0.02f;
      Hue = Hue <= 1 ? Hue : Hue - 1;
      DroneDevice.SetDroneColor(Helpers.FromHSL(Hue, Saturation, Brightness));
    }
  }

  [Serializable]
  public class RainbowEffect : TrickBase
  {
    public override int Cost => 2000;

    public override string Description => Localization.Resx.AppResources.RainbowEffectDescription.Replace("\\n", "\n"); 

    public override string ButtonLogo => "images/MissionSystemImages/TrickLogos/rainbow.png";

    public override void ClickEndedActionEvent(object sender, EventArgs args)
    {
      // Only the default effect switches to rainbow. Any other active effect, including another
      // trick's effect, is reset to the default.
      if (DroneDevice.Effect is DefaultLedEffect)
      {
        DroneDevice.Effect = new RainbowLedEffect();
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

    public override string TrickName { get; } = "Rainbow";
  }
}

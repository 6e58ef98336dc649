/*
 * A hold-to-boost trick. Pressing starts a 50 ms timer and sets PitchNitro to a pitch pushed 20
 * past the player's MaximalTilt, in the direction dnb_pitch currently leans. Each tick recomputes
 * that value, and releasing calls DisableTrick, which stops the timer and zeroes PitchNitro.
 */
using CocosSharp;
using System;
using System.Timers;

namespace WelmeZo
{
  [Serializable]
  public class NitroEffect : TrickBase
  {
    [NonSerialized]
    private Timer NitroTimer;

    public override int Cost => 1000;

    public override string Description => Localization.Resx.AppResources.NitroEffectDescription;

    public override string ButtonLogo => "images/MissionSystemImages/TrickLogos/nitro.png";

    public override string TrickName { get; } = "Nitro";

    public override void ClickStartedActionEvent(object sender, EventArgs args)
    {
      // Clears any timer left from an earlier press so that only one runs.
      DisableTrick();

      NitroTimer = new Timer(50);
      NitroTimer.Elapsed += NitroTimerElapsed;
      NitroTimer.Start();

      // For example, a MaximalTilt of 40 gives 60, so PitchNitro becomes 187 when dnb_pitch is 127
      // or higher and 67 otherwise. The clamp keeps large tilts within 0–255 before the byte cast.
      int maxTilt = GlobalVariables.CurrentPlayer.MaximalTilt + 20;

      if (App.BLEMessage.MwGui.dnb_pitch >= 127)
      {
        App.BLEMessage.PitchNitro = (byte)CCMathHelper.Clamp(127 + maxTilt, 0, 255);
      }
      else
      {
        App.BLEMessage.PitchNitro = (byte)CCMathHelper.Clamp(127 - maxTilt, 0, 255);
      }
    }

    public override void ClickEndedActionEvent(object sender, EventArgs args)
    {
      DisableTrick();
    }

    private void NitroTimerElapsed(object sender, ElapsedEventArgs e)
    {
      // Recomputed on every tick so that PitchNitro follows any change in the direction of
      // dnb_pitch during the hold.
      int maxTilt = GlobalVariables.CurrentPlayer.MaximalTilt + 20;

      if (App.BLEMessage.MwGui.dnb_pitch >= 127)
      {
        App.BLEMessage.PitchNitro = (byte)CCMathHelper.Clamp(127 + maxTilt, 0, 255);
      }
      else
      {
        App.BLEMessage.PitchNitro = (byte)CCMathHelper.Clamp(127 - maxTilt, 0, 255);
      }
    }

    public override void DisableTrick()
    {
      if (NitroTimer != null)
      {
        NitroTimer.Stop();
        NitroTimer.Elapsed -= NitroTimerElapsed;
        NitroTimer.Close();
        NitroTimer.Dispose();
        NitroTimer = null;
      }
      // PitchNitro is zeroed even when no timer was running.
      App.BLEMessage.PitchNitro = 0;
    }
  }
}

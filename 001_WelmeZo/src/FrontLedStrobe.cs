/*
 * A trick that strobes the front LED. The first click starts a 150 ms timer; each tick flips
 * Status and sends 1 or 0 to SetFrontLed. The next click stops the strobe through DisableTrick,
 * and a null StrobeTimer is what marks the strobe as off.
 */
using CocosSharp;
using System;
using System.Timers;

namespace WelmeZo
{
  [Serializable]
  public class FrontLedStrobeEffect : TrickBase
  {
    [NonSerialized]
    private bool Status;
    [NonSerialized]
    private Timer StrobeTimer;

    public override int Cost => 3000;

    public override string Description => Localization.Resx.AppResources.FrontLedStrobeEffectDescription.Replace("\\n", "\n");

    public override string ButtonLogo => "images/MissionSystemImages/TrickLogos/strobeFrontLed.png";

    public override string TrickName { get; } = "FrontLedStrobe";

    public override void ClickEndedActionEvent(object sender, EventArgs args)
    {
      if (StrobeTimer == null)
      {
        // System.Timers.Timer raises Elapsed on a thread-pool thread, so StrobeTimerElapsed runs
        // off the thread that handled the click.
        StrobeTimer = new Timer(150);
        StrobeTimer.Elapsed += StrobeTimerElapsed;
        StrobeTimer.Start();
      }
      else
      {
        DisableTrick();
      }
    }

    private void StrobeTimerElapsed(object sender, ElapsedEventArgs e)
    {
      Status = !Status;
      byte newStatus = Status ? (byte)1 : (byte)0;
      App.BLEMessage.SetFrontLed(newStatus);
    }

    public override void DisableTrick()
    {
      if (StrobeTimer != null)
      {
        StrobeTimer.Stop();
        StrobeTimer.Elapsed -= StrobeTimerElapsed;
        StrobeTimer.Close();
        StrobeTimer.Dispose();
        StrobeTimer = null;
      }

      // Resetting Status makes the next strobe begin with an on tick, since the first tick flips
      // false to true and sends 1.
      Status = false;
      App.BLEMessage.SetFrontLed(0);
    }
  }
}

/*
 * A trick that turns the drone in two steps. A click calls RotateBy(180) at once and starts a
 * one-shot 2 s timer, whose handler calls RotateBy(160) and then disposes that timer.
 */
using CocosSharp;
using System;
using System.Timers;

namespace WelmeZo
{
  [Serializable]
  public class Rotate360 : TrickBase
  {
    [NonSerialized]
    private Timer RotationTimer;

    public override int Cost => 1000;

    public override string Description => Localization.Resx.AppResources.Rotate360Description.Replace("\\n", "\n");

    public override string ButtonLogo => "images/MissionSystemImages/TrickLogos/rotate360.png";

    public override string TrickName { get; } = "Rotate360";

    public override void ClickEndedActionEvent(object sender, EventArgs args)
    {
      DroneDevice.RotateBy(180);

      // Each click creates its own timer and overwrites RotationTimer. The handler disposes the
      // timer through sender, so each timer cleans up after itself.
      RotationTimer = new Timer(2000);
      RotationTimer.Elapsed += TimerElapsed;
      // AutoReset false makes the timer fire only once.
      RotationTimer.AutoReset = false;
      RotationTimer.Start();
    }

    private void TimerElapsed(object sender, ElapsedEventArgs e)
    {
      DroneDevice.RotateBy(160);
      ((Timer)sender).Stop();
      ((Timer)sender).Close();
      ((Timer)sender).Dispose();
    }

    public override void DisableTrick()
    {
    }
  }
}

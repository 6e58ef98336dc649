/*
 * A spin trick that ramps YawNitro with a 50 ms timer. Starting at 127, the value climbs 5 per
 * tick to 254 and holds there while Miliseconds accumulates. After more than 2000 ms at the top it
 * falls 5 per tick until it reaches 127, where it is zeroed and the timer is torn down. A null
 * RotateTimer marks the trick as idle, so clicks during a spin are ignored.
 */
using CocosSharp;
using System;
using System.Timers;

namespace WelmeZo
{
  [Serializable]
  public class RotateExtreme : TrickBase
  {
    [NonSerialized]
    private Timer RotateTimer;
    [NonSerialized]
    private bool Phase;
    [NonSerialized]
    private int Miliseconds;

    public override int Cost => 10000;

    public override string Description => Localization.Resx.AppResources.RotateExtremeDescription.Replace("\\n", "\n"); 

    public override string ButtonLogo => "images/MissionSystemImages/TrickLogos/rotate360.png";

    public override string TrickName { get; } = "RotateExtreme";

    public override void ClickEndedActionEvent(object sender, EventArgs args)
    {
      if (RotateTimer == null)
      {
        Phase = true;
        Miliseconds = 0;
        App.BLEMessage.YawNitro = 127;
        RotateTimer = new Timer(50);
        RotateTimer.Elapsed += ResetRotate;
        RotateTimer.AutoReset = true;
        RotateTimer.Start();
      }
    }
    
    private void ResetRotate(object sender, ElapsedEventArgs e)
    {
      if (Phase)
      {
        // The value climbs 132, 137, … 252, and the 26th tick clamps it to 254. From then on each
        // tick adds 50 ms, so Phase flips on the 41st tick at the top, when the count reaches
        // 2050.
        App.BLEMessage.YawNitro = (byte)CCMathHelper.Clamp(App.BLEMessage.YawNitro + 5, 127, 254);

        if (App.BLEMessage.YawNitro >= 254)
        {
          Miliseconds += (int)RotateTimer.Interval;
        }

        if (Miliseconds > 2000)
        {
          Phase = !Phase;
        }
      }
      else
      {
        // On the way down the value goes 254, 249, … 129, then 124. The clamp below lifts 124 to
        // 127, which triggers the stop.
        App.BLEMessage.YawNitro -= 5;
      }

      App.BLEMessage.YawNitro = (byte)CCMathHelper.Clamp(App.BLEMessage.YawNitro, 127, 254);

      if (App.BLEMessage.YawNitro <= 127)
      {
        App.BLEMessage.YawNitro = 0;
        RotateTimer.Stop();
        RotateTimer.Elapsed -= ResetRotate;
        RotateTimer.Close();
        RotateTimer.Dispose();
        RotateTimer = null;
      }
      // Writes each tick's YawNitro value to the console.
      Console.WriteLine(App.BLEMessage.YawNitro);
    }

    public override void DisableTrick()
    {
      // YawNitro is zeroed first, and any spin in progress is then stopped and its timer released.
      App.BLEMessage.YawNitro = 0;
      if (RotateTimer != null)
      {
        RotateTimer.Stop();
        RotateTimer.Elapsed -= ResetRotate;
        RotateTimer.Close();
        RotateTimer.Dispose();
        RotateTimer = null;
      }
    }
  }
}

/*
 * A trick that turns the drone 180 degrees through DroneDevice.RotateBy on every click. It keeps
 * no state, so DisableTrick has nothing to undo.
 */
using CocosSharp;
using System;
using System.Timers;

namespace WelmeZo
{
  [Serializable]
  public class Rotate180 : TrickBase
  {
    public override int Cost => 5000;

    public override string Description => Localization.Resx.AppResources.Rotate180Description.Replace("\\n", "\n"); 

    public override string ButtonLogo => "images/MissionSystemImages/TrickLogos/rotate180.png";

    public override string TrickName { get; } = "Rotate180";

    public override void ClickEndedActionEvent(object sender, EventArgs args)
    {
      DroneDevice.RotateBy(180);
    }

    public override void DisableTrick()
    {
    }
  }
}

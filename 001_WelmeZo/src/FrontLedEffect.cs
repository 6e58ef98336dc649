/*
 * A trick that toggles the drone's front LED with each click. The on/off state is kept in Status,
 * which is not serialized and so starts off after deserialization. Players with DevPasswordSet
 * instead get a drone shot message sent through send_dnb_ir.
 */
using System;

namespace WelmeZo
{
  [Serializable]
  public class FrontLedEffect : TrickBase
  {
    [NonSerialized]
    private bool Status;

    public override int Cost => 1000;

    public override string Description => Localization.Resx.AppResources.FrontLedEffectDescription;

    public override string ButtonLogo => "images/MissionSystemImages/TrickLogos/frontLed.png";

    public override string TrickName { get; } = "FrontLed";

    public override void ClickEndedActionEvent(object sender, EventArgs args)
    {
      // In this branch the click returns without touching Status or the LED.
      if (GlobalVariables.CurrentPlayer.DevPasswordSet)
      {
        App.BLEMessage.MwGui.dnb_snd_game = BaseConquerDroneIRMessage.CreateDroneShotMessage(1);
        App.BLEMessage.send_dnb_ir();
        return;
      }

      Status = !Status;
      byte newColor = Status ? (byte)1 : (byte)0;
      App.BLEMessage.SetFrontLed(newColor);
    }

    public override void DisableTrick()
    {
      Status = false;
      App.BLEMessage.SetFrontLed(0);
    }
  }
}

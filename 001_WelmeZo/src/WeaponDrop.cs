/*
 * Purchasable trick costing 5000 that sends the Drop IR byte over Bluetooth when its click-ended
 * event fires.
 */
using System;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
    [Serializable]
    public class WeaponDrop : TrickBase
    {
        public override string TrickName { get; } = "Drop";
        public WeaponDrop() : base()
        {
        }

        public override int Cost => 5000;

        public override string Description => AppResources.DropWeapon.ToUpper();

        public override string ButtonLogo => "images/MissionSystemImages/TrickLogos/weaponDrop.png";

        /// <summary>
        /// Acts only while MwGui reports flying: it plays the sound, stores the Drop byte (120) in
        /// dnb_snd_game, then send_dnb_ir transmits it. Otherwise the click does nothing.
        /// </summary>
        public override void ClickEndedActionEvent(object sender, EventArgs args)
        {
            if (App.BLEMessage.MwGui.IsFlying)
            {
                GlobalVariables.AudioEngine.PlaySound("CannonLight.mp3");
                App.BLEMessage.MwGui.dnb_snd_game = FreeFlightWeapons.GetIRMessageValue(PlayerDebuf.Drop);
                App.BLEMessage.send_dnb_ir();
            }
        }

        public override void DisableTrick()
        {
        }
    }
}

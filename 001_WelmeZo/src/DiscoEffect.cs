/*
 * Provides a purchasable trick that toggles a disco mode on and off. While it is on, a 100 ms
 * timer flips the front LED and the drone uses DiscoLedEffect. A second click, or DisableTrick,
 * tears the timer down, turns the LED off and restores DefaultLedEffect.
 */
using System;
using Xamarin.Forms;
using System.Timers;

namespace WelmeZo
{
    [Serializable]
    public class DiscoEffect : TrickBase
    {
        public override int Cost => 10000;

        /// <summary>
        /// The LED state and timer are runtime-only and are excluded from serialization.
        /// </summary>
        [NonSerialized]
        bool Status = false;

        [NonSerialized]
        Timer StrobeTimer;

        public override string Description { get => Localization.Resx.AppResources.DiscoEffectDescription; }

        public override string TrickName { get; } = "Disco";

        public override string ButtonLogo => "images/MissionSystemImages/TrickLogos/sideFlipLeft.png";

        public DiscoEffect()
        {

        }

        public override void ClickEndedActionEvent(object sender, EventArgs args)
        {
            // A null timer means the effect is off, so the same click handler both starts and
            // stops it.
            if (StrobeTimer == null)
            {
                StrobeTimer = new Timer(100);
                StrobeTimer.Elapsed += StrobeTimerElapsed;
                StrobeTimer.Start();

                DroneDevice.Effect = new DiscoLedEffect();
            }
            else
                DisableTrick();
        }

        private void StrobeTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // The state alternates on every 100 ms tick, so the LED blinks on for 100 ms and off
            // for 100 ms.
            Status = !Status;

            byte status = Status == true ? (byte)1 : (byte)0;

            App.BLEMessage.SetFrontLed(status);
        }

        public override void DisableTrick()
        {
            // The handler is detached and the timer nulled so a later click starts a fresh timer.
            StrobeTimer?.Stop();
            if (StrobeTimer != null)
            {
                StrobeTimer.Elapsed -= StrobeTimerElapsed;
                StrobeTimer.Close();
                StrobeTimer.Dispose();
                StrobeTimer = null;
            }
            Status = false;
            App.BLEMessage.SetFrontLed(0);

            DroneDevice.Effect = new DefaultLedEffect();
        }
    }
}

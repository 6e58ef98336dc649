/*
 * Trick costing 5000 that switches the drone's LED effect between the default effect and the
 * roll/pitch color wheel effect; DisableTrick always returns to the default.
 */
namespace WelmeZo
{
    using System;
    using WelmeZo.Localization.Resx;

    [Serializable]
    public class RPYColorWheel : TrickBase
    {
        public RPYColorWheel()
        {
        }

        public override int Cost { get { return 5000; } }

        /// <summary>
        /// The resource text holds a literal backslash-n sequence, which is replaced here with real
        /// line breaks.
        /// </summary>
        public override string Description => AppResources.RPYColorWheelDescription.Replace("\\n", "\n");

        public override string ButtonLogo => "images/MissionSystemImages/TrickLogos/circlecolorful.png";

        public override string TrickName { get; } = "RPY Color Wheel 2";

        public override void ClickEndedActionEvent(object sender, EventArgs args)
        {
            // Any effect other than the default is replaced by the default, not by the wheel.
            if (DroneDevice.Effect is DefaultLedEffect)
            {
                DroneDevice.Effect = new RPYColorWheelEffect();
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

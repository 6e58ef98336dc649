/*
 * Adds a vertical oscillation to the horizontal model: after each base roll/pitch send, it sets an
 * altitude-hold target of 1000 + 200·sin(ticks·0.05) and sends it.
 */
using System;
using CocosSharp;

namespace WelmeZo
{
    public class VerticalHorizontalMovementModel : HorizontalMovementModel
    {
        int ticks;
        int pause;

        public VerticalHorizontalMovementModel(Player player, int timeBetweenMovements) : base(player, timeBetweenMovements)
        {
            this.Player = player;
            this.TimeBetweenMovements = timeBetweenMovements;
            this.ticks = 0;
        }

        protected override void SendOutputToDrone(Int16 normalizedYawDegrees)
        {
            base.SendOutputToDrone(normalizedYawDegrees);

            // Ticks advance only outside pauses, and every 63rd tick starts a pause of 75–129
            // calls; 63·0.05 ≈ π, so each pause falls near the 1000 midpoint.
            App.BLEMessage.MwGui.dnb_alt_hold = (UInt16)(1000 + 200 * Math.Sin(ticks * 0.05));

            if (this.pause == 0)
            {
                if (this.ticks % 63 == 0)
                {
                    this.pause = 90 + rnd.Next(-15, 40);
                }

                this.ticks++;
            }
            else
            {
                this.pause--;
            }

            App.BLEMessage.send_alt();
        }

        public override void Reset()
        {
            base.Reset();
            this.ticks = 0;
        }
    }
}

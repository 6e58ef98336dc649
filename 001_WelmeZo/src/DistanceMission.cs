/*
 * Runs a distance mission by turning the drone's reported tilt angles into a speed and adding that
 * speed into a flown distance. MissionBase starts a 100 ms timer that calls CheckProgress on every
 * tick. Each tick runs the base check first, then updates the speeds and distance, and raises
 * MissionCompleted once DistanceToFly is reached. The speed and distance fields exist only while
 * the mission runs.
 */
using System;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
    [Serializable]
    public class DistanceMission : MissionBase
    {
        public int DistanceToFly { get; set; }

        [NonSerialized]
        double DistanceFlown;

        [NonSerialized]
        double SpeedX;
        [NonSerialized]
        double SpeedY;


        public override float ProgressPercentage
        {
            get
            {
                // Percentage of the required distance flown, kept within 0..100 so that
                // overshooting still shows a full bar. For example, 150 flown of 300 gives 50.
                float p = ((float)DistanceFlown / (float)DistanceToFly) * 100.0f;
                float Percentage = CCMathHelper.Clamp(p, 0, 100);
                return Percentage;
            }
        }

        public DistanceMission()
            : base()
        {
            this.MissionType = MissionType.Distance;
        }

        public override void ActivateMission()
        {
            base.ActivateMission();
            DistanceFlown = 0;
            SpeedX = 0;
            SpeedY = 0;
        }

        protected override void CheckProgress(Object sender, System.Timers.ElapsedEventArgs args)
        {
            base.CheckProgress(sender, args);
            int anglex = Math.Abs(App.BLEMessage.MwGui.angx);
            int angley = Math.Abs(App.BLEMessage.MwGui.angy);
            // A tilt below 3 on an axis sets that axis's speed back to zero. This runs before the
            // flying check, so a level or landed drone always starts again from rest.
            if (anglex < 3) { SpeedX = 0; }
            if (angley < 3) { SpeedY = 0; }

            if (App.BluetoothLE.Connected && App.BLEMessage.MwGui.isFlying == 1 && !MissionEnded)
            {
                if ((ManualRequirement && !GlobalVariables.CurrentPlayer.Autoaltitude) || (!ManualRequirement))
                {
                    // Tilt works as an acceleration over one tick. With the 100 ms interval, an
                    // angx of 10 adds 1 to SpeedX.
                    SpeedX += App.BLEMessage.MwGui.angx * ProgressTimer.Interval / 1000.0;
                    SpeedY += App.BLEMessage.MwGui.angy * ProgressTimer.Interval / 1000.0;

                    double SpeedLimit = 100;
                    SpeedX = Helpers.Clamp(SpeedX, -SpeedLimit, SpeedLimit);
                    SpeedY = Helpers.Clamp(SpeedY, -SpeedLimit, SpeedLimit);
                    double speed = Math.Sqrt((SpeedX * SpeedX + SpeedY * SpeedY));
                    // Distance grows only when either axis is above 2. SpeedX 30 and SpeedY 40
                    // give a speed of 50, which adds 5 per 100 ms tick.
                    if (Math.Abs(SpeedX) > 2 || Math.Abs(SpeedY) > 2)
                    {
                        DistanceFlown += (speed * ProgressTimer.Interval / 1000.0); //100ms -> s
                        if (ProgressPercentage < 100) { GlobalVariables.AudioEngine.PlaySound("Charged.mp3"); }
                    }
                }
            }
            // Completion is checked outside the flying block, so the mission can end on a tick
            // that added no distance.
            if (DistanceFlown >= DistanceToFly && !MissionEnded) { MissionCompleted(this, new EventArgs()); }
            App.BLEMessage.MSPquery(108);
        }
    }
}

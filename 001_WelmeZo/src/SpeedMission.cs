/*
 * Runs a speed mission that counts the time the drone holds an estimated speed above
 * RequiredSpeed. The speed comes from adding tilt angles over each 100 ms tick of the base timer,
 * as in DistanceMission. SpeedTime gains one interval for each qualifying tick, and the mission
 * completes once RequiredSpeedTime milliseconds have built up.
 */
using System;
using CocosSharp;

namespace WelmeZo
{
    [Serializable]
    public class SpeedMission : MissionBase
    {
        public int RequiredSpeed { get; set; }
        public int RequiredSpeedTime { get; set; }

        [NonSerialized]
        int SpeedTime;

        [NonSerialized]
        double SpeedX;
        [NonSerialized]
        double SpeedY;

        public override float ProgressPercentage
        {
            get
            {
                // Percentage of the required time held, kept within 0..100. For example, 1500 ms
                // of 3000 ms gives 50.
                float p = ((float)SpeedTime / (float)RequiredSpeedTime) * 100.0f;
                float Percentage = CCMathHelper.Clamp(p, 0, 100);
                return Percentage;
            }
        }

        public SpeedMission()
            : base()
        {
            this.MissionType = MissionType.Speed;
        }

        public override void ActivateMission()
        {
            base.ActivateMission();
            SpeedTime = 0;
        }

        protected override void CheckProgress(Object sender, System.Timers.ElapsedEventArgs args)
        {
            base.CheckProgress(sender, args);
            int anglex = Math.Abs(App.BLEMessage.MwGui.angx);
            int angley = Math.Abs(App.BLEMessage.MwGui.angy);
            // A tilt below 3 sets that axis's speed to zero.
            if (anglex < 3) { SpeedX = 0; }
            if (angley < 3) { SpeedY = 0; }

            // The speeds have no limit here, and they keep building even while the drone is not
            // flying. An angx of 20 adds 2 per 100 ms tick.
            SpeedX += App.BLEMessage.MwGui.angx * ProgressTimer.Interval / 1000.0;
            SpeedY += App.BLEMessage.MwGui.angy * ProgressTimer.Interval / 1000.0;
            double speed = Math.Sqrt((SpeedX * SpeedX + SpeedY * SpeedY));
           
            // Speed is the length of the two axis speeds together. SpeedX 30 and SpeedY 40 give
            // 50, which counts when RequiredSpeed is 40.
            if (App.BluetoothLE.Connected && App.BLEMessage.MwGui.isFlying == 1 && speed > RequiredSpeed && !MissionEnded)
            {
                if ((ManualRequirement && !GlobalVariables.CurrentPlayer.Autoaltitude) || (!ManualRequirement))
                {
                    // Adds 100 ms per qualifying tick, so a RequiredSpeedTime of 3000 needs 30
                    // such ticks.
                    SpeedTime += (int)ProgressTimer.Interval;
                    if (ProgressPercentage < 100) { GlobalVariables.AudioEngine.PlaySound("Charged.mp3"); }
                }
            }
            if (SpeedTime >= RequiredSpeedTime && !MissionEnded) { MissionCompleted(this, new EventArgs()); }

            App.BLEMessage.MSPquery(108);
        }
    }
}

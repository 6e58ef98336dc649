/*
 * Runs a height mission that counts the time the drone spends between MinimalHeight and
 * MaximalHeight. The drone's LEDs show where it is: red below the band, blue above it, green
 * inside it. Each 100 ms tick adds to HeightTime while the drone is in the band, and completes the
 * mission once RequiredHeightTime is reached. Deactivation puts the default LED effect back.
 */
using System;
using CocosSharp;

namespace WelmeZo
{
    [Serializable]
    public class HeightMission : MissionBase
    {
        public int RequiredHeightTime { get; set; }

        public int MinimalHeight { get; set; }
        public int MaximalHeight { get; set; }

        [NonSerialized]
        int HeightTime;

        public override float ProgressPercentage
        {
            get
            {
                // HeightTime grows in timer milliseconds, so RequiredHeightTime is compared in
                // milliseconds. For example, 5000 needs 50 ticks inside the band.
                float p = ((float)HeightTime / (float)RequiredHeightTime) * 100.0f;
                float Percentage = CCMathHelper.Clamp(p, 0, 100);
                return Percentage;
            }
        }

        [NonSerialized]
        bool CheckingAlt;

        public HeightMission()
            : base()
        {
            this.MissionType = MissionType.Height;
        }

        public override void ActivateMission()
        {
            base.ActivateMission();
            HeightTime = 0;
            CheckingAlt = false;
        }

        protected override void CheckProgress(Object sender, System.Timers.ElapsedEventArgs args)
        {
            base.CheckProgress(sender, args);

            // When the drone is disconnected, landed, or the mission has ended, the LEDs fall back
            // to the default effect.
            if (App.BluetoothLE.Connected && App.BLEMessage.MwGui.isFlying == 1 && !MissionEnded)
            {
                // Only a height strictly between the two bounds counts. Each counted tick adds the
                // timer interval of 100 ms.
                if (App.BLEMessage.MwGui.EstAlt < MinimalHeight)
                {
                    DroneDevice.Effect = new PlainColorLedEffect(CCColor3B.Red);
                }
                else if (App.BLEMessage.MwGui.EstAlt > MaximalHeight)
                {
                    DroneDevice.Effect = new PlainColorLedEffect(CCColor3B.Blue);
                }
                else if (App.BLEMessage.MwGui.EstAlt > MinimalHeight && App.BLEMessage.MwGui.EstAlt < MaximalHeight)
                {
                    DroneDevice.Effect = new PlainColorLedEffect(CCColor3B.Green);
                    HeightTime += (int)ProgressTimer.Interval;
                    if (HeightTime < RequiredHeightTime) { GlobalVariables.AudioEngine.PlaySound("Charged.mp3"); }
                }
            }
            else { DroneDevice.Effect = new DefaultLedEffect(); }
            if (HeightTime >= RequiredHeightTime && !MissionEnded) { MissionCompleted(this, new EventArgs()); }

            // CheckingAlt flips on every tick, so check_alt is sent on every second tick, about
            // every 200 ms.
            if (CheckingAlt) { App.BLEMessage.check_alt(); }
            CheckingAlt = !CheckingAlt;

        }

        public override void SetupMission()
        {
            base.SetupMission();
        }

        public override void DeactivateMission()
        {
            base.DeactivateMission();
            DroneDevice.Effect = new DefaultLedEffect();
        }
    }
}

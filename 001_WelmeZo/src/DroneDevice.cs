/*
 * Writes LED colours and timed stick overrides into the shared App.BLEMessage. Each timed move
 * sets its nitro fields at once and schedules After to set them back to 0 on a one-shot timer.
 */
using System;
using System.Timers;
using CocosSharp;

namespace WelmeZo
{
    // The drone as the game drives it: its LED colours and effects, and the timed moves (flips, rotations and the hits
    // of weapons) that override the player's sticks through the BLEMessages nitro fields for a while.
    public static class DroneDevice
    {
        const int MachineGunShakes = 10, MachineGunTilt = 40, KickTilt = 100;

        public static LedEffect Effect { get; set; } = new DefaultLedEffect();
        public static LedEffect StatusEffect { get; set; }
        public static bool FlipDone { get; set; }

        public static void SetLeftDroneLEDToColor(CCColor3B color)
        {
            App.BLEMessage.MwGui.dnb_snd_R_left = color.R;
            App.BLEMessage.MwGui.dnb_snd_G_left = color.G;
            App.BLEMessage.MwGui.dnb_snd_B_left = color.B;
        }

        public static void SetRightDroneLEDToColor(CCColor3B color)
        {
            App.BLEMessage.MwGui.dnb_snd_R_right = color.R;
            App.BLEMessage.MwGui.dnb_snd_G_right = color.G;
            App.BLEMessage.MwGui.dnb_snd_B_right = color.B;
        }

        public static void SetDroneColor(CCColor3B color)
        {
            SetLeftDroneLEDToColor(color);
            SetRightDroneLEDToColor(color);
            App.BLEMessage.send_dnb_color();
        }

        public static void SetDroneEffect(LedEffect effect)
        {
            Effect = effect;
        }

        public static void StopAllEffect()
        {
            StatusEffect = null;
            Effect = new DefaultLedEffect();
        }

        public static void DoFlip(Flip flip)
        {
            App.BLEMessage.SendLoop((byte)flip);
            FlipDone = true;
        }

        // Turns the drone to the heading that lies the given degrees from its present one.
        public static void RotateBy(int degrees)
        {
            // For a heading of 170 turned by 30, the sum 200 folds to -160, and YawNitro becomes
            // -160 + 434 = 274.
            int heading = (App.BLEMessage.MwGui.heading + degrees) % 360;
            heading = heading > 180 ? heading - 360 : heading < -180 ? heading + 360 : heading;
            App.BLEMessage.YawNitro = (short)(heading + 434);
            // The override lasts 1000 ms per 180 degrees, at least 300 ms: 90 degrees holds it for
            // 500 ms, and 30 degrees for 300 ms.
            After(Math.Max(300, Math.Abs(degrees) * 1000 / 180), () => App.BLEMessage.YawNitro = 0);
        }

        public static void FreezeDrone(int ms)
        {
            // 127 is the centre of the stick byte, as in the tilt mapping, so the drone is held
            // neutral until the fields return to 0.
            App.BLEMessage.RollNitro = 127;
            App.BLEMessage.PitchNitro = 127;
            App.BLEMessage.YawNitro = 127;
            App.BLEMessage.VerticalNitro = 127;
            After(ms, () =>
            {
                App.BLEMessage.RollNitro = 0;
                App.BLEMessage.PitchNitro = 0;
                App.BLEMessage.YawNitro = 0;
                App.BLEMessage.VerticalNitro = 0;
            });
        }

        public static void DropDrone(int ms)
        {
            // With automatic altitude the vertical channel is pushed to 1, otherwise the throttle
            // is; both are cleared afterwards.
            if (GlobalVariables.CurrentPlayer.Autoaltitude)
                App.BLEMessage.VerticalNitro = 1;
            else
                App.BLEMessage.ThrottleNitro = 1;
            After(ms, () =>
            {
                App.BLEMessage.VerticalNitro = 0;
                App.BLEMessage.ThrottleNitro = 0;
            });
        }

        public static void KickDrone(int ms)
        {
            // 127 - 100 gives a pitch of 27, well off centre, for the given time.
            App.BLEMessage.PitchNitro = 127 - KickTilt;
            After(ms, () => App.BLEMessage.PitchNitro = 0);
        }

        // Shakes the drone from side to side as the bullets hit it.
        public static void StartMachineGunHit()
        {
            for (int i = 0; i < MachineGunShakes; i++)
            {
                // Ten shakes alternate 167 and 87 every 100 ms, the first at 1 ms because a
                // System.Timers.Timer interval must be above zero; the roll override is cleared at
                // 1000 ms.
                byte roll = (byte)(i % 2 == 0 ? 127 + MachineGunTilt : 127 - MachineGunTilt);
                After(i * 100 + 1, () => App.BLEMessage.RollNitro = roll);
            }
            After(MachineGunShakes * 100, () => App.BLEMessage.RollNitro = 0);
        }

        static void After(int ms, Action action)
        {
            // Each call creates its own one-shot timer, which disposes itself after running the
            // action on a thread-pool thread.
            var timer = new Timer(ms) { AutoReset = false };
            timer.Elapsed += (sender, e) =>
            {
                action();
                timer.Dispose();
            };
            timer.Start();
        }
    }
}

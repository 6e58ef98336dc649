/*
 * Once started, listens to the orientation and accelerometer sensors. Each orientation reading
 * updates the attitude relative to a captured start, and each accelerometer reading is compared
 * with the one before it to detect shakes. Until FirstTouchDiff is called the start values are
 * zero, so the absolute attitude is used.
 */
using System;
using System.Collections.Generic;
using Android.Hardware;

namespace WelmeZo.Droid
{
    // Reads the phone's orientation and accelerometer: the tilt from the level attitude (taken at FirstTouchDiff) becomes
    // GlobalVariables.pitch/roll/yaw, the normalised RawPitch/RawRoll and the drone's roll and pitch sticks; a run of shakes
    // counts up GlobalVariables.EmergencyCounter and at ShakesToStop stops the drone.
    public class IMUControl_Android : Java.Lang.Object, IMUControl, ISensorEventListener
    {
        /// <summary>
        /// A tilt of 45 degrees, times the player's sensitivity, gives full stick deflection.
        /// </summary>
        const double MaxTiltDegrees = 45;
        /// <summary>
        /// The change in acceleration between two readings, in m/s², that counts as a shake.
        /// </summary>
        const float ShakeJolt = 7f;
        const int ShakesToStop = 4;
        static readonly TimeSpan ShakeGap = TimeSpan.FromMilliseconds(150), ShakeRunEnd = TimeSpan.FromSeconds(2);

        readonly SensorManager Sensors;
        double Azimuth, Pitch, Roll, StartPitch, StartRoll, StartAzimuth, StartYaw;
        float[] LastAcceleration;
        DateTime LastShake;

        public IMUControl_Android(SensorManager sensors)
        {
            Sensors = sensors;
        }

        public void StartUpdatesWithMotionType(MotionDataType type)
        {
            // The motion type is not used; both sensors register with the same listener at game
            // rate.
            Sensors.RegisterListener(this, Sensors.GetDefaultSensor(SensorType.Orientation), SensorDelay.Game);
            Sensors.RegisterListener(this, Sensors.GetDefaultSensor(SensorType.Accelerometer), SensorDelay.Game);
        }

        public void StopUpdatesWithMotionType(MotionDataType type)
        {
            Sensors.UnregisterListener(this);
        }

        public void FirstTouchDiff()
        {
            StartPitch = Pitch;
            StartRoll = Roll;
            StartAzimuth = Azimuth;
            Update();
        }

        public void SetStartYawAngle(double angle)
        {
            StartYaw = angle;
            Update();
        }

        public void OnAccuracyChanged(Sensor sensor, SensorStatus accuracy)
        {
        }

        public void OnSensorChanged(SensorEvent e)
        {
            if (e.Sensor.Type == SensorType.Orientation)
            {
                // Android gives the orientation in degrees, so each angle is turned into radians.
                Azimuth = e.Values[0] * Math.PI / 180;
                Pitch = e.Values[1] * Math.PI / 180;
                Roll = e.Values[2] * Math.PI / 180;
                Update();
            }
            else if (e.Sensor.Type == SensorType.Accelerometer)
            {
                CountShake(new[] { e.Values[0], e.Values[1], e.Values[2] });
            }
        }

        void Update()
        {
            GlobalVariables.pitch = Pitch - StartPitch;
            GlobalVariables.roll = Roll - StartRoll;
            // IEEERemainder wraps the heading into -π to π, so turning past the start does not
            // jump by a full circle.
            GlobalVariables.yaw = Math.IEEERemainder(Azimuth - StartAzimuth + StartYaw, 2 * Math.PI);

            double sensitivity = GlobalVariables.CurrentPlayer != null ? GlobalVariables.CurrentPlayer.TiltSensitivity : 1;
            // A pitch of 22.5 degrees with sensitivity 1 gives 22.5 / 45 = 0.5; 60 degrees clamps
            // to 1.
            GlobalVariables.RawPitch = (float)Helpers.Clamp(GlobalVariables.pitch * 180 / Math.PI * sensitivity / MaxTiltDegrees, -1, 1);
            GlobalVariables.RawRoll = (float)Helpers.Clamp(GlobalVariables.roll * 180 / Math.PI * sensitivity / MaxTiltDegrees, -1, 1);

            // In landscape the phone's pitch tilts the drone sideways and its roll tilts it forwards.
            if (App.BLEMessage != null)
            {
                // The normalised value maps to a byte around 127: 0.5 becomes 127 + 64 = 191, and
                // -1 becomes 0.
                App.BLEMessage.MwGui.dnb_roll = (byte)(127 + Math.Round(GlobalVariables.RawPitch * 127));
                App.BLEMessage.MwGui.dnb_pitch = (byte)(127 + Math.Round(GlobalVariables.RawRoll * 127));
            }
        }

        void CountShake(float[] acceleration)
        {
            var last = LastAcceleration;
            LastAcceleration = acceleration;
            // The first reading only stores a baseline.
            if (last == null)
                return;

            double jolt = Math.Sqrt(Math.Pow(acceleration[0] - last[0], 2) + Math.Pow(acceleration[1] - last[1], 2) + Math.Pow(acceleration[2] - last[2], 2));
            var now = DateTime.Now;
            if (now - LastShake > ShakeRunEnd)
                GlobalVariables.EmergencyCounter = 0;
            if (jolt < ShakeJolt || now - LastShake < ShakeGap)
                return;

            LastShake = now;
            GlobalVariables.EmergencyCounter++;
            // A reading counts only if its jolt reaches 7 and at least 150 ms have passed since
            // the last shake. Only the fourth shake of a run stops the drone; later shakes in the
            // same run go on counting without stopping it again.
            if (GlobalVariables.EmergencyCounter == ShakesToStop)
            {
                App.BLEMessage?.EmergencyStop();
                GlobalVariables.droneDisarmed = true;
                GlobalVariables.drone_status = GlobalVariables.droneStatus.Disarmed;
            }
        }
    }
}

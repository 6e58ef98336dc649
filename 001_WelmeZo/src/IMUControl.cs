namespace WelmeZo
{
    // The phone's motion sensors as the game uses them: the tilt that steers the drone and the shakes that stop it.
    public interface IMUControl
    {
        /// <summary>
        /// The game reaches this through GlobalVariables.imu, which must be set before
        /// HandStartEffect's timer fires.
        /// </summary>
        void StartUpdatesWithMotionType(MotionDataType type);
        void StopUpdatesWithMotionType(MotionDataType type);
        // Takes the phone's present attitude as the level one.
        void FirstTouchDiff();
        void SetStartYawAngle(double angle);
    }
}

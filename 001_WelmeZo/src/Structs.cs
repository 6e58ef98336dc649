/*
 * Shared value types: six float axes plus an Error field, a byte throttle and yaw pair, and a
 * colour-event handler signature.
 */
namespace WelmeZo
{
    public struct CVOut
    {
        public float SX;
        public float SY;
        public float SZ;
        public float RX;
        public float RY;
        public float RZ;
        public float Error;
    }

    public struct JoystickValue
    {
        public byte Throttle;
        public byte Yaw;
    }

    public delegate void ColorEventHandler(object sender, ColorEventArgs e);
}

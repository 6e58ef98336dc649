namespace WelmeZo
{
    // Command ids of the drone's MSP protocol that are sent by name.
    public static class MSP
    {
        public const int MSP_ACC_CALIBRATION = 205;
    }
}

/*
 * DebugLayerGraphTimeMax matches Graph's default TimeMax of 10, and FontSemiBold is the same path
 * as GlobalVariables.MontserratSemibold and the font the score table names literally, so changing
 * one leaves the others as they are.
 */
namespace WelmeZo
{
    // Fonts, sizes and update periods of the developer and calibration screens.
    public static class ProjectConstants
    {
        public const string FontSemiBold = "fonts/Montserrat-SemiBold.ttf";
        public const float FontSizeExtraBig = 45;
        public const float FontSizeNormal = 25;
        public const float FontSizeSmall = 20;
        public const float FontSizeDebugLayer = 18;
        public const float DebugLayerGraphSize = 150;
        public const float DebugLayerGraphTimeMax = 10;
        public const float TimeToCheckSearch = 0.5f;
        public const float TimeToUpdateBatteryDebug = 0.5f;
        public const float TimeToUpdateCalibrationText = 0.5f;
        public const string TrackerCalibrationBtn = "images/APKA DATA/BUTTON ICONS/tracker_calibration";
    }
}

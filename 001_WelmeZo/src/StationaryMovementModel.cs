using System;
using CocosSharp;

namespace WelmeZo
{
    /// <summary>
    /// StationaryMovementModel models a behaviour where the drone stays over a certain point, dodging bumpers.
    /// </summary>
    public class StationaryMovementModel : FollowingMovementModel
    {
        protected const float legacyDivider = 86f;

        protected override void FilterInputs(CVOut dronePosition, Int16 normalizedYawDegrees)
        {
            float x = dronePosition.RX;
            float z = dronePosition.RZ;

            // Compensates tilt caused by drone's pan.
            // This is adding an angular coefficient to the original proportional method.
            x -= (float)(-normalizedYawDegrees - GlobalVariables.AugmentTakeoffDeviceYaw * 180 / Math.PI) * LastDronePosition.RZ / legacyDivider;

            /* STATISTICS */
            RunningAverageRoll.Capacity = Player.RollTap;
            RunningAveragePitch.Capacity = Player.PitchTap;
            // Window capacities are refreshed from Player on every call, just before averaging.
            x = RunningAverageRoll.getAverage(x);
            z = RunningAveragePitch.getAverage(z);

            /* LOW PASS FILTER */
            LowPassAlpha = Player.Alfa;
            // Exponential smoothing: alpha 1 passes the averaged value through and 0 freezes the
            // output; e.g. alpha 0.2, previous 10, input 20 gives 12.
            LowPassRoll = ((1 - LowPassAlpha) * LowPassRoll) + LowPassAlpha * x;
            LowPassPitch = ((1 - LowPassAlpha) * LowPassPitch) + LowPassAlpha * z;


            FilteredX = LowPassRoll;
            FilteredZ = LowPassPitch;
        }
    }
}

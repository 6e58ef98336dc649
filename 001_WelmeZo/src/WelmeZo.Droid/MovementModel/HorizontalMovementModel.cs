using System;

namespace WelmeZo
{
    /// <summary>
    /// HorizontalMovementModel moves the AR battle's enemy drone from side to side: it holds the player's distance
    /// (Player.DroneDepth, cm) in front of the camera and, every TimeBetweenMovements tracked frames, picks a new
    /// random horizontal set point, at most half way from the camera's axis to the edge of the picture.
    /// Roll and pitch come from PID controllers with the player's gains, as in FollowingMovementModel.
    /// </summary>
    public class HorizontalMovementModel : MovementModel
    {
        protected const float legacyDivider = 86f;

        /// <summary>How far (as a share of the half picture) a new horizontal set point may lie from the axis.</summary>
        const float MaxScreenOffset = 0.5f;

        protected Player Player;

        /// <summary>Frames the drone holds a horizontal set point before it picks the next one (fewer in harder levels).</summary>
        protected int TimeBetweenMovements;

        protected Random rnd = new Random();

        protected PidController PidRoll;
        protected PidController PidPitch;

        int framesSinceMovement;

        public HorizontalMovementModel(Player player, int timeBetweenMovements)
        {
            Player = player;
            TimeBetweenMovements = timeBetweenMovements;
            PidRoll = new PidController(player.RollP, player.RollI, player.RollD, player.RollSaturation, -player.RollSaturation);
            PidPitch = new PidController(player.PitchP, player.PitchI, player.PitchD, player.PitchSaturation, -player.PitchSaturation);
            Reset();
        }

        /// <summary>Running average and low-pass filter of the drone's position, with the drone's pan taken out (as StationaryMovementModel does).</summary>
        protected override void FilterInputs(CVOut dronePosition, Int16 normalizedYawDegrees)
        {
            float x = dronePosition.RX;
            float z = dronePosition.RZ;

            x -= (float)(-normalizedYawDegrees - GlobalVariables.AugmentTakeoffDeviceYaw * 180 / Math.PI) * LastDronePosition.RZ / legacyDivider;

            RunningAverageRoll.Capacity = Player.RollTap;
            RunningAveragePitch.Capacity = Player.PitchTap;
            x = RunningAverageRoll.getAverage(x);
            z = RunningAveragePitch.getAverage(z);

            LowPassAlpha = Player.Alfa;
            LowPassRoll = ((1 - LowPassAlpha) * LowPassRoll) + LowPassAlpha * x;
            LowPassPitch = ((1 - LowPassAlpha) * LowPassPitch) + LowPassAlpha * z;

            FilteredX = LowPassRoll;
            FilteredZ = LowPassPitch;
        }

        /// <summary>Keeps the distance; every TimeBetweenMovements frames, a new random horizontal set point.</summary>
        protected override void UpdateSetpoints()
        {
            SetPointZ = Player.DroneDepth;

            if (++framesSinceMovement >= TimeBetweenMovements)
            {
                framesSinceMovement = 0;
                float screenX = (float)((rnd.NextDouble() * 2 - 1) * MaxScreenOffset);
                // the same scale as DetectionModel's RX for a drone at screenX (-1..1) and the set distance
                SetPointX = screenX * GlobalVariables.CameraHorizontalFieldOfView * SetPointZ / legacyDivider / 2;
            }
        }

        /// <summary>PIDs toward the set point; mirrored when the bumpers are seen from the front (the drone faces the camera).</summary>
        protected override void GetMovementOutput()
        {
            int mirror = BumperPosition == BumperPositionMode.front ? -1 : 1;

            PidRoll.GainProportional = Player.RollP;
            PidRoll.GainIntegral = Player.RollI;
            PidRoll.GainDerivative = Player.RollD;
            PidRoll.OutputMax = Player.RollSaturation;
            PidRoll.OutputMin = -Player.RollSaturation;
            PidRoll.SetPoint = SetPointX;
            PidRoll.ProcessVariable = FilteredX;
            OutRoll = (int)(mirror * PidRoll.ControlVariable);

            PidPitch.GainProportional = Player.PitchP;
            PidPitch.GainIntegral = Player.PitchI;
            PidPitch.GainDerivative = Player.PitchD;
            PidPitch.OutputMax = Player.PitchSaturation;
            PidPitch.OutputMin = -Player.PitchSaturation;
            PidPitch.SetPoint = SetPointZ;
            PidPitch.ProcessVariable = FilteredZ;
            OutPitch = (int)(mirror * PidPitch.ControlVariable);
        }

        /// <summary>Back on the camera's axis, the movement timer restarted, filters and PIDs emptied, neutral sticks.</summary>
        public override void Reset()
        {
            SetPointX = 0;
            SetPointZ = Player.DroneDepth;
            framesSinceMovement = 0;

            RunningAverageRoll = new FlexibleRunningAverage(Player.RollTap);
            RunningAveragePitch = new FlexibleRunningAverage(Player.PitchTap);
            LowPassRoll = FilteredX = SetPointX;
            LowPassPitch = FilteredZ = SetPointZ;

            PidRoll.reset();
            PidPitch.reset();
            OutRoll = 0;
            OutPitch = 0;
        }
    }
}

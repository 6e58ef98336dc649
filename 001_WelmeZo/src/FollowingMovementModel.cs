using System;

namespace WelmeZo
{
    /// <summary>
    /// FollowingMovementModel keeps the tracked drone at one point in front of the camera: on the camera's axis
    /// (SetPointX = 0) and at the distance the player chose (Player.DroneDepth, cm; FollowMeLayer sets it).
    /// The subclass filters the camera input into FilteredX / FilteredZ; two PID controllers with the player's
    /// gains (Player.Roll* / Pitch*, tuned live in OpenCVSettingsLayer) turn the distance to the set point into
    /// roll and pitch sticks, at most the player's saturation either side of neutral.
    /// </summary>
    public abstract class FollowingMovementModel : MovementModel
    {
        protected Player Player;

        protected PidController PidRoll;
        protected PidController PidPitch;

        /// <summary>A model for the current player.</summary>
        protected FollowingMovementModel() : this(GlobalVariables.CurrentPlayer) { }

        protected FollowingMovementModel(Player player)
        {
            Player = player;
            // The minimum is the negated saturation, so the output range is symmetric around
            // neutral.
            PidRoll = new PidController(player.RollP, player.RollI, player.RollD, player.RollSaturation, -player.RollSaturation);
            PidPitch = new PidController(player.PitchP, player.PitchI, player.PitchD, player.PitchSaturation, -player.PitchSaturation);
            Reset();
        }

        protected override void UpdateSetpoints()
        {
            SetPointX = 0;
            SetPointZ = Player.DroneDepth;
        }

        /// <summary>
        /// The PIDs push the filtered position toward the set point. With the bumpers seen from the front (the drone
        /// faces the camera), the drone's right is the picture's left and its forward is toward the camera, so the
        /// sticks are mirrored; seen from the back they are not.
        /// </summary>
        protected override void GetMovementOutput()
        {
            // With mirror -1, a PID output of 30.7 becomes a stick of -30. The int cast truncates
            // toward zero.
            int mirror = BumperPosition == BumperPositionMode.front ? -1 : 1;

            OutRoll = (int)(mirror * Output(PidRoll, Player.RollP, Player.RollI, Player.RollD, Player.RollSaturation, SetPointX, FilteredX));
            OutPitch = (int)(mirror * Output(PidPitch, Player.PitchP, Player.PitchI, Player.PitchD, Player.PitchSaturation, SetPointZ, FilteredZ));
        }

        /// <summary>
        /// Gains and limits are copied from Player on every call, so live edits take effect on the
        /// next output without rebuilding the controllers.
        /// </summary>
        static float Output(PidController pid, float p, float i, float d, float saturation, float setPoint, float value)
        {
            pid.GainProportional = p;
            pid.GainIntegral = i;
            pid.GainDerivative = d;
            pid.OutputMax = saturation;
            pid.OutputMin = -saturation;
            pid.SetPoint = setPoint;
            pid.ProcessVariable = value;
            return pid.ControlVariable;
        }

        /// <summary>Neutral sticks, empty filters that start from the set point, PIDs without memory.</summary>
        public override void Reset()
        {
            SetPointX = 0;
            SetPointZ = Player.DroneDepth;

            // The filters are rebuilt with the current tap counts, so a changed tap only applies
            // after Reset.
            RunningAverageRoll = new FlexibleRunningAverage(Player.RollTap);
            RunningAveragePitch = new FlexibleRunningAverage(Player.PitchTap);
            // Starting the filtered values at the set point gives a zero error on the first frame,
            // so the sticks do not jump.
            LowPassRoll = FilteredX = SetPointX;
            LowPassPitch = FilteredZ = SetPointZ;

            PidRoll.reset();
            PidPitch.reset();
            OutRoll = 0;
            OutPitch = 0;
        }
    }
}

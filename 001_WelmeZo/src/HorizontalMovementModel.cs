using System;

namespace WelmeZo
{
    /// <summary>
    /// HorizontalMovementModel moves the AR battle's enemy drone from side to side: it holds the player's distance
    /// (Player.DroneDepth, cm) in front of the camera, filtered and driven as StationaryMovementModel does, and every
    /// TimeBetweenMovements tracked frames picks a new random horizontal set point, at most half way from the camera's
    /// axis to the edge of the picture.
    /// </summary>
    public class HorizontalMovementModel : StationaryMovementModel
    {
        /// <summary>How far (as a share of the half picture) a new horizontal set point may lie from the axis.</summary>
        const float MaxScreenOffset = 0.5f;

        /// <summary>Frames the drone holds a horizontal set point before it picks the next one (fewer in harder levels).</summary>
        protected int TimeBetweenMovements;

        protected Random rnd = new Random();

        int framesSinceMovement;

        public HorizontalMovementModel(Player player, int timeBetweenMovements)
        {
            Player = player;
            TimeBetweenMovements = timeBetweenMovements;
            // Reset runs only after Player and TimeBetweenMovements are set.
            Reset();
        }

        /// <summary>Keeps the distance; every TimeBetweenMovements frames, a new random horizontal set point.</summary>
        protected override void UpdateSetpoints()
        {
            // This is re-read on every update, so a change to DroneDepth applies at once.
            SetPointZ = Player.DroneDepth;

            // With TimeBetweenMovements at 30, the 30th update after a reset picks the first new
            // point. A value of 1 or less moves on every update.
            if (++framesSinceMovement >= TimeBetweenMovements)
            {
                framesSinceMovement = 0;
                // NextDouble gives [0, 1), so screenX lies in [-0.5, 0.5).
                float screenX = (float)((rnd.NextDouble() * 2 - 1) * MaxScreenOffset);
                // the same scale as DetectionModel's RX for a drone at screenX (-1..1) and the set distance
                SetPointX = screenX * GlobalVariables.CameraHorizontalFieldOfView * SetPointZ / legacyDivider / 2;
            }
        }

        /// <summary>Back on the camera's axis with the movement timer restarted.</summary>
        public override void Reset()
        {
            base.Reset();
            framesSinceMovement = 0;
        }
    }
}

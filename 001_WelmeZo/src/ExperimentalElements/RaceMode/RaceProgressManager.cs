/*
 * Tracks a player's way through an ordered ring of colored checkpoints and shows it as a wheel of
 * sprites. When the node enters a scene, it places one sprite per track color on a circle. Each
 * accepted checkpoint advances the current index and wraps it into a new lap at the end of the
 * track. It also highlights the next sprite, turns the wheel, and gives sound and drone light
 * feedback. A one-second cooldown between collections is held in a flag that a scheduled callback
 * clears.
 */
using System;
using System.Collections.Generic;
using CocosSharp;

namespace WelmeZo
{
    public class RaceProgressManager: CCNode
    {
        private RaceGameInfo GameInfo;
        private List<RaceCheckpointSprite> CheckpointList = new List<RaceCheckpointSprite>();
        private int CurrentCheckpoint = 0;
        public int LapsCompleted { get; private set; } = 0;
        /// <summary>
        /// Becomes true once LapsCompleted reaches LapCount. With two laps and three colors, the
        /// sixth accepted checkpoint ends the race.
        /// </summary>
        public bool RaceCompleted { get { return LapsCompleted >= GameInfo.LapCount; } }

        private bool CanCollectCheckpoint = true;

        public RaceProgressManager(RaceGameInfo gameInfo)
        {
            GameInfo = gameInfo;
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();
            CCPoint rotatePoint = new CCPoint(0, 0);
            CCPoint checkpointPos = new CCPoint(0, 350);
            // Integer division gives the step in whole degrees, e.g. -90 for four colors or -51
            // for seven. The track must not be empty, or this divides by zero.
            float rotateOffsetAngle = -360 / GameInfo.RaceTrackOrder.Count;
            for (int i = 0; i < GameInfo.RaceTrackOrder.Count; i++)
            {
                RaceCheckpointSprite sprite = new RaceCheckpointSprite();
                // Converts the step from degrees to radians. Checkpoint 0 sits 350 units straight
                // above the node's origin, and each later one is a further step around.
                sprite.Position = CCPoint.RotateByAngle(checkpointPos, rotatePoint, (float)(i * rotateOffsetAngle * Math.PI / 180));
                sprite.Scale = 0.5f;
                AddChild(sprite);
                sprite.ChangeStatus(GameInfo.RaceTrackOrder[i], MultiplayerHelper.GetPowerUpTextFromColor(GameInfo.RaceTrackOrder[i]));
                CheckpointList.Add(sprite);
            }
            SelectCheckpoint();
        }

        public bool MoveToNextCheckpoint(CCColor3B checkpointColor)
        {
            // All three conditions must hold. A wrong color, a finished race or a call within the
            // cooldown returns false and changes nothing.
            if (GameInfo.RaceTrackOrder[CurrentCheckpoint].Equals(checkpointColor) && !RaceCompleted && CanCollectCheckpoint)
            {
                CurrentCheckpoint++;
                GlobalVariables.AudioEngine.PlaySound("EmergencyBeep.mp3");
                StartDroneCheckpointEffect(checkpointColor);
                if (CurrentCheckpoint == GameInfo.RaceTrackOrder.Count)
                {
                    CurrentCheckpoint = 0;
                    LapsCompleted++;
                }
                SelectCheckpoint();
                RotateCheckpoints();
                CanCollectCheckpoint = false;
                ScheduleOnce(ScheduleCheckpointReset, 1.0f);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Blinks the drone light when the checkpoint has the player's own color, and otherwise
        /// shows a steady light of that color.
        /// </summary>
        void StartDroneCheckpointEffect(CCColor3B checkpointColor)
        {
            CCColor3B playerColor = GlobalVariables.CurrentPlayer.GetColor();

            if (checkpointColor.Equals(playerColor))
            {
                DroneDevice.SetDroneEffect(new BlickLedEffect(0.1f, MultiplayerHelper.GetRealColor(checkpointColor), true));
            }
            else
            {
                DroneDevice.SetDroneEffect(new PlainColorLedEffect(0.5f, MultiplayerHelper.GetRealColor(checkpointColor)));
            }
        }

        private void SelectCheckpoint()
        {
            foreach (RaceCheckpointSprite sp in CheckpointList)
            {
                sp.Color = new CCColor3B(100, 100, 100);
                sp.Scale = 0.5f;
            }
            // Once the race is complete, every sprite stays dimmed.
            if (!RaceCompleted)
            {
                CheckpointList[CurrentCheckpoint].Color = new CCColor3B(255, 255, 255);
                CheckpointList[CurrentCheckpoint].Scale = 1.0f;
            }
        }

        private void ScheduleCheckpointReset(float delta)
        {
            CanCollectCheckpoint = true;
        }

        private void RotateCheckpoints()
        {
            // The node turns one step while each sprite turns back by the same angle, so the ring
            // moves but the sprites keep their orientation.
            int rotateAngle = -360 / CheckpointList.Count;
            CCRotateBy rotateAction = new CCRotateBy(0.3f, rotateAngle);
            RunAction(rotateAction);
            CCRotateBy backRotateAction = new CCRotateBy(0.3f, -rotateAngle);
            foreach (RaceCheckpointSprite sp in CheckpointList)
            {
                sp.RunAction(backRotateAction);
            }
        }

    }
}

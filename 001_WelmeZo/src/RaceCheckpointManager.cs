/*
 * Shows a read-only row of checkpoint lights that mirrors a list of colors. Refresh grows or
 * shrinks the set of RaceCheckpointSprite children to the list's length, removing from the end or
 * appending. It then lays them out left to right and tints each with its color and power-up label.
 */
using System;
using System.Collections.Generic;
using CocosSharp;

namespace WelmeZo
{
    public class RaceCheckpointManager : CCNode
    {
        public List<RaceCheckpointSprite> CheckpointList { get; private set; } = new List<RaceCheckpointSprite>();
        

        public RaceCheckpointManager()
        {
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();
        }

        /// <summary>
        /// Existing sprites are reused: with four shown and a six-color track, only two are
        /// created, and the final loop restyles all six.
        /// </summary>
        public void Refresh(List<CCColor3B> raceTrack)
        {
            //Remove
            if(raceTrack.Count < CheckpointList.Count)
            {
                // Walks from the end down, so RemoveAt never shifts an index the loop has yet to
                // visit.
                for(int i=CheckpointList.Count-1; i>=raceTrack.Count; i--)
                {
                    CheckpointList[i].RemoveFromParent(true);
                    CheckpointList[i].Dispose();
                    CheckpointList[i] = null;
                    CheckpointList.RemoveAt(i);
                }
            }
            else if(raceTrack.Count > CheckpointList.Count) //Add
            {
                for (int i = CheckpointList.Count; i < raceTrack.Count; i++)
                {
                    RaceCheckpointSprite checkpoint = new RaceCheckpointSprite();
                    this.AddChild(checkpoint);
                    CheckpointList.Add(checkpoint);
                }
            }
            
            for(int i=0; i<CheckpointList.Count; i++)
            {
                RaceCheckpointSprite raceChecker = CheckpointList[i];

                // Slot i starts at i times the sprite width plus a 10-unit gap, centered
                // vertically in this node.
                raceChecker.Position = new CCPoint(i * (raceChecker.ContentSize.Width + 10), this.ContentSize.Height / 2);
                raceChecker.ChangeStatus(raceTrack[i], MultiplayerHelper.GetPowerUpTextFromColor(raceTrack[i]));
            }
            
        }
    }

    public class RaceCheckpointSprite : CCSprite
    {        
        private CCSprite LedColorSprite;
        private CCLabel PowerUpLabel;

        public RaceCheckpointSprite() : base("images/HDGraphic/PickNumberLabel/base_background.png")
        {
        }


        /// <summary>
        /// The LED and label are created here rather than in the constructor, so ChangeStatus works
        /// only once the sprite has been added to a scene.
        /// </summary>
        protected override void AddedToScene()
        {
            base.AddedToScene();
            LedColorSprite = new CCSprite("images/HDGraphic/PickNumberLabel/base_led.png");
            LedColorSprite.Position = this.ContentSize.Center;
            this.AddChild(LedColorSprite);

            PowerUpLabel = LabelCreator.CreateLabel("", "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Center);
            PowerUpLabel.Position = new CCPoint(LedColorSprite.PositionX, -15);
            this.AddChild(PowerUpLabel);
        }

        public void ChangeStatus(CCColor3B newColor, String text)
        {
            LedColorSprite.Color = newColor;
            PowerUpLabel.Text = text;
        }
    }
}

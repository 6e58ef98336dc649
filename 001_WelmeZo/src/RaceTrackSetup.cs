/*
 * An editor for the ordered list of base colors that makes up a race track. TrackSetup holds the
 * colors and TrackOrderList holds the matching checkpoint buttons at the same indices, and every
 * edit updates both. Tapping a checkpoint cycles it to the next unused color, and the plus button
 * appends the first unused color. Dragging a checkpoint moves it to a new place or onto a delete
 * icon. The plus button hides at eight checkpoints, and dragging or deleting needs more than one.
 */
using System;
using System.Collections.Generic;
using CocosSharp;

namespace WelmeZo
{
    /// <summary>
    /// A tappable checkpoint whose LED tint shows CurrentColor. The LED and label are built in
    /// AddedToScene, so ChangeCheckpoint and SetPowerUpName need the checkpoint to be in a scene
    /// first.
    /// </summary>
    public class RaceTrackCheckpoint : Button
    {
        public CCColor3B CurrentColor { get; private set; }

        private CCSprite LedColorSprite;
        private CCLabel PowerUpLabel;

        public RaceTrackCheckpoint(CCColor3B color) : base("images/HDGraphic/PickNumberLabel/base_background.png")
        {
            CurrentColor = color;
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();
            LedColorSprite = new CCSprite("images/HDGraphic/PickNumberLabel/base_led.png");
            LedColorSprite.Position = this.ContentSize.Center;
            LedColorSprite.Color = CurrentColor;
            this.AddChild(LedColorSprite);

            PowerUpLabel = LabelCreator.CreateLabel("", "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Center);
            PowerUpLabel.Position = new CCPoint(LedColorSprite.PositionX, -15);
            this.AddChild(PowerUpLabel);
        }

        /// <summary>
        /// Keeps CurrentColor in step with the tint, since the editor looks up and moves this
        /// checkpoint's TrackSetup entry by that color.
        /// </summary>
        public void ChangeCheckpoint(CCColor3B newColor, String powerUpName = "")
        {
            CurrentColor = newColor;
            LedColorSprite.Color = CurrentColor;
            PowerUpLabel.Text = powerUpName;
        }

        public void SetPowerUpName(String text)
        {
            PowerUpLabel.Text = text;
        }
    }

    public class RaceTrackSetup : CCNode
    {
        /// <summary>
        /// A non-empty list from the caller is kept as is, not copied, so edits change it in place;
        /// TrackSetup[i] is always the color of TrackOrderList[i].
        /// </summary>
        public List<CCColor3B> TrackSetup { get; private set; }
        private List<RaceTrackCheckpoint> TrackOrderList = new List<RaceTrackCheckpoint>();

        /// <summary>
        /// The palette order decides which color the plus button picks and the order in which
        /// tapping cycles.
        /// </summary>
        private List<CCColor3B> AllAvailableColorsList = new List<CCColor3B>();

        private Button AddCheckpointButton;

        private CCSprite DeleteSprite;

        private CCEventListenerTouchOneByOne TouchListener;
        private RaceTrackCheckpoint SelectedCheckpoint;

        public RaceTrackSetup(List<CCColor3B> trackSetup)
        {
            this.TrackSetup = trackSetup;

            // An empty or null track starts with a single Red checkpoint, so layout has a
            // checkpoint to measure.
            if(TrackSetup == null || TrackSetup.Count == 0)
            {
                TrackSetup = new List<CCColor3B>();
                TrackSetup.Add(CCColor3B.Red);
            }

            AllAvailableColorsList = MultiplayerHelper.GenerateAllBaseColorList();
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();


            AddRaceCheckpoints();

            DeleteSprite = new CCSprite("images/HDGraphic/ic_close.png");
            DeleteSprite.Visible = false;
            this.AddChild(DeleteSprite);

            //TOUCH LISTENER
            TouchListener = new CCEventListenerTouchOneByOne();
            TouchListener.OnTouchBegan = HandleTouchBegan;
            TouchListener.OnTouchMoved = HandleTouchMoved;
            TouchListener.OnTouchEnded = HandleTouchEnded;
            AddEventListener(TouchListener);
        }

        /// <summary>
        /// Places checkpoint i at i times its width plus 10, and puts the plus button in the slot
        /// after the last checkpoint. That button is hidden when eight checkpoints are already
        /// placed.
        /// </summary>
        private void AddRaceCheckpoints()
        {
            for(int i=0; i<TrackSetup.Count; i++)
            {
                RaceTrackCheckpoint newCheckpoint = new RaceTrackCheckpoint(TrackSetup[i]);
                newCheckpoint.Position = new CCPoint(i * (newCheckpoint.ContentSize.Width+10), this.ContentSize.Height / 2);
                newCheckpoint.Click_ended += HandleCheckpointClickEnded;
                newCheckpoint.EnableOnMoveCancelTouch();
                this.AddChild(newCheckpoint);
                TrackOrderList.Add(newCheckpoint);

                if(i == TrackSetup.Count-1)
                {
                    AddCheckpointButton = new Button("images/HDGraphic/PickNumberLabel/plusko");
                    AddCheckpointButton.Position = new CCPoint((i + 1) * (newCheckpoint.ContentSize.Width + 10), this.ContentSize.Height / 2);
                    AddCheckpointButton.Scale = 3;
                    AddCheckpointButton.Click_ended += HandleAddCheckpointClick;
                    this.AddChild(AddCheckpointButton);

                    if(TrackSetup.Count == 8)
                    {
                        AddCheckpointButton.Visible = false;
                    }
                }
            }
        }

        /// <summary>
        /// Updates the color in TrackSetup first, finding it by the old CurrentColor, then repaints
        /// the button. Black means no free color was found, and the checkpoint is left as it is.
        /// </summary>
        private void HandleCheckpointClickEnded(object sender, EventArgs e)
        {
            RaceTrackCheckpoint checkpoint = (sender as RaceTrackCheckpoint);

            CCColor3B newColor = FindNextFreeColor(checkpoint.CurrentColor);

            if(!newColor.Equals(CCColor3B.Black))
            {
                ChangeCheckpointColor(checkpoint.CurrentColor, newColor);
                checkpoint.ChangeCheckpoint(newColor, MultiplayerHelper.GetPowerUpTextFromColor(newColor));
            }
        }

        /// <summary>
        /// Appends the first palette color not yet on the track; with Red and (255,0,155) in use,
        /// it picks Orange. The button is added as a child before SetPowerUpName, because its label
        /// exists only after AddedToScene. It then starts at this node's origin until
        /// RefreshCheckpointPositions animates it into the last slot.
        /// </summary>
        private void HandleAddCheckpointClick(object sender, EventArgs e)
        {
            if(TrackOrderList.Count < AllAvailableColorsList.Count)
            {
                for(int i=0; i<AllAvailableColorsList.Count; i++)
                {
                    if(ColorIsAvailable(AllAvailableColorsList[i]))
                    {
                        RaceTrackCheckpoint newCheckpoint = new RaceTrackCheckpoint(AllAvailableColorsList[i]);
                        newCheckpoint.Click_ended += HandleCheckpointClickEnded;
                        newCheckpoint.EnableOnMoveCancelTouch();
                        this.AddChild(newCheckpoint);
                        newCheckpoint.SetPowerUpName(MultiplayerHelper.GetPowerUpTextFromColor(AllAvailableColorsList[i]));
                        TrackOrderList.Add(newCheckpoint);
                        TrackSetup.Add(AllAvailableColorsList[i]);

                        RefreshCheckpointPositions();
                        
                        if(TrackOrderList.Count == 8)
                        {
                            AddCheckpointButton.Visible = false;
                        }

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Animates every checkpoint to slot i over 0.3 seconds but moves the plus button at once.
        /// Width is measured from TrackOrderList[0], so at least one checkpoint must exist.
        /// </summary>
        private void RefreshCheckpointPositions()
        {
            for(int i=0; i<TrackOrderList.Count; i++)
            {
                CCPoint targetPosition = new CCPoint(i * (TrackOrderList[i].ContentSize.Width + 10), this.ContentSize.Height / 2);
                TrackOrderList[i].RunAction(new CCMoveTo(0.3f, targetPosition));
            }

            AddCheckpointButton.Position = new CCPoint(TrackOrderList.Count * (TrackOrderList[0].ContentSize.Width + 10), this.ContentSize.Height / 2);
        }

        private bool ColorIsAvailable(CCColor3B color)
        {
            foreach(CCColor3B c in TrackSetup)
            {
                if(c.Equals(color))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Starts at the current color's palette index and wraps once around the palette. The
        /// current color is itself on the track, so the first hit comes later. For example, with
        /// Red and (255,0,155) on the track, tapping Red gives Orange. An unknown current color
        /// starts the search at index 0.
        /// </summary>
        private CCColor3B FindNextFreeColor(CCColor3B currentColor)
        {
            int currentColorIndex = 0;


            for(int i=0; i<AllAvailableColorsList.Count; i++)
            {
                if(currentColor.Equals(AllAvailableColorsList[i]))
                {
                    currentColorIndex = i;
                    break;
                }
            }

            for(int i = currentColorIndex; i < currentColorIndex+AllAvailableColorsList.Count; i++)
            {
                int colorListIndex = i < AllAvailableColorsList.Count ? i : i - AllAvailableColorsList.Count;

                if(ColorIsAvailable(AllAvailableColorsList[colorListIndex]))
                {
                    return AllAvailableColorsList[colorListIndex];
                }
            }

            return CCColor3B.Black;
        }

        /// <summary>
        /// Replaces only the first match. The editor adds only colors not already on the track, so
        /// that match is this checkpoint's slot.
        /// </summary>
        private void ChangeCheckpointColor(CCColor3B oldColor, CCColor3B newColor)
        {
            for(int i=0; i<TrackSetup.Count; i++)
            {
                if(TrackSetup[i].Equals(oldColor))
                {
                    TrackSetup[i] = newColor;
                    return;
                }
            }
        }

        /// <summary>
        /// Picks the checkpoint under the finger, taking the last one in order if several overlap,
        /// and parks the delete icon 100 units below it. With a single checkpoint nothing is
        /// picked, so it can be neither dragged nor deleted. Returning true makes this listener
        /// receive the move and end events.
        /// </summary>
        private bool HandleTouchBegan(CCTouch touch, CCEvent touchEvent)
        {
            CCPoint touchLocation = touch.Location;
            foreach (RaceTrackCheckpoint r in TrackOrderList)
            {
                if (r.BoundingBoxTransformedToWorld.ContainsPoint(touchLocation) && TrackOrderList.Count > 1)
                {
                    SelectedCheckpoint = r;
                    DeleteSprite.Position = new CCPoint(r.PositionX, r.PositionY-100);
                }
            }

            return true;
        }

        private void HandleTouchMoved(CCTouch touch, CCEvent touchEvent)
        {
            CCPoint touchLocation = touch.Location;

            if(SelectedCheckpoint != null)
            {

                if(DeleteSprite.BoundingBoxTransformedToWorld.ContainsPoint(touchLocation))
                {
                    DeleteSprite.Scale = 2;
                }
                else
                {
                    DeleteSprite.Scale = 1;
                }

                // Dividing by ScaleX turns the on-screen delta into this node's units when the
                // editor is scaled, using the same factor for both axes. The delete icon appears
                // once a drag begins.
                SelectedCheckpoint.Position += touch.Delta / this.ScaleX;
                DeleteSprite.Visible = true;
            }
        }

        private void HandleTouchEnded(CCTouch touch, CCEvent touchEvent)
        {
            CCPoint touchLocation = touch.Location;

            // The Visible check stops a plain tap, which never shows the icon, from deleting a
            // checkpoint that lies where the hidden icon sits.
            if(DeleteSprite.BoundingBoxTransformedToWorld.ContainsPoint(touchLocation) && SelectedCheckpoint != null && TrackOrderList.Count > 1 && DeleteSprite.Visible)
            {
                int index = TrackOrderList.IndexOf(SelectedCheckpoint);
                RemoveCheckpointAt(index);
            }
            else if(SelectedCheckpoint != null && TrackOrderList.Count > 1)
            {
                ReorderCheckpoint(SelectedCheckpoint);
            }

            // Resets on every touch end. The refresh sends a dragged checkpoint that was not
            // reordered back to its slot.
            DeleteSprite.Visible = false;
            SelectedCheckpoint = null;

            DeleteSprite.Scale = 1;

            RefreshCheckpointPositions();
        }

        /// <summary>
        /// Removes the same index from both lists so they stay parallel, and shows the plus button
        /// again when fewer than eight remain.
        /// </summary>
        private void RemoveCheckpointAt(int index)
        {
            TrackOrderList[index].RemoveFromParent(true);
            TrackOrderList[index].Dispose();
            TrackOrderList[index] = null;
            TrackOrderList.RemoveAt(index);

            TrackSetup.RemoveAt(index);

            if(TrackOrderList.Count < 8)
            {
                AddCheckpointButton.Visible = true;
            }
        }

        /// <summary>
        /// The first pass, left to right, finds the leftmost earlier checkpoint that the dropped
        /// one now lies left of. The second pass, right to left, finds the rightmost later
        /// checkpoint that it lies right of. Both passes need the drop within 125 units vertically
        /// of that checkpoint. With [A,B,C,D], dropping D between A and B matches B at index 1 and
        /// gives [A,D,B,C]. A drop that matches neither pass leaves the order unchanged.
        /// </summary>
        private void ReorderCheckpoint(RaceTrackCheckpoint checkpoint)
        {
            int checkpointIndex = TrackOrderList.IndexOf(checkpoint);
            float locationOffset = 125; //Checkpoint must be in location +-offset to be reordered


            for (int i=0; i<TrackOrderList.Count; i++)
            {
                RaceTrackCheckpoint otherCheck = TrackOrderList[i];

                if(checkpoint.PositionX < otherCheck.PositionX && checkpointIndex > i &&
                    checkpoint.PositionY > otherCheck.PositionY-locationOffset && checkpoint.PositionY < otherCheck.PositionY + locationOffset)
                {
                    Reorder(checkpoint, i);
                    return;
                }
            }
            
            for(int i= TrackOrderList.Count-1; i>=0; i--)
            {
                RaceTrackCheckpoint otherCheck = TrackOrderList[i];

                if (checkpoint.PositionX > otherCheck.PositionX && checkpointIndex < i &&
                    checkpoint.PositionY > otherCheck.PositionY - locationOffset && checkpoint.PositionY < otherCheck.PositionY + locationOffset)
                {
                    Reorder(checkpoint, i);
                    return;
                }
            }
        }

        /// <summary>
        /// Removes before inserting, so the index refers to the shortened list: moving A to index 2
        /// in [A,B,C,D] gives [B,C,A,D]. TrackSetup.Remove drops the first equal color, which is
        /// this checkpoint's, since only unused colors are ever added.
        /// </summary>
        private void Reorder(RaceTrackCheckpoint checkpoint, int index)
        {
            TrackSetup.Remove(checkpoint.CurrentColor);
            TrackSetup.Insert(index, checkpoint.CurrentColor);

            TrackOrderList.Remove(checkpoint);
            TrackOrderList.Insert(index, checkpoint);
        }
    }
}

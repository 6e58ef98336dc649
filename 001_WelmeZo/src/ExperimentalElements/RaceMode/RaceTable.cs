/*
 * Shows race results as a full-screen overlay table with one row per player. When RaceTable is
 * added to a scene, it builds its title, dark backdrop, header row and two buttons, then pauses
 * its parent. AddOrRefreshInfo merges incoming statuses by name. Refresh resizes the row list to
 * match, sorts players by time, and lays out rows, separator lines and buttons below the header.
 * RaceTableItem creates its labels only in AddedToScene, so a row can be filled only after it is
 * in a scene. Either button removes and disposes the table.
 */
using System;
using System.Collections.Generic;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
    public class RaceTableItem : CCNode
    {

        CCLabel NameLabel;
        CCLabel FinalTimeLabel;
        CCLabel StatusLabel;
        CCSprite ColorSprite;

        /// <summary>
        /// A first item is the column header row. It has no color sprite and keeps the localized
        /// column titles, since the status overload of UpdateItem leaves it untouched.
        /// </summary>
        bool FirstItem;

        public RaceTableItem(bool firstItem = false)
        {
            FirstItem = firstItem;
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();
            if (!FirstItem)
            {
                ColorSprite = new CCSprite("images/HDGraphic/PickNumberLabel/dron_farba_big");
                ColorSprite.Position = new CCPoint(-400, 0);
                ColorSprite.Scale = 0.25f;
                AddChild(ColorSprite);
            }


            NameLabel = LabelCreator.CreateLabel(AppResources.Name.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Center);
            NameLabel.AnchorPoint = new CCPoint(0, 0.5f);
            NameLabel.Position = new CCPoint(-350, 0);
            AddChild(NameLabel);
            FinalTimeLabel = LabelCreator.CreateLabel(AppResources.Time.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Center);
            FinalTimeLabel.AnchorPoint = new CCPoint(0, 0.5f);
            FinalTimeLabel.Position = new CCPoint(-100, 0);
            AddChild(FinalTimeLabel);
            StatusLabel = LabelCreator.CreateLabel(AppResources.Status.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Center);
            StatusLabel.AnchorPoint = new CCPoint(0, 0.5f);
            StatusLabel.Position = new CCPoint(150, 0);
            AddChild(StatusLabel);
        }

        /// <summary>
        /// Sets the texts directly, so unlike the status overload it also works on the header row.
        /// </summary>
        public void UpdateItem(string name, string finalTime, string status)
        {
            NameLabel.Text = name;
            FinalTimeLabel.Text = finalTime;
            StatusLabel.Text = status;
        }

        public void UpdateItem(RacePlayerStatus playerStatus, int order)
        {
            if (!FirstItem)
            {
                NameLabel.Text = order + ". " + playerStatus.Name;
                // The time shows a placeholder while the player is racing or destroyed. For
                // example, Racing false, Alive true and Time 65000 shows the formatted time with
                // status FINISHED.
                FinalTimeLabel.Text = playerStatus.Racing || !playerStatus.Alive ? "--:--:--" : MultiplayerHelper.MillisecondsToTime(playerStatus.Time);
                StatusLabel.Text = (playerStatus.Racing) ? AppResources.Racing.ToUpper() : AppResources.Finished.ToUpper();
                // When Alive is false, DESTROYED replaces RACING or FINISHED.
                StatusLabel.Text = (playerStatus.Alive) ? StatusLabel.Text : AppResources.Destroyed.ToUpper();
                ColorSprite.Color = playerStatus.Color;
            }
        }

    }

    public class RaceTable : CCLayer
    {
        public List<RacePlayerStatus> PlayerStatusList { get; private set; }
        List<RaceTableItem> TableItemList;
        RaceTableItem FirstItem;
        CCLabel TableNameLabel;
        CCDrawNode LineDrawNode;

        public Button TryAgainButton { get; private set; }
        public Button NextButton { get; private set; }

        public RaceTable()
        {
            TableItemList = new List<RaceTableItem>();
            PlayerStatusList = new List<RacePlayerStatus>();
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            LineDrawNode = new CCDrawNode();
            AddChild(LineDrawNode);

            TableNameLabel = LabelCreator.CreateLabel(AppResources.RaceResults.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 45, CCTextAlignment.Center);
            TableNameLabel.Position = new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MaxY - 100);
            AddChild(TableNameLabel, 100);

            FirstItem = new RaceTableItem(true);
            FirstItem.Position = new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MaxY - 200);
            AddChild(FirstItem);
            // Separator lines sit 25 units below each row's center, halfway to the next row 50
            // units lower.
            DrawLine(FirstItem.PositionY - 25);

            // Fills the visible area with black at alpha 220. The title and rows use z-order 100,
            // and the other children are added after the draw node, so they all appear over it.
            CCRect drawRect = new CCRect(VisibleBoundsWorldspace.MinX, VisibleBoundsWorldspace.MinY, VisibleBoundsWorldspace.Size.Width, VisibleBoundsWorldspace.Size.Height);
            LineDrawNode.DrawRect(drawRect, new CCColor4B(0, 0, 0, 220));

            TryAgainButton = FancyButton.FancyButtonFactory(FancyButtonType.Wide, FancyButtonVisual.Text, AppResources.TryAgain.ToUpper());
            TryAgainButton.Scale = 0.9f;
            // The buttons start below the screen until Refresh places them under the last row.
            TryAgainButton.Position = new CCPoint(VisibleBoundsWorldspace.MidX - 150, -200);
            TryAgainButton.Click_ended += ClickAction;
            AddChild(TryAgainButton);

            NextButton = FancyButton.FancyButtonFactory(FancyButtonType.Wide, FancyButtonVisual.Text, AppResources.Next.ToUpper());
            NextButton.Scale = 0.9f;
            NextButton.Position = new CCPoint(VisibleBoundsWorldspace.MidX + 150, -200);
            NextButton.Click_ended += ClickAction;
            AddChild(NextButton);

            GlobalVariables.AudioEngine.PlaySound("resultTable.mp3");

            // Pausing the parent holds the game underneath while the results are shown.
            this.Parent.Pause();
        }

        /// <summary>
        /// Both buttons share this handler. Other handlers can be attached through the public
        /// button properties.
        /// </summary>
        private void ClickAction(object sender, EventArgs e)
        {
            RemoveFromParent(true);
            Dispose();
        }

        public void Refresh(List<RacePlayerStatus> playerStatusList)
        {
            // The list is kept by reference, so the sort below also reorders the caller's list.
            PlayerStatusList = playerStatusList;
            // Rows are added or removed at the end until there is exactly one row per status.
            int diff = PlayerStatusList.Count - TableItemList.Count;
            if (diff > 0)
            {
                for (int i = 0; i < diff; i++)
                {
                    RaceTableItem item = new RaceTableItem(false);
                    AddChild(item, 100);
                    TableItemList.Add(item);
                }
            }
            else if (diff < 0)
            {
                // Walks back from the last row to index count + diff. For example, five rows and
                // three statuses give diff -2 and remove indices 4 and 3.
                for (int count = TableItemList.Count, i = TableItemList.Count - 1; i >= count + diff; i--)
                {
                    TableItemList[i].RemoveFromParent(true);
                    TableItemList[i].Dispose();
                    TableItemList[i] = null;
                    TableItemList.RemoveAt(i);
                }
            }

            // Without a parent, the rows have no labels yet, so only the row count is adjusted and
            // the layout waits for a later Refresh.
            if (Parent != null)
            {
                // Ranks by Time alone, in ascending order, whatever the Racing and Alive flags
                // say. Times 62000 and 58000 become rows 2 and 1.
                PlayerStatusList.Sort(delegate (RacePlayerStatus x, RacePlayerStatus y) { return x.Time.CompareTo(y.Time); });
                // Each row sits 50 units below the previous one, starting from the header. The
                // buttons go 75 units below the last row, so with three players they land 225
                // units below the header.
                float offset = FirstItem.PositionY;
                DrawLine(offset - 25);
                float rowIncrement = 50;
                for (int i = 0; i < PlayerStatusList.Count; i++)
                {
                    offset -= rowIncrement;
                    TableItemList[i].UpdateItem(PlayerStatusList[i], i + 1);
                    TableItemList[i].Position = new CCPoint(VisibleBoundsWorldspace.MidX, offset);
                    DrawLine(offset - 25);
                }
                TryAgainButton.PositionY = offset - 75;
                NextButton.PositionY = offset - 75;
            }

        }

        private void DrawLine(float yPos)
        {
            CCPoint startPoint = new CCPoint(VisibleBoundsWorldspace.MidX - 400, yPos);
            CCPoint endPoint = new CCPoint(VisibleBoundsWorldspace.MidX + 400, yPos);
            LineDrawNode.DrawLine(startPoint, endPoint, 1, new CCColor4B(65, 66, 71, 255));
        }

        /// <summary>
        /// Matches by name. A match keeps its color and takes only the new time and flags;
        /// otherwise the status is appended. Nothing is redrawn until Refresh is called.
        /// </summary>
        public void AddOrRefreshInfo(RacePlayerStatus playerStatus)
        {
            RacePlayerStatus foundStatus = PlayerStatusList.Find(x => x.Name.Equals(playerStatus.Name));
            if (foundStatus != null)
            {
                foundStatus.Update(playerStatus.Time, playerStatus.Racing, playerStatus.Alive);
            }
            else
            {
                PlayerStatusList.Add(playerStatus);
            }
        }

        /// <summary>
        /// Lays out the stored list again, e.g. after AddOrRefreshInfo has changed it.
        /// </summary>
        public void Refresh()
        {
            Refresh(PlayerStatusList);
        }

    }

}

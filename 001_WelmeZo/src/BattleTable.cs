using System;
using System.Collections.Generic;
using System.Linq;

using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
    /// <summary>
    /// Battle results overlay: a header row (FirstItem), then one BattleTableItem per player
    /// status, with a separator line under each.
    /// </summary>
    public class BattleTable : CCLayer
    {
        private List<BattleTableItem> TableItemList;
        private BattleTableItem FirstItem;
        private CCLabel TableNameLabel;
        private CCDrawNode LineDrawNode;
        private BattleGameInfo GameInfo;
        public List<BattlePlayerStatus> PlayerStatusList { get; private set; }

        public Button TryAgainButton { get; private set; }

        public Button NextButton { get; private set; }

        public BattleTable(BattleGameInfo gameInfo)
        {
            GameInfo = gameInfo;

            TableItemList = new List<BattleTableItem>();
            PlayerStatusList = new List<BattlePlayerStatus>();
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            //Add the tableDrawNode
            LineDrawNode = new CCDrawNode();
            AddChild(LineDrawNode);

            //Table Name Label
            TableNameLabel = LabelCreator.CreateLabel(AppResources.BattleResults.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 45f, CCTextAlignment.Center);
            TableNameLabel.Position = new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MaxY - 100);
            AddChild(TableNameLabel, 100);

            //Create first Item
            FirstItem = new BattleTableItem(GameInfo, true);
            FirstItem.Position = new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MaxY - 200);
            AddChild(FirstItem);

            DrawLine(FirstItem.PositionY - 25);

            CCRect Bounds = new CCRect(VisibleBoundsWorldspace.MinX, VisibleBoundsWorldspace.MinY, VisibleBoundsWorldspace.Size.Width, VisibleBoundsWorldspace.Size.Height);
            // The same draw node holds the separator lines and a black rect (alpha 220) that dims
            // the whole visible area behind the table.
            LineDrawNode.DrawRect(Bounds, new CCColor4B(0,0,0, 220));

            //Exit Button
            TryAgainButton = FancyButton.FancyButtonFactory(FancyButtonType.Wide, FancyButtonVisual.Text, AppResources.TryAgain.ToUpper(), 1f);
            // Both buttons start below the screen at y = -200. Refresh moves them under the last
            // row.
            TryAgainButton.Position = new CCPoint(VisibleBoundsWorldspace.MidX - 150, -200);
            TryAgainButton.Click_ended += ClickAction;
            AddChild(TryAgainButton);

            //Next Button
            NextButton = FancyButton.FancyButtonFactory(FancyButtonType.Wide, FancyButtonVisual.Text, AppResources.Next.ToUpper(), 1f);
            NextButton.Position = new CCPoint(VisibleBoundsWorldspace.MidX + 150, -200);
            NextButton.Click_ended += ClickAction;
            AddChild(NextButton);

            GlobalVariables.AudioEngine.PlaySound("resultTable.mp3");

            //Pausing the map
            Parent.Pause();
        }

        /// <summary>
        /// Both buttons close and dispose the table the same way. Any different follow-up has to
        /// come from other Click_ended subscribers on the public buttons.
        /// </summary>
        void ClickAction(object sender, EventArgs e)
        {
            RemoveFromParent(true);
            Dispose();
        }

        public void Refresh(List<BattlePlayerStatus> playerStatusList)
        {
            PlayerStatusList = playerStatusList;

            //Check if there is a need for more or less tableItems
            int TableItemsNeeded = PlayerStatusList.Count - TableItemList.Count;

            // Brings the row count to the status count. For example, 5 statuses and 3 rows create
            // 2 rows. 2 statuses and 5 rows remove indices 4, 3 and 2, since the loop bound is 5 +
            // (-3) = 2.
            if (TableItemsNeeded > 0)
            {
                for (int i = 0; i < TableItemsNeeded; ++i)
                {
                    BattleTableItem NewTableItem = new BattleTableItem(GameInfo, false);
                    AddChild(NewTableItem, 100);
                    TableItemList.Add(NewTableItem);
                }
            }
            else if (TableItemsNeeded < 0)
            {
                int loopSize = TableItemList.Count;
                // Removes from the end so the remaining indices stay valid during RemoveAt.
                for (int i = TableItemList.Count - 1; i >= loopSize + TableItemsNeeded; --i)
                {
                    TableItemList[i].RemoveFromParent(true);
                    TableItemList[i].Dispose();
                    TableItemList[i] = null;
                    TableItemList.RemoveAt(i);
                }
            }

            // Layout runs only once attached, because FirstItem and VisibleBoundsWorldspace are
            // set up in AddedToScene. Before that, only the row count is adjusted.
            if (Parent != null)
            {
                Dictionary<CCColor3B, int> DeathCount = CountKills();

                //first sorting - descending order by alive status
                PlayerStatusList.Sort((x, y) => x.Alive.CompareTo(y.Alive));

                //Second sorting - descending order by current lives
                //Third sorting - descending order by name (for label rendering purposes)
                PlayerStatusList = new List<BattlePlayerStatus>(PlayerStatusList.OrderBy(s => s.Alive).ThenBy(s => s.CurrentLives).ThenBy(s => s.Name));

                //Reversing the list to get: alive -> current lives -> name
                PlayerStatusList.Reverse();

                //Looping through the sorted player list
                float PosY = FirstItem.PositionY;
                DrawLine(PosY - 25);
                const float Yoffset = 50;

                for (int i = 0; i < PlayerStatusList.Count; ++i)
                {
                    //Decrementing PosY by 50px every time
                    PosY -= Yoffset;
                    // Relies on the resize above to make TableItemList as long as
                    // PlayerStatusList. The rank shown is 1-based.
                    TableItemList[i].UpdateItem(PlayerStatusList[i], i + 1, DeathCount[PlayerStatusList[i].Color]);
                    TableItemList[i].Position = new CCPoint(VisibleBoundsWorldspace.MidX, PosY);
                    DrawLine(PosY - 25);
                }

                // Buttons sit 75 below the last row, or 75 below the header when the list is
                // empty.
                TryAgainButton.PositionY = PosY - 75;
                NextButton.PositionY = PosY - 75;
            }
        }

        //Decription of the System:
        //KeyValue pair is used to be able to accurately count how many times each 
        //player was killed.
        //The Dictionary object is then used to count how many player was killed
        //by all others. While iterating through the playerStatus list, the match
        //between PlayerStatus and current Dictionary KeyValue is based on the color.
        //Player color is the only matching property, while each other is unique.
        Dictionary<CCColor3B, int> CountKills()
        {
            Dictionary<CCColor3B, int> DeathCount = new Dictionary<CCColor3B, int>();

            //Adding entries to the Dictionary - de facto player count
            foreach(var PlayerStatus in PlayerStatusList)
            {
                // Add throws if two statuses share a colour, so player colours must be unique.
                DeathCount.Add(PlayerStatus.Color, 0);
            }

            foreach(var PlayerStatus in PlayerStatusList)
            {
                // A KilledBy colour that matches no listed player is not counted anywhere.
                if (DeathCount.ContainsKey(PlayerStatus.KilledBy))
                {
                    ++DeathCount[PlayerStatus.KilledBy];
                }
            }

            return DeathCount;
        }

        private void DrawLine(float yPos)
        {
            CCPoint LineBegin = new CCPoint(VisibleBoundsWorldspace.MidX - 400, yPos);
            CCPoint LineEnd = new CCPoint(VisibleBoundsWorldspace.MidX + 400, yPos);

            LineDrawNode.DrawLine(LineBegin, LineEnd, 1, new CCColor4B(65, 66, 71, 255), CCLineCap.Butt);
        }

        public void AddOrRefreshInfo(BattlePlayerStatus playerStatus)
        {
            // Players are matched by Name, which must be non-null. An existing entry is updated in
            // place and keeps its list position.
            BattlePlayerStatus ExistingStatus = PlayerStatusList.Find(x => x.Name.Equals(playerStatus.Name));
            if (ExistingStatus != null)
            {
                ExistingStatus.Update(playerStatus.Alive, playerStatus.KilledBy, playerStatus.CurrentLives);
            }
            else
            {
                // A new player gets no table row until Refresh is called.
                PlayerStatusList.Add(playerStatus);
            }
        }

        public void Refresh()
        {
            Refresh(PlayerStatusList);
        }

        public int GetNumberOfAlivePlayers()
        {
            int AliveCount = 0;

            foreach (var player in PlayerStatusList)
            {
                if (player.Alive)
                {
                    AliveCount++;
                }
            }

            return AliveCount;
        }
    }
}

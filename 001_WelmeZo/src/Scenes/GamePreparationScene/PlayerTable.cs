/*
 * Shows the lobby's joined players as a vertical list of rows, each a color swatch and a name
 * drawn green when ready and white otherwise. Rows are added through AddPlayerItem and removed
 * once a second when their stopwatch shows more than 3 seconds since the last ResetTimeout and
 * they are marked removable. The table also builds outgoing data from its rows: the concatenated
 * player data message, the known client addresses, and an all-ready check.
 */
using CocosSharp;
using WelmeZo.Localization.Resx;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;

namespace WelmeZo
{
    public class PlayerTableItem : CCNode
    {
        CCSprite SelectedColorSprite;
        CCLabel PlayerNameLabel;

        /// <summary>
        /// Created stopped and started when the row enters a scene, so time before that does not
        /// count toward the timeout.
        /// </summary>
        Stopwatch TimeoutStopwatch;

        public PlayerInfo PlayerInformation { get; private set; }

        public bool ConnectionTimeout
        {
            get { return TimeoutStopwatch.ElapsedMilliseconds > 3000 && CanBeRemoved; }
        }

        public PlayerTableItem(String playerName, CCColor3B playerColor, bool playerReady)
            : this(new PlayerInfo(playerName, playerColor, playerReady)) { }

        /// <summary>
        /// Setting this to false keeps the row no matter how much time has passed.
        /// </summary>
        public bool CanBeRemoved { get; set; } = true;

        public PlayerTableItem(PlayerInfo info)
        {
            PlayerInformation = info;
            TimeoutStopwatch = new System.Diagnostics.Stopwatch();
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();
            SelectedColorSprite = new CCSprite("MULTIPLAYER GAME/player color status.png");
            SelectedColorSprite.Position = new CCPoint(-40, 0);
            SelectedColorSprite.Color = PlayerInformation.Color;
            AddChild(SelectedColorSprite, 0);

            PlayerNameLabel = LabelCreator.CreateLabel(PlayerInformation.Name, "fonts/Montserrat-SemiBold.ttf",
                20f, CCTextAlignment.Left);
            PlayerNameLabel.AnchorPoint = new CCPoint(0, 0.5f);
            PlayerNameLabel.PositionX = SelectedColorSprite.ScaledContentSize.Width / 2.0f - 40;
            AddChild(PlayerNameLabel, 0);

            CCColor3B nameColor = PlayerInformation.Ready == true ? CCColor3B.Green : CCColor3B.White;
            PlayerNameLabel.Color = nameColor;

            TimeoutStopwatch.Start();
        }

        public void ChangeItemStatus(CCColor3B newColor, bool newReadyStatus)
        {
            PlayerInformation.UpdateInfo(newColor, newReadyStatus);
            Refresh();
        }

        /// <summary>
        /// Uses the sprite and label built in AddedToScene, so it must only be called once the row
        /// is in a scene.
        /// </summary>
        public void Refresh()
        {
            SelectedColorSprite.Color = PlayerInformation.Color;
            CCColor3B c = PlayerInformation.Ready == true ? CCColor3B.Green : CCColor3B.White;
            PlayerNameLabel.Color = c;
        }

        public void ResetTimeout() {
            TimeoutStopwatch.Restart();
        }
    }

    public class PlayerTable : CCNode
    {
        private List<PlayerTableItem> playerItemList = new List<PlayerTableItem>();
        public List<PlayerTableItem> PlayerItemList { get { return playerItemList; } }

        CCLabel TableName;
        CCDrawNode LinesDrawNode;

        public int JoinedPlayerCount { get { return PlayerItemList.Count; } }

        public PlayerTable() { }

        protected override void AddedToScene()
        {
            base.AddedToScene();
            TableName = LabelCreator.CreateLabel(AppResources.Players.ToUpper(), "fonts/Montserrat-SemiBold.ttf",
                20f, CCTextAlignment.Left);

            TableName.AnchorPoint = new CCPoint(0, 0.5f);
            TableName.Position = new CCPoint(-20, 0);
            AddChild(TableName);

            LinesDrawNode = new CCDrawNode();
            AddChild(LinesDrawNode);

            Schedule(ScheduleTimeoutRemoval, 1.0f);
        }

        public void AddPlayerItem(PlayerTableItem item) {
            // Parked off the list until RefreshItems gives it a slot; ResetTimeout then starts its
            // clock from this moment.
            item.PositionY = 1000;
            playerItemList.Add(item);
            AddChild(item);
            item.ResetTimeout();
            RefreshItems();
        }
   
        private void DeleteTimeoutItems()
        {
            // Iterates backward so removing an entry leaves the indices still to be checked in
            // place.
            for (int i = PlayerItemList.Count - 1; i >= 0; --i)
            {
                if (PlayerItemList[i].ConnectionTimeout == true)
                {
                    PlayerItemList[i].RemoveFromParent(true);
                    PlayerItemList[i].Dispose();
                    PlayerItemList.RemoveAt(i);
                }
            }
        }

        private void RefreshItems()
        {
            LinesDrawNode.Clear();

            for (int i = 0; i < PlayerItemList.Count; ++i)
            {
                // Rows step down 60 points from -110: first at -110, second at -170, third at
                // -230.
                float newPosY = -110 - 60 * i;
                PlayerItemList[i].PositionY = newPosY;
            }
        }

        private void ScheduleTimeoutRemoval(float delta)
        {
            DeleteTimeoutItems();
            RefreshItems();
        }

        public PlayerTableItem Find(Predicate<PlayerTableItem> predicate)
        {
            return playerItemList.Find(predicate);
        }

        public string GeneratePlayerData()
        {
            string allPlayersInfo = "";
            for (int i = 0; i < playerItemList.Count; ++i)
            {
                // Concatenated in table order with no separator added here; an empty table yields
                // an empty string.
                allPlayersInfo += playerItemList[i].PlayerInformation.ToDataMessage();
            }
            return allPlayersInfo;
        }

        public List<IPAddress> GenerateClientIPAddresses()
        {
            List<IPAddress> playerIPAddresses = new List<IPAddress>();
            foreach (PlayerTableItem item in PlayerItemList)
            {
                // Rows without an address are skipped, so the result can be shorter than the
                // table.
                if (item.PlayerInformation.PlayerIPAddress != null)
                {
                    playerIPAddresses.Add(item.PlayerInformation.PlayerIPAddress);
                }
            }
            return playerIPAddresses;
        }

        public bool EverybodyIsReady()
        {
            // An empty table counts as everybody ready.
            foreach (PlayerTableItem item in PlayerItemList)
            {
                if (item.PlayerInformation.Ready == false)
                    return false;
            }
            return true;
        }

        public void RefreshInfo()
        {
            foreach (PlayerTableItem item in PlayerItemList)
            {
                item.Refresh();
            }
        }
    }
}

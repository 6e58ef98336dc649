/*
 * Runs the joining player's side of the battle lobby. A timer sends this player's status to the
 * host every 200 ms. Three handlers on the client's MessageReceived event each pick out the
 * messages they understand: player lists update the joined table and keep this player's color in
 * sync, setup messages copy the host's settings into CurrentGameInfo and reset the server timeout,
 * and an in-progress message replaces the layer with the battle itself. If no valid setup message
 * resets the timeout before it fires, the player is told and sent back to the join screen. All
 * message and timeout handlers defer their work through ScheduleOnce so that UI changes run on the
 * layer's scheduler, not on the timer or network thread.
 */
using System;
using CocosSharp;
using System.Timers;
using System.Collections.Generic;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
    public class BattlePreparationClientLayer : BattlePreparationLayer
    {
        private NewClient Client;

        private Timer PlayerStatusTimer;

        private string GameName;

        private Timeout ServerTimeout;

        public BattlePreparationClientLayer(NewClient client, string gameName, BattleGameInfo gameInfo = null) : base(gameInfo)
        {
            Client = client;
            SetupTimers();

            GameName = gameName;

            // Started in the constructor, so the countdown runs from the moment the layer is
            // created. Only ServerGameInfoMessageReceived resets it, and only for a message that
            // parsed.
            ServerTimeout = new Timeout(4000L);
            ServerTimeout.TimeoutReached += ServerTimeoutEvent;
            ServerTimeout.StartCheckingTimeout();
        }

        private void ServerTimeoutEvent(object sender, EventArgs e)
        {
            ScheduleOnce(delta =>
            {
                Speaker.speak(AppResources.ServerTimeout);
                // Reuses the back-button path, so the connection is closed the same way as on a
                // manual exit.
                HandleBackspaceClick(this, null);
            }, 0.01f);
        }

        private void SetupTimers()
        {
            PlayerStatusTimer = new Timer();
            // The interval is in milliseconds. Sending starts at once, before the layer is added
            // to the scene.
            PlayerStatusTimer.Interval = 200;
            PlayerStatusTimer.Elapsed += PlayerStatusSendingEvent;
            PlayerStatusTimer.Start();
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            GameNameLabel.Text = GameName.ToUpper();
            ReadyButton.Visible = true;

            // Every message reaches all three handlers, and each handler filters by its own
            // parsing.
            Client.MessageReceived += ServerPlayerStatusMessageReceived;
            Client.MessageReceived += ServerGameInfoMessageReceived;
            Client.MessageReceived += ServerGameInProgressReceived;
        }

        protected override void HandleColorPickerClick(object sender, EventArgs e)
        {
            base.HandleColorPickerClick(sender, e);

            CCColor3B currentColor = (sender as PickImageLabel).CurrentColor;
            // Storing the pick in PlayerInformation is what carries the new color to the host in
            // the next status message.
            PlayerInformation.UpdateColor(currentColor);
        }

        private void ServerPlayerStatusMessageReceived(object sender, MessageReceivedEventArgs e)
        {
            ScheduleOnce(delta =>
            {
                List<PlayerInfo> parsedData = PlayerInfo.DataMessageToPlayersInfo(e.MessageReceived, e.SenderIPAddress);
                // Stays black if this player's own name is not in the received list.
                // ShouldClientChangeToColor then decides whether black is applied.
                CCColor3B myCurrentColor = CCColor3B.Black;

                //Parse data to players and get color
                for (int i = 0; i < parsedData.Count; i++)
                {
                    // Rows are matched by name alone. A known name only gets its color and ready
                    // state refreshed, and its timeout restarted.
                    PlayerTableItem playerTableItem = JoinedPlayerTable.Find(x => x.PlayerInformation.Name.Equals(parsedData[i].Name));
                    if (playerTableItem == null) //If wasnt in before
                    {
                        PlayerTableItem newPlayer = new PlayerTableItem(parsedData[i]);
                        JoinedPlayerTable.AddPlayerItem(newPlayer);
                    }
                    else //Otherwise just refresh players state
                    {
                        playerTableItem.ChangeItemStatus(parsedData[i].Color, parsedData[i].Ready);
                        playerTableItem.ResetTimeout();
                    }

                    if (parsedData[i].Name.Equals(PlayerInformation.Name))
                    {
                        myCurrentColor = parsedData[i].Color;
                    }
                }
                

                //Sync colors
                if (ShouldClientChangeToColor(myCurrentColor)) 
                {
                    SetColor(myCurrentColor);
                }

                ColorPicker.ColorList = UniqueColors();
                JoinedPlayerTable.RefreshInfo();
            }, 0.01f);
        }

        private void ServerGameInfoMessageReceived(object sender, MessageReceivedEventArgs e)
        {
            ScheduleOnce(delta =>
            {
                BattleGameInfo newInfo = BattleGameInfo.DataMessageToBattleGameInfo(e.MessageReceived);

                if (newInfo != null)
                {
                    // The fields are copied into the existing object rather than replacing it.
                    // This same CurrentGameInfo instance is later handed to BattleLayerClient.
                    CurrentGameInfo.Name = newInfo.Name;
                    CurrentGameInfo.Lives = newInfo.Lives;
                    CurrentGameInfo.TopAction = newInfo.TopAction;
                    CurrentGameInfo.BottomAction = newInfo.BottomAction;

                    RefreshGameInfo();

                    ServerTimeout.ResetTimeout();
                }
            }, 0.01f);
        }

        private void ServerGameInProgressReceived(object sender, MessageReceivedEventArgs e)
        {
            ScheduleOnce(delta =>
            {
                if (e.MessageReceived.StartsWith("BattleGameInProgress", StringComparison.Ordinal))
                {
                    // The client connection is passed on to the battle layer. That is why
                    // MyDispose unsubscribes from it but does not close it.
                    ReplaceLayer(new BattleLayerClient(CurrentGameInfo, Client));
                }
            }, 0.01f);
        }

        private void PlayerStatusSendingEvent(object sender, ElapsedEventArgs e)
        {
            // Runs on a timer thread without ScheduleOnce; it only reads PlayerInformation and
            // sends it.
            Client.SendDataToServer(PlayerInformation.ToDataMessage());
        }

        protected override void HandleBackspaceClick(object sender, EventArgs e)
        {
            // Closing the client here is the only place this layer ends the connection.
            Client.Close();
            ReplaceLayer(new NewJoinLayer());
        }

        public override void MyDispose()
        {
            // Stopping and unhooking the timer first stops further status sends while the layer is
            // being torn down.
            PlayerStatusTimer.Stop();
            PlayerStatusTimer.Elapsed -= PlayerStatusSendingEvent;
            PlayerStatusTimer.Dispose();
            PlayerStatusTimer = null;

            // Unsubscribing keeps later server messages from scheduling work on a disposed layer.
            Client.MessageReceived -= ServerPlayerStatusMessageReceived;
            Client.MessageReceived -= ServerGameInfoMessageReceived;
            Client.MessageReceived -= ServerGameInProgressReceived;

            ServerTimeout.StopCheckingTimeout();
            ServerTimeout.TimeoutReached -= ServerTimeoutEvent;
            ServerTimeout.Dispose();
            ServerTimeout = null;

            base.MyDispose();
        }
    }
}

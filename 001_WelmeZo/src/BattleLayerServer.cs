/*
 * Runs the host side of a battle with two 200 ms timers. The first sends "BattleGameInProgress" to
 * every listed player address a fixed number of times and then stops. The second puts the host's
 * own status into the result table, broadcasts the whole table as one message to the players and
 * redraws it. Status messages from clients are parsed and merged into the same table, so each
 * broadcast carries every player heard from so far. Each exit stops listening to the server and
 * closes it. Backspace and try again return to battle preparation with the same game info, and
 * next opens the create layer.
 */
using System;
using System.Net;
using System.Timers;
using System.Collections.Generic;

namespace WelmeZo
{
    public class BattleLayerServer : NewBattleLayer
    {
        private NewServer Server;
        private List<IPAddress> PlayersIPAddressList;

        private Timer GameInfoTimer;
        private Timer PlayerStatusTimer;
        /// <summary>
        /// The counter is decremented after each send and checked with &lt;= 0, so exactly 20
        /// announcements go out, about 4 s at 200 ms.
        /// </summary>
        private int repetitions = 20;

        public BattleLayerServer(BattleGameInfo gameInfo, NewServer server, List<IPAddress> playerList) : base(gameInfo)
        {
            Server = server;
            Server.MessageReceived += ServerPlayerStatusMessageReceived;
            PlayersIPAddressList = playerList;

            SetupTimers();
        }

        private void SetupTimers()
        {
            GameInfoTimer = new Timer();
            GameInfoTimer.Interval = 200;
            GameInfoTimer.Elapsed += GameInfoTimerElapsed; ;
            GameInfoTimer.Start();

            PlayerStatusTimer = new Timer();
            PlayerStatusTimer.Interval = 200;
            PlayerStatusTimer.Elapsed += PlayerStatusElapsed;
            PlayerStatusTimer.Start();
        }

        private void PlayerStatusElapsed(object sender, ElapsedEventArgs e)
        {
            PlayerStatus.Update(PlayerAlive, KilledBy, HealthBar.CurrentHealth);
            // The host's own status has to enter the table before serialization so that clients
            // see the host as a player.
            ResultTable.AddOrRefreshInfo(PlayerStatus);
            // All statuses travel in one '#'-separated message built by
            // RacePlayerStatusListToDataMessage.
            Server.SendDataToClients(BattlePlayerStatus.RacePlayerStatusListToDataMessage(ResultTable.PlayerStatusList), PlayersIPAddressList);
            ResultTable.Refresh();
        }

        private void GameInfoTimerElapsed(object sender, ElapsedEventArgs e)
        {
            Server.SendDataToClients("BattleGameInProgress", PlayersIPAddressList);
            repetitions--;
            if (repetitions <= 0)
            {
                GameInfoTimer.Stop();
            }
        }

        private void ServerPlayerStatusMessageReceived(object sender, MessageReceivedEventArgs e)
        {
            // The result is null for anything that is not a single well-formed
            // "BattlePlayerStatus" record, and such messages are dropped.
            var playerStatus = BattlePlayerStatus.DataMessageToBattlePlayerStatus(e.MessageReceived);
            if (playerStatus != null)
            {
                ResultTable.AddOrRefreshInfo(playerStatus);
            }
        }

        protected override void HandleBackspaceClick(object sender, EventArgs e)
        {
            Server.MessageReceived -= ServerPlayerStatusMessageReceived;
            Server.Close();
            ReplaceLayer(new BattlePreparationServerLayer(GameInfo));
        }

        protected override void HandleTryAgainClick(object sender, EventArgs e)
        {
            Server.MessageReceived -= ServerPlayerStatusMessageReceived;
            Server.Close();
            ReplaceLayer(new BattlePreparationServerLayer(GameInfo));
        }

        protected override void HandleNextClick(object sender, EventArgs e)
        {
            Server.MessageReceived -= ServerPlayerStatusMessageReceived;
            Server.Close();
            ReplaceLayer(new NewCreateLayer());
        }

        /// <summary>
        /// Only the timers are released here; the server is closed in the click handlers.
        /// </summary>
        public override void MyDispose()
        {
            GameInfoTimer.Stop();
            GameInfoTimer.Elapsed -= GameInfoTimerElapsed;
            GameInfoTimer.Dispose();
            GameInfoTimer = null;

            PlayerStatusTimer.Stop();
            PlayerStatusTimer.Elapsed -= PlayerStatusElapsed;
            PlayerStatusTimer.Dispose();
            PlayerStatusTimer = null;

            base.MyDispose();
        }
    }
}

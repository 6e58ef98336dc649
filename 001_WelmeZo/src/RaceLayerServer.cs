/*
 * Runs the host side of a networked race on top of the shared race layer. For about four seconds
 * it announces "RaceGameInProgress" to the listed players. Every 200 ms it merges its own status
 * into the result table and sends the whole list to the clients. Incoming messages are read in two
 * ways: status messages update the table, and freeze requests are relayed to every other player.
 * Each exit path removes both handlers and closes the server before switching layers.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using CocosSharp;
using System.Net;

namespace WelmeZo
{
    public class RaceLayerServer : NewRaceLayer
    {
        private NewServer Server;

        private List<IPAddress> PlayersIPAddressList;

        private Timer GameInfoTimer;

        private Timer PlayerStatusTimer;

        /// <summary>
        /// Announcements left to send. At 200 ms per tick, 20 repetitions last about four seconds.
        /// </summary>
        private int repetitions = 20;

        public RaceLayerServer(RaceGameInfo gameInfo, NewServer server, List<IPAddress> playerList)
            : base(gameInfo)
        {
            Server = server;
            Server.MessageReceived += ServerMessageReceived;
            // Both handlers receive every message, and each ignores messages it cannot use.
            Server.MessageReceived += ServerPlayerStatusMessageReceived;
            PlayersIPAddressList = playerList;

            SetupTimers();
        }

        private void SetupTimers()
        {
            GameInfoTimer = new Timer(200);
            GameInfoTimer.Elapsed += GameInfoTimerElapsed;
            GameInfoTimer.Start();

            PlayerStatusTimer = new Timer(200);
            PlayerStatusTimer.Elapsed += PlayerStatusElapsed;
            // Unlike the client, this timer starts in the constructor, so status is also sent
            // during the countdown.
            PlayerStatusTimer.Start();
        }

        /// <summary>
        /// Runs on a System.Timers thread-pool thread. The host's own status is merged first, so
        /// the broadcast list includes the host.
        /// </summary>
        private void PlayerStatusElapsed(object sender, ElapsedEventArgs e)
        {
            long playerTimelapse = PlayerAlive ? TimeLabel.GetElapsedTime() : long.MaxValue;
            PlayerStatus.Update(playerTimelapse, RaceInProgress, PlayerAlive);

            ResultTable.AddOrRefreshInfo(PlayerStatus);

            Server.SendDataToClients(RacePlayerStatus.RacePlayerStatusListToDataMessage(ResultTable.PlayerStatusList),
                                     PlayersIPAddressList);

            ResultTable.Refresh();
        }

        private void GameInfoTimerElapsed(object sender, ElapsedEventArgs e)
        {
            Server.SendDataToClients("RaceGameInProgress", PlayersIPAddressList);

            repetitions--;

            if (repetitions <= 0)
            {
                GameInfoTimer.Stop();
            }
        }

        protected override void HandleBackspaceClick(object sender, EventArgs e)
        {
            Server.MessageReceived -= ServerMessageReceived;
            Server.MessageReceived -= ServerPlayerStatusMessageReceived;
            Server.Close();

            ReplaceLayer(new RacePreparationServerLayer(GameInfo));
        }

        private void ServerMessageReceived(object sender, MessageReceivedEventArgs e)
        {
            // Uses an ordinal prefix match. "FreezeActive" goes to every listed player except the
            // sender.
            if (e.MessageReceived.StartsWith("FreezeThemAll", StringComparison.Ordinal))
            {
                foreach (IPAddress ip in PlayersIPAddressList)
                {
                    if (!ip.Equals(e.SenderIPAddress))
                    {
                        Server.SendData("FreezeActive", ip);
                    }
                }
            }
        }

        private void ServerPlayerStatusMessageReceived(object sender, MessageReceivedEventArgs e)
        {
            RacePlayerStatus PlayerStatus = RacePlayerStatus.DataMessageToRacePlayerStatus(e.MessageReceived);
            // A null parse result, such as from a freeze request, leaves the table unchanged.
            if (PlayerStatus != null)
            {
                ResultTable.AddOrRefreshInfo(PlayerStatus);
            }
        }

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

        /// <summary>
        /// Try again and back both return to the preparation layer with the same GameInfo, while
        /// Next goes to the create layer.
        /// </summary>
        protected override void HandleTryAgainClick(object sender, EventArgs e)
        {
            Server.MessageReceived -= ServerMessageReceived;
            Server.MessageReceived -= ServerPlayerStatusMessageReceived;
            Server.Close();

            ReplaceLayer(new RacePreparationServerLayer(GameInfo));
        }

        protected override void HandleNextClick(object sender, EventArgs e)
        {
            Server.MessageReceived -= ServerMessageReceived;
            Server.MessageReceived -= ServerPlayerStatusMessageReceived;
            Server.Close();

            ReplaceLayer(new NewCreateLayer());
        }
    }
}

/*
 * Runs the host's side of the battle lobby. Construction opens a NewServer and starts two 200 ms
 * timers. One broadcasts that the game is available. The other, through ScheduleOnce, resolves
 * color clashes, refreshes the table and sends both the player list and the game settings to every
 * joined client. Incoming status messages add or refresh rows in the joined table and trigger a
 * one-time "all ready" announcement. The host can raise the lives and, once at least two players
 * are all ready, start the battle, which tells the clients and hands the server and the client
 * addresses to BattleLayerServer.
 */
using System;
using CocosSharp;
using System.Linq;
using System.Timers;
using System.Collections.Generic;
using System.Net;
using WelmeZo.Localization.Resx;
using Xamarin.Forms;

namespace WelmeZo
{
    public class BattlePreparationServerLayer : BattlePreparationLayer
    {
        private NewServer GameServer;

        private Timer BroadcastTimer;
        private Timer GameInfoTimer;

        private Button StartButton;
        private Button AddLivesButton;

        private PlayerTableItem CurrentPlayerItem;

        private bool PlayerReadySpoken = false;

        public BattlePreparationServerLayer(BattleGameInfo gameInfo = null) : base(gameInfo)
        {
            // The server is opened as soon as the layer is created, before it is added to the
            // scene.
            GameServer = new NewServer(CommunicationConstants.COMMUNICATION_PORT);
            SetupTimers();

            // Overwrites any name in a passed-in gameInfo, so the shared name always comes from
            // the current player.
            CurrentGameInfo.Name = GlobalVariables.CurrentPlayer.Name + "'s game";
        }

        private void SetupTimers()
        {
            // A 200 ms interval with AutoReset, so Elapsed keeps firing on pool threads until
            // MyDispose stops it.
            BroadcastTimer = new Timer(200);
            BroadcastTimer.AutoReset = true;
            BroadcastTimer.Elapsed += BroadcastElapsed;
            BroadcastTimer.Start();

            GameInfoTimer = new Timer(200);
            GameInfoTimer.AutoReset = true;
            GameInfoTimer.Elapsed += GameInfoElapsed;
            GameInfoTimer.Start();
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            GameServer.MessageReceived += HandleMessageReceived;

            AddLivesButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon, "images/HDGraphic/PickNumberLabel/plusko.png", 1f);
            AddLivesButton.Scale = 0.5f;
            // The label is centered on its position, so an offset of 80% of its width puts the
            // button just past the label's right end.
            AddLivesButton.Position = LivesLabel.Position + new CCPoint(LivesLabel.ContentSize.Width * 0.8f, 0);
            AddLivesButton.Click_ended += HandleChangeLives;
            AddChild(AddLivesButton);

            //Adjust buttons for screen resolution
            if (GlobalVariables.ScreenResolution == Resolution.Res4x3 || GlobalVariables.ScreenResolution == Resolution.Res16x10)
            {
                StartButton.PositionY -= 17f;
            }
        }

        private void HandleChangeLives(object sender, EventArgs e)
        {
            // Lives go up by 2 and wrap around. From the default 20 the values run 22, 24, 26, 28,
            // 30; the next step gives 32, which exceeds 30 and resets to 20.
            CurrentGameInfo.Lives += 2;
            if (CurrentGameInfo.Lives > 30) 
            {
                CurrentGameInfo.Lives = 20;
            }

            RefreshGameInfo();
        }

        protected override void AddAssets()
        {
            base.AddAssets();

            GameNameLabel.Text = GlobalVariables.CurrentPlayer.Name + "'s game";

            // The host counts as ready exactly when the drone is connected over Bluetooth LE.
            PlayerInformation.UpdateReady(App.BluetoothLE.Connected);

            CurrentPlayerItem = new PlayerTableItem(PlayerInformation);
            // The host's own row is marked so it cannot be removed from the table.
            CurrentPlayerItem.CanBeRemoved = false;
            JoinedPlayerTable.AddPlayerItem(CurrentPlayerItem);
        }

        protected override void AddButtons()
        {
            base.AddButtons();

            StartButton = FancyButton.FancyButtonFactory(FancyButtonType.Wide, FancyButtonVisual.Text, AppResources.Start.ToUpper(), 1f);
            StartButton.Position = ReadyButton.Position;
            StartButton.Click_ended += HandleStartClick;
            AddChild(StartButton);
        }

        private void HandleStartClick(object sender, EventArgs e)
        {
            // JoinedPlayerCount includes the host's own row, so 2 means the host plus one client.
            if (JoinedPlayerTable.EverybodyIsReady() && JoinedPlayerTable.JoinedPlayerCount >= 2) //At least 2 players, the first one is self
            {
                // Clients get the in-progress message before the host switches layers, so their
                // lobbies move to the battle as well.
                GameServer.SendDataToClients("BattleGameInProgress", JoinedPlayerTable.GenerateClientIPAddresses());

                ReplaceLayer(new BattleLayerServer(CurrentGameInfo, GameServer, JoinedPlayerTable.GenerateClientIPAddresses()));
            }
            else
            {
                // The reasons are checked in order: drone first, because the host is not ready
                // without it, then player count, then unready players. Example: a connected host
                // with one unready client hears the not-ready message.
                if (App.BluetoothLE.Connected == false)
                {
                    Speaker.speak(AppResources.ConnectDrone);
                    AddChild(new DroneConnectTable(), 1000);
                }
                else if (JoinedPlayerTable.JoinedPlayerCount < 2)
                {
                    Speaker.speak(AppResources.NeedMorePlayers);
                }
                else
                {
                    Speaker.speak(AppResources.PlayersAreNotReady);
                }
            }
        }

        private void BroadcastElapsed(object sender, ElapsedEventArgs e)
        {
            GameServer.BroadcastData("BattleGameAvailable" + "$" + GlobalVariables.CurrentPlayer.Name + "'s game");
        }

        private void GameInfoElapsed(object sender, ElapsedEventArgs e)
        {
            ScheduleOnce(delta =>
            {
                #region Sync colors collisions

                // Color clashes are resolved before the refresh and the send, so clients receive
                // the corrected colors in the same tick.
                if (NeedToForceColorChange()) 
                {
                    ForcePlayersColorsChangeToUnique();
                }

                #endregion

                JoinedPlayerTable.RefreshInfo();

                ColorPicker.ColorList = UniqueColors();

                // Re-evaluated every tick so that the host's ready state follows the drone
                // connection, and the host's row shows it.
                PlayerInformation.UpdateReady(App.BluetoothLE.Connected);
                CurrentPlayerItem.ChangeItemStatus(PlayerInformation.Color, PlayerInformation.Ready);

                List<IPAddress> clientIPs = JoinedPlayerTable.GenerateClientIPAddresses();
                // Sent only to the addresses of joined players, not broadcast.
                GameServer.SendDataToClients("PlayersInfo$" + JoinedPlayerTable.GeneratePlayerData(), clientIPs);

                GameServer.SendDataToClients(CurrentGameInfo.ToDataMessage(), clientIPs);
            }, 0.01f);
        }

        private void HandleMessageReceived(object sender, MessageReceivedEventArgs e)
        {
            ScheduleOnce(delta =>
            {
                // When the message yields no player, the table is left alone and only the
                // ready-announcement checks below run.
                PlayerInfo player = PlayerInfo.DataMessageToPlayerInfo(e.MessageReceived, e.SenderIPAddress);

                if (player != null) //Received message from player that tries to Connect
                {
                    PlayerTableItem playerTableItem = JoinedPlayerTable.Find(x => x.PlayerInformation.Name.Equals(player.Name));
                    if (playerTableItem == null) //If wasnt in before
                    {
                        PlayerTableItem newPlayer = new PlayerTableItem(player);
                        JoinedPlayerTable.AddPlayerItem(newPlayer);
                    }
                    else //Otherwise just refresh players state
                    {
                        playerTableItem.ChangeItemStatus(player.Color, player.Ready);
                        playerTableItem.ResetTimeout();
                    }
                }

                // PlayerReadySpoken acts as a latch. It is cleared whenever two or more players
                // are present and someone is not ready, and set after speaking, so the
                // announcement plays once each time the lobby becomes fully ready. If the count
                // falls below two, the flag keeps its value.
                if (JoinedPlayerTable.EverybodyIsReady() == false && JoinedPlayerTable.JoinedPlayerCount >= 2)
                {
                    PlayerReadySpoken = false;
                }

                if (PlayerReadySpoken == false && JoinedPlayerTable.EverybodyIsReady() && JoinedPlayerTable.JoinedPlayerCount >= 2)
                {
                    Speaker.speak(AppResources.AllPlayersAreReady);
                    PlayerReadySpoken = true;
                }
            }, 0.01f);
        }

        protected override void HandleBackspaceClick(object sender, EventArgs e)
        {
            // Closing the server on the way back is the only place this layer shuts it. MyDispose
            // leaves it open because a started battle keeps using it.
            GameServer.Close();
            ReplaceLayer(new NewCreateLayer());
        }

        public override void MyDispose()
        {
            // Both timers are stopped and unhooked so that no further broadcasts or ScheduleOnce
            // calls come from a disposed layer.
            BroadcastTimer.Stop();
            BroadcastTimer.Elapsed -= BroadcastElapsed;
            BroadcastTimer.Dispose();
            BroadcastTimer = null;

            GameInfoTimer.Stop();
            GameInfoTimer.Elapsed -= GameInfoElapsed;
            GameInfoTimer.Dispose();
            GameInfoTimer = null;

            GameServer.MessageReceived -= HandleMessageReceived;

            base.MyDispose();
        }
    }
}

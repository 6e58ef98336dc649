/*
 * Runs the host's side of race preparation: it owns a NewServer and the race settings. Two 200 ms
 * timers start at construction. One broadcasts that the game is available. The other, through the
 * scheduler, makes player colours unique, refreshes the player table and sends the player list and
 * the settings to every joined client's IP. Client messages add or update rows in the table, and a
 * spoken notice plays once each time all players become ready. The lap, skull and grave buttons
 * edit CurrentGameInfo, and the next tick sends the new values. Start sends the start signal and
 * hands the server to RaceLayerServer.
 */
using System;
using CocosSharp;
using System.Timers;
using System.Collections.Generic;
using WelmeZo.Localization.Resx;
using System.Threading;

namespace WelmeZo
{
    /// <summary>
    /// Server pre prijsťovku
    /// </summary>
    public class RacePreparationServerLayer : RacePreparationLayer
    {
        /// <summary>
        /// Server pre prejsťovku
        /// </summary>
        private NewServer GameServer;

        /// <summary>
        /// Časovač pre vysielanie servera
        /// </summary>
        private System.Timers.Timer BroadcastTimer;

        /// <summary>
        /// Časovač pre vysielanie prejsťovky
        /// </summary>
        private System.Timers.Timer GameInfoTimer;

        /// <summary>
        /// Začiatok hry
        /// </summary>
        private Button StartButton;

        /// <summary>
        /// Objekt v tabuľke s hráčmi ktorý predstavuje farbu hráča
        /// </summary>
        private PlayerTableItem CurrentPlayerItem;

        /// <summary>
        /// Indikuje či bola informovaná hláška o tom že hráči sú pripravený server
        /// </summary>
        private bool PlayerReadySpoken;


        /// <summary>
        /// CurrentGameInfo.Name is built from the upper-cased player name, while the on-screen
        /// title and the broadcast text are built separately from the name as it is stored.
        /// </summary>
        public RacePreparationServerLayer(RaceGameInfo gameInfo = null)
            : base(gameInfo)
        {
            GameServer = new NewServer(CommunicationConstants.COMMUNICATION_PORT);
            SetupTimers();

            CurrentGameInfo.Name = GlobalVariables.CurrentPlayer.Name.ToUpper() + "'S GAME";
        }

        private void SetupTimers()
        {
            // Setting Enabled to true starts each timer, and with AutoReset true it fires every
            // 200 ms until MyDispose stops it; its Elapsed handler runs on a thread-pool thread.
            BroadcastTimer = new System.Timers.Timer(200);
            BroadcastTimer.AutoReset = true;
            BroadcastTimer.Enabled = true;
            BroadcastTimer.Elapsed += BroadcastElapsed;

            GameInfoTimer = new System.Timers.Timer(200);
            GameInfoTimer.AutoReset = true;
            GameInfoTimer.Enabled = true;
            GameInfoTimer.Elapsed += GameInfoElapsed;
        }
        protected override void AddedToScene()
        {
            base.AddedToScene();

            GameServer.MessageReceived += HandleMessageReceived;

            // The grave button starts disabled; HandleDeathRaceClick enables it when the skull
            // setting is switched on.
            LapCountSprite.Click_ended += HandleLapsClick;
            DeathRaceSprite.Click_ended += HandleDeathRaceClick;
            MortalitySprite.Click_ended += HandleMortalityClick;
            MortalitySprite.Disable();

            // The checkpoint node is replaced with a RaceTrackSetup built from the current track
            // order, keeping the old node's position and scale. Because the new node is not a
            // RaceCheckpointManager, no RaceCheckpointManager refresh is run on it.
            RaceTrackSetup setupRace = new RaceTrackSetup(CurrentGameInfo.RaceTrackOrder);
            setupRace.Position = CheckpointManager.Position;
            setupRace.Scale = 0.4f;
            CheckpointManager.Dispose();
            CheckpointManager = setupRace;
            AddChild(CheckpointManager);

            if ((int)GlobalVariables.ScreenResolution == 0 || GlobalVariables.ScreenResolution == Resolution.Res16x10)
                StartButton.PositionY -= 17;
        }
        private void HandleMortalityClick(object sender, EventArgs e)
        {
            // The grave button can be clicked only while it is enabled, so this toggle is
            // reachable only after the skull setting has been switched on.
            CurrentGameInfo.Mortality = !CurrentGameInfo.Mortality;
            RefreshGameInfo();
        }

        private void HandleDeathRaceClick(object sender, EventArgs e)
        {
            // The flag is read before it is flipped. If it is on now, it is being switched off, so
            // the grave button is disabled and Mortality is forced to false; if it is off now, the
            // grave button is enabled.
            if (CurrentGameInfo.DeathRace)
            {
                MortalitySprite.Disable();
                CurrentGameInfo.Mortality = false; //ak sa vypne smrtonosný prevoz, tak sa nutne vypne aj mortalítu
            }
            else
            {
                MortalitySprite.Enable();
            }

            CurrentGameInfo.DeathRace = !CurrentGameInfo.DeathRace;
            RefreshGameInfo();
        }

        private void HandleLapsClick(object sender, EventArgs e)
        {
            // Each click adds two laps modulo 10. From the default of 1 the sequence is 1, 3, 5,
            // 7, 9, and then (9+2)%10 wraps back to 1. An even starting value would cycle through
            // 0, 2, 4, 6, 8 instead.
            CurrentGameInfo.LapCount = (CurrentGameInfo.LapCount + 2) % 10;
            RefreshGameInfo();
        }

        /// <summary>
        /// Pridá strings na obrazovku
        /// </summary>
        protected override void AddAssets()
        {
            base.AddAssets();

            GameNameLabel.Text = GlobalVariables.CurrentPlayer.Name + "'s game";
            // The host's ready state comes from the drone's Bluetooth LE connection. The host's
            // own row is marked so it cannot be removed from the table.
            PlayerInformation.UpdateReady(App.BluetoothLE.Connected); //aktualizuje len údaj či je hráč pripojený bez zvolenia farby
            CurrentPlayerItem = new PlayerTableItem(PlayerInformation);
            CurrentPlayerItem.CanBeRemoved = false;
            JoinedPlayerTable.AddPlayerItem(CurrentPlayerItem);
        }

        /// <summary>
        /// Pridá tlačidlá na obrazovku
        /// </summary>
        protected override void AddButtons()
        {
            base.AddButtons();

            // The start button is placed at the ready button's position.
            StartButton = FancyButton.FancyButtonFactory(FancyButtonType.Wide, FancyButtonVisual.Text, AppResources.Start.ToUpper(), 1f);
            StartButton.Position = ReadyButton.Position;
            StartButton.Click_ended += HandleStartClick;
            AddChild(StartButton);
        }

        /// <summary>
        /// Logika pre kliknutie na tlačidlo start
        /// </summary>
        /// <param name="sender">objek volajúci metódu</param>
        /// <param name="e">argument volajúci metódu</param>
        private void HandleStartClick(object sender, EventArgs e)
        {
            // The start signal goes to all client IPs before the layer is replaced, and
            // RaceLayerServer then takes over the same server and a fresh IP list. When not
            // everyone is ready, a missing drone gets its own prompt and connect table, because
            // the host's ready state depends on it.
            if (JoinedPlayerTable.EverybodyIsReady())
            {
                GameServer.SendDataToClients("RaceGameInProgress", JoinedPlayerTable.GenerateClientIPAddresses());
                ReplaceLayer(new RaceLayerServer(CurrentGameInfo, GameServer, JoinedPlayerTable.GenerateClientIPAddresses()));
            }
            else if (!App.BluetoothLE.Connected)
            {
                Speaker.speak(AppResources.ConnectDrone);
                AddChild(new DroneConnectTable(), 1000);
            }
            else
            {
                Speaker.speak(AppResources.PlayersAreNotReady);
            }
        }

        /// <summary>
        /// Kliknutie na prepínač farby
        /// </summary>
        /// <param name="sender">volajúci objekt</param>
        /// <param name="e">argumenty volajúci metódu</param>
        protected override void HandleColorPickerClick(object sender, EventArgs e)
        {
            base.HandleColorPickerClick(sender, e);
            CCColor3B color = (sender as PickImageLabel).CurrentColor;
            // The host has no network round-trip for its own data, so its row is updated directly
            // from PlayerInformation.
            CurrentPlayerItem.ChangeItemStatus(PlayerInformation.Color, PlayerInformation.Ready);
        }

        /// <summary>
        /// Odosiela informácie o prejsťovku do hry
        /// </summary>
        /// <param name="sender">objekt volajúci túto metódu</param>
        /// <param name="e">argument volajúci metódu</param>
        private void BroadcastElapsed(object sender, ElapsedEventArgs e)
        {
            // The announcement goes to the whole network every 200 ms as a prefixed text followed
            // by the game name.
            GameServer.BroadcastData("RaceGameAvailable$" + GlobalVariables.CurrentPlayer.Name + "'s game");
        }

        /// <summary>
        /// Odosiela informácie o hráčoch a o prejsťovke do hry
        /// </summary>
        /// <param name="sender">objekt volajúci túto metódu</param>
        /// <param name="e">argument volajúci metódu</param>
        private void GameInfoElapsed(object sender, ElapsedEventArgs e)
        {
            // Colours are forced unique before the table refresh and the sends, so clients receive
            // colours that are already resolved. The host's ready state is read from Bluetooth LE
            // on every tick. The IP list is built once, so the player list and the game info go to
            // the same set of clients.
            ScheduleOnce(delta =>
            {
                if (NeedToForceColorChange())
                {
                    ForcePlayersColorsChangeToUnique();
                }

                JoinedPlayerTable.RefreshInfo();
                ColorPicker.ColorList = UniqueColors();
                PlayerInformation.UpdateReady(App.BluetoothLE.Connected);
                CurrentPlayerItem.ChangeItemStatus(PlayerInformation.Color, PlayerInformation.Ready);

                List<System.Net.IPAddress> joinedIPs = JoinedPlayerTable.GenerateClientIPAddresses();
                GameServer.SendDataToClients("PlayersInfo$" + JoinedPlayerTable.GeneratePlayerData(), joinedIPs);
                GameServer.SendDataToClients(CurrentGameInfo.ToDataMessage(), joinedIPs);
            }, 0.01f);
        }

        /// <summary>
        /// Logika pre prijaté správy od klienta
        /// </summary>
        /// <param name="sender">objekt volajúci túto metódu</param>
        /// <param name="e">argument volajúci túto metódu</param>
        private void HandleMessageReceived(object sender, MessageReceivedEventArgs e)
        {
            ScheduleOnce(delta =>
            {
                // A null parse means the message was not a single player's info, and the table is
                // left unchanged; the ready check below still runs.
                PlayerInfo playerInfoForSerializing = PlayerInfo.DataMessageToPlayerInfo(e.MessageReceived, e.SenderIPAddress);
                if (playerInfoForSerializing != null)
                {
                    PlayerTableItem currentPlayerInList = JoinedPlayerTable.Find(x => x.PlayerInformation.Name.Equals(playerInfoForSerializing.Name));
                    if(currentPlayerInList == null)
                    {
                        PlayerTableItem newPlayerTableItem = new PlayerTableItem(playerInfoForSerializing);
                        JoinedPlayerTable.AddPlayerItem(newPlayerTableItem);
                    } else
                    {
                        currentPlayerInList.ChangeItemStatus(playerInfoForSerializing.Color, playerInfoForSerializing.Ready);
                        currentPlayerInList.ResetTimeout();
                    }
                }

                // PlayerReadySpoken acts as a latch, and both checks need at least two players in
                // the table. For example, with two players ready the notice plays once; if one
                // then stops being ready the latch resets, and the notice plays again when that
                // player is ready again.
                if (!JoinedPlayerTable.EverybodyIsReady() && JoinedPlayerTable.JoinedPlayerCount >= 2)
                {
                    PlayerReadySpoken = false;
                }
                if (!PlayerReadySpoken && JoinedPlayerTable.EverybodyIsReady() && JoinedPlayerTable.JoinedPlayerCount >= 2)
                {
                    Speaker.speak(AppResources.AllPlayersAreReady);
                    PlayerReadySpoken = true;
                }
            }, 0.01f);
        }

        /// <summary>
        /// Logika pre kliknutie na spiatočku
        /// </summary>
        /// <param name="sender">volajúci objekt</param>
        /// <param name="e">argumenty volajúci metódu</param>
        protected override void HandleBackspaceClick(object sender, EventArgs e)
        {
            // The shared race flag is cleared, the server is closed, and the layer returns to the
            // create screen.
            if (SCServer.Server != null)
            {
                SCServer.Server.IsRace = false;
            }

            GameServer.Close();
            ReplaceLayer(new NewCreateLayer());
        }

        /// <summary>
        /// Uvoľní pamäť
        /// </summary>
        public override void MyDispose()
        {
            // Both timers are stopped and unhooked before they are disposed, and the message
            // handler is removed; base.MyDispose runs last.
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

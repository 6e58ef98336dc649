/*
 * Runs the joining player's side of race preparation, driven by a connected NewClient. From
 * construction, a 200 ms timer keeps sending the local player's info to the host, and a Timeout
 * leaves the screen if the host stays silent. Once shown, the layer attaches three handlers to
 * MessageReceived. Every message reaches all three, and each one handles only the kind it can
 * parse: player list, game settings, or the start signal. Each handler does its work inside
 * ScheduleOnce, so changes to the layer happen on its scheduler. The setting buttons are disabled,
 * because only the host changes the settings and they reach this layer in its messages.
 */
using System;
using CocosSharp;
using System.Timers;
using System.Collections.Generic;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
    /// <summary>
    /// Klient pre obrazovku prejsťovky
    /// </summary>
    public class RacePreparationLayerClient : RacePreparationLayer
    {
        /// <summary>
        /// Klient pre prejsťovku
        /// </summary>
        private NewClient Client;

        /// <summary>
        /// Časovač zistenia či hráč zvolil farbu
        /// </summary>
        private System.Timers.Timer PlayerStatusTimer;

        /// <summary>
        /// Názov hry
        /// </summary>
        private string GameName;

        /// <summary>
        /// Časovač pre timeout servera
        /// </summary>
        private Timeout ServerTimeout;
        
        /// <summary>
        /// Sending starts here in the constructor, before the layer is in a scene. The Timeout
        /// starts at once, and only ServerGameInfoMessageReceived resets it, when a message parses
        /// as game info; player lists alone do not keep the connection alive.
        /// </summary>
        public RacePreparationLayerClient(NewClient client, string gameName, RaceGameInfo gameInfo = null)
            : base(gameInfo)
        {
            Client = client;
            SetupTimers();

            GameName = gameName;

            ServerTimeout = new Timeout(4000);
            ServerTimeout.TimeoutReached += ServerTimeoutEvent;
            ServerTimeout.StartCheckingTimeout();
        }

        private void ServerTimeoutEvent(object sender, EventArgs e)
        {
            // The timeout event is moved onto the layer's scheduler. It then announces the timeout
            // and leaves through HandleBackspaceClick, which closes the client and opens the join
            // screen.
            ScheduleOnce(delta =>
            {
                Speaker.speak(AppResources.ServerTimeout);
                HandleBackspaceClick(this, null);
            }, 0.01f);
        }
        private void SetupTimers()
        {
            // Elapsed fires every 200 ms on a System.Timers thread-pool thread, and
            // PlayerStatusSendingEvent sends from that thread directly, without ScheduleOnce.
            PlayerStatusTimer = new System.Timers.Timer();
            PlayerStatusTimer.Interval = 200;
            PlayerStatusTimer.Elapsed += PlayerStatusSendingEvent;
            PlayerStatusTimer.Start();
        }
        protected override void AddedToScene()
        {
            base.AddedToScene();

            GameNameLabel.Text = GameName.ToUpper();

            ReadyButton.Visible = true;
            // All three handlers are called for every incoming message; each one ignores the
            // messages it cannot use.
            Client.MessageReceived += ServerPlayerStatusMessageReceived;
            Client.MessageReceived += ServerGameInfoMessageReceived;
            Client.MessageReceived += ServerGameInProgressReceived;

            // Disable stops clicks on the buttons. Opacity is then set back to 255, so the buttons
            // look fully visible, and only the skull and grave opacity shows whether each setting
            // is on.
            LapCountSprite.Disable();
            LapCountSprite.Opacity = 255;

            DeathRaceSprite.Disable();
            DeathRaceSprite.Opacity = 255;

            MortalitySprite.Disable();
            MortalitySprite.Opacity = 255;
        }

        /// <summary>
        /// Kliknutie na prepínač farby
        /// </summary>
        /// <param name="sender">volajúci objekt</param>
        /// <param name="e">argumenty volajúci metódu</param>
        protected override void HandleColorPickerClick(object sender, EventArgs e)
        {
            base.HandleColorPickerClick(sender, e);
            // After the base picker logic runs, the chosen colour is copied into
            // PlayerInformation, and the status timer sends it on its next tick, at most about 200
            // ms later.
            CCColor3B color = (sender as PickImageLabel).CurrentColor;
            PlayerInformation.UpdateColor(color);
        }

        /// <summary>
        /// Odosiela informácie o tom či hráč zvolil farbu do hry
        /// </summary>
        /// <param name="sender">objekt volajúci túto metódu</param>
        /// <param name="e">argument volajúci metódu</param>
        private void PlayerStatusSendingEvent(object sender, ElapsedEventArgs e)
        {
            Client.SendDataToServer(PlayerInformation.ToDataMessage());
        }

        /// <summary>
        /// Prijíma informácie o stave hráčov v hre od servera
        /// </summary>
        /// <param name="sender">objekt volajúci túto metódu</param>
        /// <param name="e">argument volajúci metódu</param>
        private void ServerPlayerStatusMessageReceived(object sender, MessageReceivedEventArgs e)
        {
            // Each parsed entry is matched to a table row by exact, case-sensitive name. Unknown
            // names get a new row; known rows get the new colour and ready state, and their own
            // timeout is reset. newColor stays Black unless the list holds this player's name. For
            // example, if the host lists this player as blue, newColor becomes blue and
            // ShouldClientChangeToColor decides whether SetColor applies it.
            ScheduleOnce(delta =>
            {
                String message = e.MessageReceived;
                CCColor3B newColor = CCColor3B.Black;

                List<PlayerInfo> parsedData = PlayerInfo.DataMessageToPlayersInfo(e.MessageReceived, e.SenderIPAddress);
                for (int i = 0; i < parsedData.Count; ++i)
                {
                    PlayerTableItem current = JoinedPlayerTable.Find(x => x.PlayerInformation.Name.Equals(parsedData[i].Name));
                    if (current == null)
                    {
                        PlayerTableItem newPlayerTableItem = new PlayerTableItem(parsedData[i]);
                        JoinedPlayerTable.AddPlayerItem(newPlayerTableItem);
                    }
                    else
                    {
                        current.ChangeItemStatus(parsedData[i].Color, parsedData[i].Ready);
                        current.ResetTimeout();
                    }

                    if (parsedData[i].Name.Equals(PlayerInformation.Name))
                    {
                        newColor = parsedData[i].Color;
                    }
                }

                if (ShouldClientChangeToColor(newColor))
                {
                    SetColor(newColor);
                }

                // The picker's choices are rebuilt after the table update, so they reflect the
                // colours just received.
                ColorPicker.ColorList = UniqueColors();

            }, 0.01f);
        }

        /// <summary>
        /// Prijíma správu s informáciami o prejsťovke
        /// </summary>
        /// <param name="sender">objekt volajúci túto metódu</param>
        /// <param name="e">argument volajúci metódu</param>
        private void ServerGameInfoMessageReceived(object sender, MessageReceivedEventArgs e)
        {
            ScheduleOnce(delta =>
            {
                // A null result means the message was not game info, and nothing changes.
                // Otherwise lap count, track order and both flags are copied one by one into the
                // existing CurrentGameInfo, which keeps its other fields. The display is then
                // refreshed and the server timeout is reset.
                RaceGameInfo infoFromServer = RaceGameInfo.DataMessageToRaceGameInfo(e.MessageReceived);
                if (infoFromServer != null)
                {
                    CurrentGameInfo.LapCount = infoFromServer.LapCount;
                    CurrentGameInfo.RaceTrackOrder = infoFromServer.RaceTrackOrder;
                    CurrentGameInfo.DeathRace = infoFromServer.DeathRace;
                    CurrentGameInfo.Mortality = infoFromServer.Mortality;
                    RefreshGameInfo();
                    ServerTimeout.ResetTimeout();
                }

            }, 0.01f);
        }

        /// <summary>
        /// Prijíma informáciu či hra prejsťovky začala
        /// </summary>
        /// <param name="sender">objekt ktoý vyvolal tuto metódu</param>
        /// <param name="e">argument vyovlávajúci metódu</param>
        private void ServerGameInProgressReceived(object sender, MessageReceivedEventArgs e)
        {
            ScheduleOnce(delta =>
            {
                // The ordinal prefix check matches the literal the host sends from
                // HandleStartClick. The race layer gets the last settings received and the same
                // client connection.
                if (e.MessageReceived.StartsWith("RaceGameInProgress", StringComparison.Ordinal))
                {
                    ReplaceLayer(new RaceLayerClient(CurrentGameInfo, this.Client));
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
            // The shared race flag is cleared before the client closes. This path is taken both by
            // the back button and by the server timeout.
            if (SCServer.Server != null)
            {
                SCServer.Server.IsRace = false;
            }
            
            Client.Close();
            ReplaceLayer(new NewJoinLayer());
        }

        /// <summary>
        /// Uvoľní pamäť
        /// </summary>
        public override void MyDispose()
        {
            // Each timer and the timeout is stopped and unhooked before it is disposed, so no
            // further callback reaches this layer after that point; base.MyDispose runs last.
            PlayerStatusTimer.Stop();
            PlayerStatusTimer.Elapsed -= PlayerStatusSendingEvent;
            PlayerStatusTimer.Dispose();
            PlayerStatusTimer = null;

            Client.MessageReceived -= ServerPlayerStatusMessageReceived;
            Client.MessageReceived -= ServerGameInfoMessageReceived;
            Client.MessageReceived -= ServerGameInProgressReceived;

            ServerTimeout.StopCheckingTimeout();
            ServerTimeout.TimeoutReached -= ServerTimeoutEvent;
            ServerTimeout.Dispose();
            ServerTimeout = null;

            base.MyDispose();
        }

        /// <summary>
        /// Obnoví checkpointy
        /// </summary>
        public override void RefreshGameInfo()
        {
            base.RefreshGameInfo();

            // The refresh applies only while the node is still the RaceCheckpointManager made by
            // the base, and it redraws the checkpoints from the track order received from the
            // host.
            if (CheckpointManager is RaceCheckpointManager raceManager)
            {
                raceManager.Refresh(CurrentGameInfo.RaceTrackOrder);
            }
        }

    }
}

/*
 * Runs the client side of a networked race on top of the shared race layer. After the countdown it
 * sends this player's status to the server every 200 ms, and it refreshes the result table from
 * each status list the server returns. Each valid list resets a server timeout. If that timeout is
 * reached, the drone is auto-landed and the layer returns to the join screen once the drone is
 * down. Back and Next close the client, while Try again passes the open client on to the
 * preparation layer.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using CocosSharp;

namespace WelmeZo
{
    public class RaceLayerClient : NewRaceLayer
    {
        NewClient Client;

        Timer PlayerStatusTimer;

        Timeout ServerTimeout;

        public RaceLayerClient(RaceGameInfo gameInfo, NewClient client)
            : base(gameInfo)
        {
            Client = client;
            Client.MessageReceived += PlayerStatusMessageReceived;

            // This private SetupTimers is separate from the base one, which already ran in the
            // base constructor. It only creates the status timer, which StartRace starts.
            SetupTimers();

            ServerTimeout = new Timeout(4000);
            ServerTimeout.TimeoutReached += TimeoutReachedEvent;
            ServerTimeout.StartCheckingTimeout();
        }

        private void TimeoutReachedEvent(object sender, EventArgs e)
        {
            GlobalVariables.ControlScreenLayer.joystick.StartAutoLanding();
            Speaker.speak(Localization.Resx.AppResources.ServerTimeout);
            Schedule(ScheduleTimeout, 0.1f);
        }

        /// <summary>
        /// Runs every 0.1 s after a timeout until the flight flag reads 0, then leaves through the
        /// back handler.
        /// </summary>
        private void ScheduleTimeout(float delta)
        {
            if (App.BLEMessage.MwGui.isFlying == 0)
            {
                HandleBackspaceClick(this, null);
            }
        }

        private void SetupTimers()
        {
            PlayerStatusTimer = new Timer();
            PlayerStatusTimer.Interval = 200;
            PlayerStatusTimer.Elapsed += PlayerStatusElapsed;
        }

        private void PlayerStatusElapsed(object sender, ElapsedEventArgs e)
        {
            // A destroyed player reports long.MaxValue as its time instead of the timer value.
            long playerTimelapse = PlayerAlive ? TimeLabel.GetElapsedTime() : long.MaxValue;

            PlayerStatus.Update(playerTimelapse, RaceInProgress, PlayerAlive);
            Client.SendDataToServer(PlayerStatus.ToDataMessage());
        }

        protected override void HandleBackspaceClick(object sender, EventArgs e)
        {
            Client.MessageReceived -= PlayerStatusMessageReceived;
            Client.Close();

            ReplaceLayer(new NewJoinLayer());
        }

        private void PlayerStatusMessageReceived(object sender, MessageReceivedEventArgs e)
        {
            List<RacePlayerStatus> PlayerStatusList = RacePlayerStatus.DataMessageToRacePlayersStatus(e.MessageReceived);
            // A null parse result is ignored and does not reset the timeout.
            if (PlayerStatusList != null)
            {
                ResultTable.Refresh(PlayerStatusList);
                this.ServerTimeout.ResetTimeout();
            }
        }

        protected override void StartRace()
        {
            base.StartRace();
            PlayerStatusTimer.Start();
        }

        public override void MyDispose()
        {
            PlayerStatusTimer.Stop();
            PlayerStatusTimer.Elapsed -= PlayerStatusElapsed;
            PlayerStatusTimer.Dispose();
            PlayerStatusTimer = null;

            this.ServerTimeout.StopCheckingTimeout();
            this.ServerTimeout.TimeoutReached -= TimeoutReachedEvent;
            this.ServerTimeout.Dispose();
            this.ServerTimeout = null;

            base.MyDispose();
        }

        protected override void HandleTryAgainClick(object sender, EventArgs e)
        {
            this.Client.MessageReceived -= PlayerStatusMessageReceived;
            // The client stays open and is handed to the preparation layer. Only this layer's
            // handler is removed.
            this.ReplaceLayer((new RacePreparationLayerClient(this.Client, this.GameInfo.Name, null)));
        }

        protected override void HandleNextClick(object sender, EventArgs e)
        {
            this.Client.MessageReceived -= PlayerStatusMessageReceived;
            this.Client.Close();
            ReplaceLayer(new NewJoinLayer());
        }
    }
}

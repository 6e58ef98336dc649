/*
 * Runs the client side of a multiplayer battle: every 200 ms it sends the local player's status to
 * the server. Each player-status list that comes back refreshes the result table and restarts a
 * 4000-unit server timeout. When that timeout fires, the drone is told to land automatically and a
 * spoken warning plays. The layer then leaves through the backspace path once the drone reports it
 * is not flying. All three exits stop listening to the client; backspace and next also close it
 * and open the join layer, while try again hands the open client to the preparation layer.
 */
using System;
using System.Timers;

namespace WelmeZo
{
    public class BattleLayerClient : NewBattleLayer
    {
        private NewClient Client;

        private Timer PlayerStatusTimer;
        private Timeout ServerTimeout;

        public BattleLayerClient(BattleGameInfo gameInfo, NewClient client) : base(gameInfo)
        {
            Client = client;
            Client.MessageReceived += PlayerStatusMessageReceived;

            SetupTimers();

            // Only a valid status list from the server restarts this timeout, in
            // PlayerStatusMessageReceived.
            ServerTimeout = new Timeout(4000);
            ServerTimeout.TimeoutReached += TimeoutReachedEvent;
            ServerTimeout.StartCheckingTimeout();
        }

        private void TimeoutReachedEvent(object sender, EventArgs e)
        {
            GlobalVariables.ControlScreenLayer.joystick.StartAutoLanding();
            Speaker.speak(Localization.Resx.AppResources.ServerTimeout);
            // This polls every 0.1 s instead of leaving at once, so the layer stays until the
            // drone's flying flag reads 0.
            Schedule(ScheduleTimeout, 0.1f);
        }

        private void ScheduleTimeout(float delta)
        {
            if (App.BLEMessage.MwGui.isFlying == 0)
            {
                HandleBackspaceClick(this, null);
            }
        }

        private void SetupTimers()
        {
            PlayerStatusTimer = new System.Timers.Timer();
            PlayerStatusTimer.Interval = 200;
            PlayerStatusTimer.Elapsed += PlayerStatusElapsed;
            PlayerStatusTimer.Start();
        }

        private void PlayerStatusElapsed(object sender, ElapsedEventArgs e)
        {
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so these values are read
            // outside the scene's scheduler.
            PlayerStatus.Update(PlayerAlive, KilledBy, HealthBar.CurrentHealth);
            Client.SendDataToServer(PlayerStatus.ToDataMessage());
        }

        private void PlayerStatusMessageReceived(object sender, MessageReceivedEventArgs e)
        {
            var receivedList = BattlePlayerStatus.DataMessageToRacePlayersStatus(e.MessageReceived);
            // The parse returns null for any message without the "BattlePlayersStatus" prefix, so
            // other traffic does not keep the server counted as alive. An empty list still counts.
            if (receivedList != null)
            {
                ResultTable.Refresh(receivedList);
                ServerTimeout.ResetTimeout();
            }
        }

        protected override void HandleBackspaceClick(object sender, EventArgs e)
        {
            Client.MessageReceived -= PlayerStatusMessageReceived;
            Client.Close();
            ReplaceLayer(new NewJoinLayer());
        }

        protected override void HandleNextClick(object sender, EventArgs e)
        {
            Client.MessageReceived -= PlayerStatusMessageReceived;
            Client.Close();
            ReplaceLayer(new NewJoinLayer());
        }

        protected override void HandleTryAgainClick(object sender, EventArgs e)
        {
            Client.MessageReceived -= PlayerStatusMessageReceived;
            // The client is not closed here because the preparation layer takes it over.
            ReplaceLayer(new BattlePreparationClientLayer(Client, GameInfo.Name, null));
        }

        public override void MyDispose()
        {
            ServerTimeout.StopCheckingTimeout();
            ServerTimeout.TimeoutReached -= TimeoutReachedEvent;
            ServerTimeout.Dispose();
            ServerTimeout = null;

            PlayerStatusTimer.Stop();
            PlayerStatusTimer.Elapsed -= PlayerStatusElapsed;
            PlayerStatusTimer.Dispose();
            PlayerStatusTimer = null;

            base.MyDispose();
        }
    }
}

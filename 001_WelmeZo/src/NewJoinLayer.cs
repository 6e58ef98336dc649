/*
 * Join screen that discovers hosted games on the network and lets the user join one. A NewClient
 * on the communication port sends a fixed message every 100 ms from a timer. Each reply starting
 * with RaceGameAvailable or BattleGameAvailable becomes an AvailableGameInfo built from the sender
 * address and the text after '$'. New games get a join button, and games already listed have their
 * timeout reset. Tapping a button detaches discovery, binds the client to that server and passes
 * the client to the race or battle preparation layer; back closes the client instead.
 */
using System;
using System.Linq;
using CocosSharp;
using Xamarin.Forms;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
    public class NewJoinLayer : CCLayer, IGameLayerInterface
    {
        #region Fields
        Button BackspaceButton;

        CCLabel SearchinForGamesLabel;

        /// <summary>
        /// Created in the constructor, so it exists before the layer is added to a scene.
        /// </summary>
        NewClient Client;

        JoinGameButtonsManager JoinGameManager;

        /// <summary>
        /// The System.Timers.Timer raises Elapsed on a thread-pool thread, so sending runs outside
        /// the game loop.
        /// </summary>
        System.Timers.Timer SendingTimer;


        #endregion Fields

        #region Constructors


        public NewJoinLayer() : base()
        {
            Client = new NewClient(CommunicationConstants.COMMUNICATION_PORT);

        }

        #endregion Constructors

        #region Methods

        protected override void AddedToScene()
        {
            base.AddedToScene();

            AddAssets();
            AddButtons();

            Schedule(ScheduleSearchingGamesLabelUpdate, 0.5f);

            // AutoReset keeps the 100 ms send repeating until PopOut stops the timer.
            SendingTimer = new System.Timers.Timer(100);
            SendingTimer.AutoReset = true;
            SendingTimer.Elapsed += (sender, e) => { Client.SendDataToServer("aoh"); };
            SendingTimer.Start();
        }

        /// <summary>
        /// Number of trailing dots, cycling through 0 to 4.
        /// </summary>
        int counter;
        void ScheduleSearchingGamesLabelUpdate(float delta)
        {
            string title = AppResources.SearchingForGames.ToUpper();
            // For example, counter 3 appends three dots. After 4 the counter wraps to 0, so every
            // fifth update shows the bare title.
            title = title.PadRight(title.Length + counter, '.');
            SearchinForGamesLabel.Text = title;
            counter++;
            counter = counter > 4 ? 0 : counter;
        }

        void AddAssets()
        {
            SearchinForGamesLabel = LabelCreator.CreateLabel(AppResources.SearchingForGames.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 45, CCTextAlignment.Left);
            SearchinForGamesLabel.AnchorPoint = new CCPoint(0, 0.5f);
            // The left anchor, with x set to the centre minus half the initial width, keeps the
            // start of the text fixed while dots are added.
            SearchinForGamesLabel.Position = new CCPoint(VisibleBoundsWorldspace.MidX - (SearchinForGamesLabel.ContentSize.Width / 2), VisibleBoundsWorldspace.MaxY - 60);
            AddChild(SearchinForGamesLabel);
        }

        void AddButtons()
        {
            BackspaceButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon, "images/APKA DATA/BUTTON ICONS/exit");
            BackspaceButton.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 45, VisibleBoundsWorldspace.MaxY - 55);
            AddChild(BackspaceButton);
            BackspaceButton.Click_ended += BackspaceClicked;


            JoinGameManager = new JoinGameButtonsManager();
            JoinGameManager.Position = new CCPoint(VisibleBoundsWorldspace.MinX,VisibleBoundsWorldspace.MidY);
            AddChild(JoinGameManager);

            // Subscribing after the manager exists means every handled reply has a manager to
            // search.
            Client.MessageReceived += BroadcastMessageReceived;
        }

        void CreateJoinRaceButton(AvailableGameInfo gameInfo)
        {
            JoinGameButton button = new JoinGameButton("images/HDGraphic/Icons/game-race", gameInfo);
            button.Scale = 0.5f;
            // Starts at x −500 relative to the manager before RefreshButtons is called.
            button.PositionX = -500;
            button.Click_ended += RaceButtonClicked;
            JoinGameManager.AddJoinButton(button);
            JoinGameManager.RefreshButtons();
        }
        void CreateJoinBattleButton(AvailableGameInfo gameInfo)
        {
            JoinGameButton button = new JoinGameButton("images/HDGraphic/Icons/game-battle", gameInfo);
            button.Scale = 0.5f;
            button.PositionX = -500;
            button.Click_ended += BattleButtonClicked;
            JoinGameManager.AddJoinButton(button);
            JoinGameManager.RefreshButtons();
        }



        void BroadcastMessageReceived(object sender, MessageReceivedEventArgs e)
        {
            string data = e.MessageReceived;
            var senderIP = e.SenderIPAddress;

            // Ordinal comparison matches the prefix exactly, with no culture rules.
            if (data.StartsWith("RaceGameAvailable", StringComparison.Ordinal))
            {
                // The message must contain '$'; the part after the first '$' is the game name. For
                // example, "RaceGameAvailable$Alpha" gives the name "Alpha".
                AvailableGameInfo gameInfo = new AvailableGameInfo(senderIP, data.Split('$')[1], GameType.Race);
                // AvailableGameInfo equality decides duplicates, so repeated broadcasts from the
                // same game reuse one button.
                var button = JoinGameManager.Find(x => x.CurrentGameInfo.Equals(gameInfo));
                if (button == null)
                {
                    // Button creation is deferred through ScheduleOnce so it happens in a
                    // scheduled update rather than inside the message callback.
                    ScheduleOnce(s =>
                    {
                        CreateJoinRaceButton(gameInfo);
                    }, 0.01f);
                }
                else
                {
                    // Keeps an already listed game from timing out.
                    button.ResetTimeout();
                }
            }
            else if (data.StartsWith("BattleGameAvailable", StringComparison.Ordinal))
            {
                AvailableGameInfo gameInfo = new AvailableGameInfo(senderIP, data.Split('$')[1], GameType.AirFight);
                var button = JoinGameManager.Find(x => x.CurrentGameInfo.Equals(gameInfo));
                if (button == null)
                {
                    ScheduleOnce(s =>
                    {
                        CreateJoinBattleButton(gameInfo);
                    }, 0.01f);
                }
                else
                {
                    button.ResetTimeout();
                }
            }



        }
        
        void RaceButtonClicked(object sender, EventArgs args)
        {
            // Discovery is detached before binding so later broadcasts add no buttons. The same
            // client is then passed to the preparation layer.
            var gameInfo = (sender as JoinGameButton).CurrentGameInfo;
            Client.MessageReceived -= BroadcastMessageReceived;
            Client.BindClientToServer(gameInfo.ServerIPAddress);
            ReplaceLayer(new RacePreparationLayerClient(Client, gameInfo.GameName));
        }

        void BattleButtonClicked(object sender, EventArgs e)
        {
            var gameInfo = (sender as JoinGameButton).CurrentGameInfo;
            // Same sequence as the race path, but ending in the battle preparation layer.
            Client.MessageReceived -= BroadcastMessageReceived;
            Client.BindClientToServer(gameInfo.ServerIPAddress);
            ReplaceLayer(new BattlePreparationClientLayer(Client, gameInfo.GameName));
        }

        void HandleJoinGameClick(object sender, EventArgs args)
        {
            var gameInfo = (sender as JoinGameButton).CurrentGameInfo;
            Client.BindClientToServer(gameInfo.ServerIPAddress);
        }


        void BackspaceClicked(object sender, EventArgs e)
        {
            // The client is closed only on back; the join paths keep it open for the next layer.
            CloseClient();
            ReplaceLayer(new CreateJoinLayer());

        }

        public void PopIn()
        {

        }

        public void PopOut()
        {
            // The timer is stopped and released before the layer is removed, so no sends follow
            // PopOut. The null check makes a second PopOut skip this step.
            if (SendingTimer != null) { SendingTimer.Stop(); SendingTimer.Close(); SendingTimer.Dispose(); SendingTimer = null; }
            RemoveFromParent();
            Dispose();
        }

        public void Reset()
        {

        }

        void CloseClient()
        {
            // The handler is detached before closing so no reply reaches this layer afterward.
            Client.MessageReceived -= BroadcastMessageReceived;
            Client.Close();
        }

        void ReplaceLayer(CCLayer newlayer)
        {
            foreach (IGameLayerInterface layer in GlobalVariables.ControlCocosSharpScene.Children.ToList())
            {
                if (layer != newlayer)
                    layer.PopOut();
            }

            // Adds the new layer only if it is not already in the scene, so it is never added
            // twice.
            if (!GlobalVariables.ControlCocosSharpScene.Children.Contains(newlayer))
                GlobalVariables.ControlCocosSharpScene.AddChild(newlayer);
        }

        #endregion Methods
    }
}

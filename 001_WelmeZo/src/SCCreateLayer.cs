/*
 * Host screen where the team creator assigns controls to players. Constructing it starts the
 * shared-control server and its broadcast so clients can find the team. The grid is seeded with
 * the players already connected, and the server's join and leave events then keep it current. The
 * grid's assignment is pushed to the server every half second and once more when play is
 * confirmed, at which point broadcasting stops. Going back stops the server entirely.
 */
using WelmeZo.Localization.Resx;
using CocosSharp;
using Xamarin.Forms;
using System;

namespace WelmeZo
{
    public class SCCreateLayer : BasicLayer
    {
        FancyButton PlayButton;
        SCControlGrid ControlGrid;
       
		public SCCreateLayer()
        {
            SCServer.StartServer();
            SCServer.Server.StartBroadcast();
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            AddBackspaceButton();
            AddInfoButton();

            ControlGrid = new SCControlGrid();
            ControlGrid.Position = new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MaxY - 155);
            // Phones show the grid at 80% scale.
            ControlGrid.Scale = Device.Idiom == TargetIdiom.Phone ? 0.8f : 1;
            AddChild(ControlGrid);

            foreach (var playerInfo in SCServer.Server.ConnectedPlayerList)
            {
                ControlGrid.AddPlayer(playerInfo.Name, playerInfo.ClientIP);
            }

            PlayButton = FancyButton.FancyButtonFactory(FancyButtonType.Wide, FancyButtonVisual.Text, AppResources.Next.ToUpper(), 1);
            PlayButton.Position = new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MinY + 50);
            PlayButton.Click_ended += PlayClicked;
            AddChild(PlayButton);

            AddHeader("ASSIGN CONTROLS");

            SCServer.Server.PlayerAdded += PlayerAdded;
            SCServer.Server.PlayerRemoved += PlayerRemoved;
            // Repeats every 0.5 seconds, so the server keeps sending the assignment while it is
            // being edited.
            Schedule(ScheduleControlSetup, 0.5f);

            // This flag is set while the team is being built and cleared on back.
            GlobalVariables.ControlScreenLayer.SharedControl = true;
        }

        protected override void BackspaceClicked(object sender, EventArgs e)
        {
            GlobalVariables.ControlScreenLayer.SharedControl = false;
            ReplaceLayer(new SCLayer());
            // Stopping the server disposes its timers and socket and clears SCServer.Server.
            SCServer.StopServer();
        }

        protected override void InfoClicked(object sender, EventArgs e)
        {
            AddChild(new BasicInfoLayer("Control assignment", "Assign controls to your team members.\nEvery team member must have at least one control assigned."), 1000);
        }

        void PlayerAdded(object sender, SCPlayerInfoEventArgs e)
        {
            // The event is raised from the server's receive handler. The grid change is therefore
            // deferred to a scheduled callback rather than touching the node tree there.
            ScheduleOnce((delta) => { ControlGrid.AddPlayer(e.Name, e.ClientIP); }, 0.01f);
        }
        void PlayerRemoved(object sender, SCPlayerInfoEventArgs e)
        {
            ScheduleOnce((delta) => { ControlGrid.RemovePlayer(e.ClientIP); }, 0.01f);
        }

        void PlayClicked(object sender, EventArgs e)
        {
            // Both checks must pass before anything is committed. Each failure speaks a message,
            // shows the same text and stays on this screen.
            if (!ControlGrid.EnoughPlayers)
            {
                Speaker.speak("You need at least two players");
                MessageIndicator.GenerateMessageIndicator("You need at least two players", 1.0f);
                return;
            }

            if (!ControlGrid.EveryPlayerHasControl)
            {
                Speaker.speak("Each player must have at least one control");
                MessageIndicator.GenerateMessageIndicator("Each player must have at least one control", 1.0f);
                return;
            }

            // The last assignment is committed, then broadcasting stops so no new players find the
            // team.
            SCServer.Server.ControlTypeList = ControlGrid.ServerControlInfo;
            SCServer.Server.PlayerControlList = ControlGrid.ControlInfo;
            SCServer.Server.StopBroadcast();
            ReplaceLayer(new CreateJoinLayer());
        }

        protected override void NormalDispose()
        {
            // Unhooks from the server so it no longer calls back into this disposed layer.
            SCServer.Server.PlayerAdded -= PlayerAdded;
            SCServer.Server.PlayerRemoved -= PlayerRemoved;
        }

        void ScheduleControlSetup(float delta)
        {
            SCServer.Server.ControlTypeList = ControlGrid.ServerControlInfo;
            SCServer.Server.PlayerControlList = ControlGrid.ControlInfo;
        }
    }
}

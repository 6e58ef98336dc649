/*
 * Join screen. Constructing it starts the client singleton, the button manager lists the servers
 * it finds and opens the chosen one through ReplaceLayer, and back stops the client.
 */
using System;
using CocosSharp;

namespace WelmeZo
{
    public class SCSearchLayer : BasicLayer
    {
		SCJoinButtonManager JoinManager;

		public SCSearchLayer()
		{
			SCClient.StartClient();
		}

		protected override void AddedToScene()
		{
			base.AddedToScene();

			BackspaceButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon, "images/APKA DATA/BUTTON ICONS/exit", 1);
			BackspaceButton.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 45, VisibleBoundsWorldspace.MaxY - 55);
			BackspaceButton.Click_ended += BackspaceClicked;
			AddChild(BackspaceButton);

			AddBackspaceButton();
			AddHeader("CHOOSE PLAYER");

			JoinManager = new SCJoinButtonManager(ReplaceLayer);
			JoinManager.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 150, VisibleBoundsWorldspace.MidY);
			AddChild(JoinManager);
		}

		protected override void BackspaceClicked(object sender, EventArgs e)
		{
			SCClient.StopClient();
			ReplaceLayer(new SCLayer());
		}

		protected override void NormalDispose()
		{
			// Stops the manager's one-second redraw schedule.
			JoinManager.Dispose();
		}
	}
}

/*
 * Shows one join button for each server the client has heard, rebuilding all of them every second
 * from SCClient.Client and placing them 200 units apart. Clicking a button binds the client,
 * starts its announcements and passes a new control layer to the supplied action.
 */
using CocosSharp;
using System;
using System.Collections.Generic;

namespace WelmeZo
{
	public class SCJoinButtonManager : CCNode
	{
		Action<CCLayer> ClickAction;
		List<SCJoinButton> ActiveServers = new List<SCJoinButton>();

		public SCJoinButtonManager(Action<CCLayer> clickAction)
		{
			ClickAction = clickAction;
			Schedule(ScheduleButtonRedraw, 1.0f);
		}

		void ScheduleButtonRedraw(float delta)
		{
			foreach (var button in ActiveServers)
			{
				button.RemoveFromParent(true);
				button.Dispose();
			}
			ActiveServers.Clear();

			var items = SCClient.Client.AvailableControlServers;
			for (int i = 0; i < items.Count; i++)
			{
				var playerButton = new SCJoinButton(items[i].Name, items[i].ServerIP, items[i].PlayerCount, "images/APKA DATA/BUTTON ICONS/shared_control_icon.png");
				playerButton.Position = new CCPoint(200 * i, 0);
				playerButton.Click_ended += Clicked;
				AddChild(playerButton);

				ActiveServers.Add(playerButton);
			}
		}

		void Clicked(object sender, EventArgs e)
		{
			var button = (SCJoinButton)sender;
			// The host counts itself in this number, so a team whose count is five or more ignores
			// the click.
			if (button.PlayerCount < 5)
			{
				SCClient.Client.BindToServer(button.ServerIP);
				SCClient.Client.StartServerMessage();
				ClickAction?.Invoke(new SCClientControlLayer(button.ServerName));
			}
		}

		public void Dispose()
		{
			Unschedule(ScheduleButtonRedraw);
		    ActiveServers.Clear();
			base.Dispose();
		}
	}
}

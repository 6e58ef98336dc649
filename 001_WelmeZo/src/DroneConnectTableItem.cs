/*
 * Builds one row of a drone connection list, with a drone icon, the name, a signal meter and a
 * Connect button spread horizontally around the content center. The constructor only stores data
 * and makes the button; the sprites and labels appear when the node enters the scene. The first
 * row also gets a top separator and column headers.
 */
using System;
using CocosSharp;
using WelmeZo.Localization.Resx;


namespace WelmeZo
{
	public class DroneConnectTableItem : CCNode
	{
		CCSprite DroneSprite;
		CCLabel DroneNameLabel;
		CCSprite SignalInactiveSprite;
		CCSprite SignalActiveSprite;
		CCDrawNode LineDrawNode;
		bool FirstItem;

		string DroneName;
		int SignalStregth;
        public Button ConnectButton { get; private set; } 

		public DroneConnectTableItem(string droneName, int signalStrength,bool firstItem=false)
		{
            // A null or empty name is shown as "Unknown".
            if(!string.IsNullOrEmpty(droneName))
                DroneName = droneName;
            else
                DroneName = "Unknown";
			FirstItem = firstItem;
			// Clamped to 1..5 because it picks a signal image by number: 7 loads signal5.png and 0
			// loads signal1.png.
			SignalStregth = Helpers.Clamp(signalStrength,1,5);
            ConnectButton = FancyButton.FancyButtonFactory(FancyButtonType.Wide, FancyButtonVisual.Text, AppResources.Connect.ToUpper());
		}

		protected override void AddedToScene()
		{
			base.AddedToScene();
			// Must run before AddAssets, which reads ConnectButton.PositionX to end the separator
			// line.
			AddButtons();
			AddAssets();
		}

		void AddAssets() 
		{
			DroneSprite = new CCSprite("images/HDGraphic/drone-icon.png");
			DroneSprite.PositionY = ContentSize.Center.Y;
			DroneSprite.PositionX = ContentSize.Center.X - 600;
			AddChild(DroneSprite);

			DroneNameLabel = LabelCreator.CreateLabel(DroneName, "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Center);

			DroneNameLabel.PositionY = ContentSize.Center.Y;
			DroneNameLabel.PositionX = ContentSize.Center.X - 300;
			AddChild(DroneNameLabel);

			// The empty meter sits under the filled one at the same position and scale, so the
			// filled bars overlay it.
			SignalInactiveSprite = new CCSprite("images/APKA DATA/FREE FLIGHT/signal-empty.png");
			SignalInactiveSprite.PositionY = ContentSize.Center.Y;
			SignalInactiveSprite.PositionX = ContentSize.Center.X + 200;
			SignalInactiveSprite.Scale = 2;
			AddChild(SignalInactiveSprite);


			SignalActiveSprite = new CCSprite("images/APKA DATA/FREE FLIGHT/signal" + SignalStregth + ".png");
			SignalActiveSprite.PositionY = ContentSize.Center.Y;
			SignalActiveSprite.PositionX = ContentSize.Center.X + 200;
			SignalActiveSprite.Scale = 2;
			AddChild(SignalActiveSprite);

			LineDrawNode = new CCDrawNode();
			AddChild(LineDrawNode);

			float lineStartX = DroneSprite.PositionX - DroneSprite.ContentSize.Width / 2;
			float lineEndX = ConnectButton.PositionX + ConnectButton.ContentSize.Width / 2;
			// Placed 30 units below half the drone icon's height, measured from the node's origin
			// rather than from ContentSize.Center.Y.
			float lineY = -DroneSprite.ContentSize.Height / 2 - 30;
			LineDrawNode.DrawLine(new CCPoint(lineStartX, lineY), new CCPoint(lineEndX,lineY),
				.5f, new CCColor4B(65, 66, 71, 255));


			if (FirstItem)
			{
				// Mirrors the bottom line across y = 0 to close the top of the first row; the
				// headers sit 35 units above it, aligned with the icon and the meter.
				LineDrawNode.DrawLine(new CCPoint(lineStartX, -lineY), new CCPoint(lineEndX, -lineY), .5f, new CCColor4B(65, 66, 71, 255));

				var DroneLabel = LabelCreator.CreateLabel(AppResources.Drone.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Center);
				DroneLabel.Color = new CCColor3B(167, 165, 166);
				DroneLabel.PositionX = DroneSprite.PositionX;
				DroneLabel.PositionY = -lineY + 35;
				AddChild(DroneLabel);

				var SignalLabel = LabelCreator.CreateLabel(AppResources.Signal.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Center);
				SignalLabel.Color = new CCColor3B(167, 165, 166);
				SignalLabel.PositionX = SignalActiveSprite.PositionX;
				SignalLabel.PositionY = -lineY + 35;
				AddChild(SignalLabel);
			}

		}


		void AddButtons() 
		{
			ConnectButton.PositionY = ContentSize.Center.Y;
			ConnectButton.PositionX = ContentSize.Center.X + 500;
			AddChild(ConnectButton);
		}
	}
}

/*
 * Button for one shared-control server, holding its name, address and player count. When shown, it
 * places the name above the sprite and the count below it as "n / 5". Refresh updates both the
 * stored count and that label.
 */
using CocosSharp;

using System.Net;

namespace WelmeZo
{
    public class SCJoinButton : Button
    {
        public string ServerName { get; private set; }

        public IPAddress ServerIP { get; private set; }

        public int PlayerCount { get; private set; }

        CCLabel NameLabel;

        CCLabel PlayerCountLabel;

        public SCJoinButton(string serverName, IPAddress serverIP, int playerCount, string sprite)
            : base(sprite)
        {
            ServerName = serverName;
            ServerIP = serverIP;
            PlayerCount = playerCount;
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            NameLabel = LabelCreator.CreateLabel(ServerName, "fonts/Montserrat-SemiBold.ttf", 30, CCTextAlignment.Center);
            NameLabel.Position = new CCPoint(ContentSize.Center.X, ContentSize.Height + 20);
            AddChild(NameLabel);

            PlayerCountLabel = LabelCreator.CreateLabel(PlayerCount + " / 5", "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Center);
            PlayerCountLabel.Position = new CCPoint(ContentSize.Center.X, -20);
            AddChild(PlayerCountLabel);
        }

        /// <summary>
        /// The count label is created in AddedToScene, so this must be called after the button is
        /// in a scene.
        /// </summary>
        public void Refresh(int count)
        {
            PlayerCount = count;
            PlayerCountLabel.Text = PlayerCount + " / 5";
        }
    }
}

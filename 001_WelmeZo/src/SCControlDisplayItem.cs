/*
 * Framed control icon with a caption underneath. The icon and label are built in the constructor,
 * so Active works at once, and they are attached when the item joins a scene.
 */
using CocosSharp;

namespace WelmeZo
{
    public class SCControlDisplayItem : CCSprite
    {
        CCSprite IconSprite;

        CCLabel Label;

        /// <summary>
        /// Write-only. True tints frame, icon and label with the current player's colour and shows
        /// the item. False resets them to white and hides it.
        /// </summary>
        public bool Active
        {
            set 
            {
                var color = value ? GlobalVariables.CurrentPlayer.GetColor() : CCColor3B.White;

                Color = color;
                IconSprite.Color = color;
                Label.Color = color;

                Visible = value;
            }
        }

        public SCControlDisplayItem(string icon, string text) 
            : base("SHARED CONTROL/icon_control_frame.png")
        {
            IconSprite = new CCSprite(icon);
            Label = LabelCreator.CreateLabel(text, "fonts/Montserrat-SemiBold.ttf", 30, CCTextAlignment.Center);
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            IconSprite.Scale = 0.9f;
            IconSprite.Position = ContentSize.Center;
            AddChild(IconSprite);

            Label.Position = new CCPoint(ContentSize.Center.X, -10);
            AddChild(Label);
        }
    }
}

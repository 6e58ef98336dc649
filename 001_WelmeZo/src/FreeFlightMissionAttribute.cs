/*
 * Shows an icon sprite tinted in the current player's colour, with a text label to its right that
 * is built only once the node joins a scene.
 */
using CocosSharp;

namespace WelmeZo
{
    public class FreeFlightMissionAttribute : CCSprite
    {
        CCLabel TextLabel;

        string Text;
        float FontSize;

        public FreeFlightMissionAttribute(string file, string text, float fontSize = 15) : base(file)
        {
            Text = text;
            FontSize = fontSize;
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            Color = GlobalVariables.CurrentPlayer.GetColor();

            TextLabel = LabelCreator.CreateLabel(Text, "fonts/Montserrat-SemiBold.ttf", FontSize, CCTextAlignment.Left);
            TextLabel.AnchorPoint = new CCPoint(0, 0.5f);
            // The label's left edge sits 10 units past the icon's right edge, centred on the
            // icon's height.
            TextLabel.Position = new CCPoint(ContentSize.Width + 10, ContentSize.Center.Y);
            AddChild(TextLabel);
        }
    }
}

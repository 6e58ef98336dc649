/*
 * The background sprite sets the node's size, and both sprites sit at its centre with the bar
 * drawn above it; Percentage reads and writes straight through to the progress timer.
 */
using CocosSharp;

namespace WelmeZo
{
    // A horizontal progress bar in the player's colour over its background, filled to Percentage (0..100).
    public class PercentageProgressBar : CCNode
    {
        public CCProgressTimer ProgressBar { get; private set; }

        public float Percentage
        {
            get { return ProgressBar.Percentage; }
            set { ProgressBar.Percentage = value; }
        }

        public PercentageProgressBar(string barImage, string backgroundImage)
        {
            var background = new CCSprite(backgroundImage);
            ContentSize = background.ContentSize;
            AnchorPoint = new CCPoint(0.5f, 0.5f);
            background.Position = ContentSize.Center;
            AddChild(background, 0);

            ProgressBar = new CCProgressTimer(barImage);
            ProgressBar.Type = CCProgressTimerType.Bar;
            // A midpoint at the left edge, with change only along x, fills the bar from left to
            // right.
            ProgressBar.Midpoint = new CCPoint(0, 0);
            ProgressBar.BarChangeRate = new CCPoint(1, 0);
            ProgressBar.Position = ContentSize.Center;
            // Without a current player the bar keeps its image's own colour.
            if (GlobalVariables.CurrentPlayer != null)
                ProgressBar.Color = GlobalVariables.CurrentPlayer.GetColor();
            AddChild(ProgressBar, 1);
        }
    }
}

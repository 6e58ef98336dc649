/*
 * Draws an icon with a horizontal progress bar to its right, used for the stat rows on enemy
 * cards. The bar is a CCProgressTimer laid over a background sprite and tinted with the current
 * player's colour. Percentage forwards straight to that timer.
 */
using System;
using CocosSharp;

namespace WelmeZo
{
    public class ARProgressBar : CCSprite
    {
        CCSprite ProgressBarBackground;
        CCProgressTimer ProgressBar;

        /// <summary>
        /// The timer exists only after AddedToScene has run, so Percentage must not be read or set
        /// before the bar is in a scene.
        /// </summary>
        public float Percentage
        {
            set 
            {

                ProgressBar.Percentage = value;
            }
            get 
            { 
                return ProgressBar.Percentage; 
            }

        }
        public ARProgressBar(string file) : base(file)
        {
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            ProgressBarBackground = new CCSprite("images/APKA DATA/ENEMIES/statusbar_background.png");
            ProgressBarBackground.AnchorPoint = new CCPoint(0, 0.5f);
            // Starts 50 units left of the icon's right edge and is vertically centred, in the
            // icon's local space.
            ProgressBarBackground.Position = new CCPoint(ContentSize.Width-50, ContentSize.Height/2);
            AddChild(ProgressBarBackground);

            ProgressBar = new CCProgressTimer("images/APKA DATA/ENEMIES/statusbar_full.png");
            ProgressBar.AnchorPoint = new CCPoint(0, 0.5f);
            ProgressBar.Position = ProgressBarBackground.Position;
            ProgressBar.Type = CCProgressTimerType.Bar;
            // A midpoint of (0,0) with a change rate of (1,0) makes the fill grow from the left
            // edge along x only.
            ProgressBar.Midpoint = new CCPoint(0, 0);
            ProgressBar.BarChangeRate = new CCPoint(1, 0);
            ProgressBar.Color = GlobalVariables.CurrentPlayer.GetColor();
            AddChild(ProgressBar);
        }
    }
}

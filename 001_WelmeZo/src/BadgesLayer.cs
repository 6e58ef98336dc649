/*
 * Full-screen badges layer that pauses the node it is added to while it is shown. The constructor
 * only stores options; AddedToScene pauses the parent and builds the background, exit button,
 * title and colored outline. Pressing exit resumes the parent, removes the layer and disposes it.
 * With clickToRemove the layer is drawn at a fifth of its size.
 */
namespace WelmeZo
{
    using System;
    using CocosSharp;
    using WelmeZo.Localization.Resx;

    public class BadgesLayer : CCLayer
    {
        private CCSprite BackgroundSprite;
        private bool ClickToRemove;
        private int ToHighLight;
        private CCEventListenerTouchOneByOne TouchListener;

        public BadgesLayer(bool clickToRemove = false, int toHighLight = -1)
        {
            this.ClickToRemove = clickToRemove;
            this.ToHighLight = toHighLight;
            if (clickToRemove)
            {
                this.Scale = 0.2f;
            }
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            // Stops the parent's scheduled work and actions until CloseLayer resumes them, so the
            // parent must remain in place until the layer closes.
            this.Parent.Pause();

            this.AddAssets();
            this.AddBadges();
        }

        private void AddAssets()
        {
            this.BackgroundSprite = new CCSprite("Background/background1.jpg");
            this.BackgroundSprite.Position = this.VisibleBoundsWorldspace.Center;
            if(GlobalVariables.ScreenResolution == Resolution.Res16x10 || GlobalVariables.ScreenResolution == Resolution.Res19_5x9)
            {
                // On the two listed resolutions the background is enlarged by 11%.
                BackgroundSprite.Scale = 1.11f;
            }
            AddChild(this.BackgroundSprite);

            FancyButton exitButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon, visualValue: "images/APKA DATA/BUTTON ICONS/exit");
            exitButton.Position = new CCPoint(this.VisibleBoundsWorldspace.MinX + 45, this.VisibleBoundsWorldspace.MaxY - 55);
            AddChild(exitButton);

            exitButton.Click_ended += (object s, EventArgs ee) => this.CloseLayer();

            // The settings button is added only when TouchListener is set; its click opens a
            // SettingsLayer at z-order 1000, above this layer's other children.
            if (this.TouchListener != null)
            {
                FancyButton settingsButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon, visualValue: "images/APKA DATA/BUTTON ICONS/settings.png");
                settingsButton.Position = new CCPoint(this.VisibleBoundsWorldspace.MaxX - 45, this.VisibleBoundsWorldspace.MaxY - 50);
                settingsButton.Click_ended += (object s, EventArgs ee) => this.AddChild(new SettingsLayer(true), 1000);

                AddChild(settingsButton);
            }

            CCLabel label = LabelCreator.CreateLabel(WelmeZo.Localization.Resx.AppResources.Badges.ToUpper());
            label.Position = new CCPoint(this.VisibleBoundsWorldspace.Center.X, this.VisibleBoundsWorldspace.MaxY - 50);
            AddChild(label);

            PlayerColorSprite stroke = new PlayerColorSprite("outline.png");
            stroke.Position = VisibleBoundsWorldspace.Center;
            // At z-order 100 the outline draws over the children added at the default order.
            this.AddChild(stroke, 100);

        }

        private void AddBadges()
        {
        }

        private void CloseLayer()
        {
            // Resume must come before RemoveFromParent, because after removal Parent no longer
            // points at the paused node.
            this.Parent.Resume();
            this.RemoveFromParent(true);
            this.Dispose();
        }
    }
}

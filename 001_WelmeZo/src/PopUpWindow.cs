/*
 * Modal result table that dims the screen, pauses the layer it is added to, and offers Try again
 * and Next buttons. Its widgets are built only the first time it joins a scene. Each button first
 * resumes the parent, then either resets the game layer or swaps the scene's layers through
 * ReplaceLayer.
 */
using CocosSharp;
using System;
using System.Linq;

namespace WelmeZo
{
    public class PopUpWindow : CCLayer
    {
        private CCLabel TextLabel;
        private CCLabel ScoreLabel;
        private CCSprite TableSprite;

        private CCLayer NextLayer;
        private CCLayer ExitLayer;
        private bool AlreadyAdded;

        public Button NextButton { get; private set; }

        public Button TryAgainButton { get; private set; }

        public Button BackspaceButton { get; private set; }

        private CCDrawNode BackgroundDrawNode;

        public PopUpWindow(CCLayer next, CCLayer exit = null)
        {
            NextLayer = next;
            AlreadyAdded = false;

            ExitLayer = exit;
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            // AlreadyAdded stops the widgets being built twice when the same window is added
            // again, while the parent is paused on every addition.
            if (!AlreadyAdded)
            {
                AddAssets();
                AddButtons();
            }
            AlreadyAdded = true;
            Parent.Pause();
            Parent.PauseListeners(true);
        }

        private void AddAssets()
        {
            BackgroundDrawNode = new CCDrawNode();
            this.AddChild(BackgroundDrawNode);
            // The dimming rectangle reaches 100 points past each edge of the visible area,
            // covering the whole view at alpha 150.
            CCRect rect = new CCRect(VisibleBoundsWorldspace.MinX - 100, VisibleBoundsWorldspace.MinY - 100, VisibleBoundsWorldspace.Size.Width + 200, VisibleBoundsWorldspace.Size.Height + 200);
            BackgroundDrawNode.DrawRect(rect, new CCColor4B(0, 0, 0, 150));

            TableSprite = new CCSprite("images/HDGraphic/Table/scoreTable");
            TableSprite.Position = Parent.VisibleBoundsWorldspace.Center;
            this.AddChild(TableSprite);

            TextLabel = LabelCreator.CreateLabel("", "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Center);
            TextLabel.Position = new CCPoint(TableSprite.ContentSize.Width / 2, (TableSprite.ContentSize.Height / 2) + 50);
            TextLabel.Scale = 2;
            // Labels are children of the table and placed in its local coordinates; their scale of
            // 2 offsets the table's 0.5, so text shows at its created size.
            TableSprite.AddChild(TextLabel);

            ScoreLabel = LabelCreator.CreateLabel("", "fonts/Montserrat-SemiBold.ttf", 45, CCTextAlignment.Center);
            ScoreLabel.Position = new CCPoint(TableSprite.ContentSize.Width / 2, (TableSprite.ContentSize.Height / 2) - 75);
            ScoreLabel.Scale = 2;
            TableSprite.AddChild(ScoreLabel);
            TableSprite.Scale = 0.5f;
        }

        private void AddButtons()
        {
            TryAgainButton = new Button("images/HDGraphic/Table/TryAgainButton");
            TryAgainButton.Position = new CCPoint(210, 70);
            TableSprite.AddChild(TryAgainButton);
            // HandleParentResume is attached ahead of each button's own handler, which removes the
            // window; after removal, Parent no longer reaches the paused layer.
            TryAgainButton.Click_ended += HandleParentResume;
            TryAgainButton.Click_ended += HandleTryAgainButton;
            NextButton = new Button("images/HDGraphic/Table/nextbutton");
            // Next sits to the right of Try again with a 5-point gap, in the table's local
            // coordinates.
            NextButton.Position = new CCPoint(210 + TryAgainButton.ScaledContentSize.Width + 5, 70);
            TableSprite.AddChild(NextButton);
            NextButton.Click_ended += HandleParentResume;
            NextButton.Click_ended += HandleNextButton;

            if (ExitLayer != null)
            {
                BackspaceButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon, "images/APKA DATA/BUTTON ICONS/exit", 1.0f);
                BackspaceButton.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 45, VisibleBoundsWorldspace.MaxY - 55);
                AddChild(BackspaceButton);
                BackspaceButton.Click_ended += HandleBackspaceClick;
            }
        }

        #region logic

        /// <summary>
        /// Sets the text of lowerLabel, which is used to update
        /// </summary>
        /// <param name="newText"></param>
        public void SetText(String newText)
        {
            // TextLabel exists only after the first AddedToScene, so before that SetText does
            // nothing. SetScore has no such check and needs the window added first.
            if (TextLabel != null)
            {
                TextLabel.Text = newText.ToUpper();
            }
        }

        public void SetScore(String newText)
        {
            ScoreLabel.Text = newText;
        }

        public void HandleTryAgainButton(object sender, EventArgs args)
        {
            if (Parent is IGameLayerInterface)
            {
                (Parent as IGameLayerInterface).Reset();
            }
            GlobalVariables.AudioEngine.StopPlayingSounds();

            this.RemoveFromParent();
        }

        public void HandleNextButton(object sender, EventArgs args)
        {
            this.RemoveFromParent();

            ReplaceLayer(ExitLayer);

            GlobalVariables.AudioEngine.StopPlayingSounds();
        }

        public void HandleBackspaceClick(Object sender, EventArgs args)
        {
        }

        private void HandleParentResume(object sender, EventArgs args)
        {
            Parent.Resume();
            Parent.ResumeListeners(true);
        }

        private void ReplaceLayer(CCLayer new_layer)
        {
            // Iterates a copy because PopOut may take the layer out of the scene. The typed loop
            // variable casts each child, so every child of the scene must implement
            // IGameLayerInterface.
            foreach (IGameLayerInterface layer in GlobalVariables.ControlCocosSharpScene.Children.ToList())
            {
                if (layer != new_layer)
                {
                    layer.PopOut();
                }
            }

            // new_layer is added at z-order 0 only when it is not already a child, so a kept layer
            // is not added twice.
            if (!GlobalVariables.ControlCocosSharpScene.Children.Contains(new_layer))
            {
                GlobalVariables.ControlCocosSharpScene.AddChild(new_layer, 0);
            }

        }

        #endregion
    }
}

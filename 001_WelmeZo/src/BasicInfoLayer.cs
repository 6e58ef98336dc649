/*
 * Shows a modal text panel on top of its parent layer. When added, it draws a moving background, a
 * header and a left-aligned label, then pauses the parent and the parent's listeners. The layer
 * underneath stops updating and taking input until the back button resumes both and pops this
 * panel.
 */
using System;

using CocosSharp;

namespace WelmeZo
{
    public class BasicInfoLayer : BasicLayer
    {
        string HeaderText;

        string InfoText;

        CCLabel TextLabel;

        public BasicInfoLayer(string headerText, string infoText)
        {
            HeaderText = headerText;
            InfoText = infoText;
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            var backgournd = new MovingBackground();
            backgournd.Position = VisibleBoundsWorldspace.Center;
            AddChild(backgournd);

            AddBackspaceButton();
            AddHeader(HeaderText);

            TextLabel = LabelCreator.CreateLabel(InfoText, "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Left);
            TextLabel.Position = VisibleBoundsWorldspace.Center;
            AddChild(TextLabel);

            Parent.Pause();
            Parent.PauseListeners(true);
        }

        protected override void BackspaceClicked(object sender, EventArgs e)
        {
            // Resume undoes the pause from AddedToScene. Without it, the parent layer stays frozen
            // after this panel pops out.
            Parent.Resume();
            Parent.ResumeListeners(true);

            PopOut();
        }
    }
}

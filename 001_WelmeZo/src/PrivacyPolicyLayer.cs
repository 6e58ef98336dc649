/*
 * Modal privacy-policy prompt that pauses the parent layer and its listeners while it is shown. It
 * displays a description and two buttons. The policy button opens the external page through
 * Xamarin.Forms and leaves the prompt open. Accepting records the choice on the current player,
 * saves it, resumes the parent and pops the layer. This is the only way out.
 */
using System;

using Xamarin.Forms;

using CocosSharp;

namespace WelmeZo
{
    public class PrivacyPolicyLayer : BasicLayer
    {
        CCLabel DescriptionLabel;
      
        FancyButton PolicyButton;

        FancyButton AcceptButton;

        public PrivacyPolicyLayer()
        {
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            var backgournd = new MovingBackground();
            backgournd.Position = VisibleBoundsWorldspace.Center;
            AddChild(backgournd);

            AddHeader("PRIVACY POLICY");

            Parent.Pause();
            Parent.PauseListeners(true);

            DescriptionLabel = LabelCreator.CreateLabel("Welcome to Drone n Base. By using our app you agree with our privacy policy.", "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Center);
            DescriptionLabel.Position = VisibleBoundsWorldspace.Center;
            AddChild(DescriptionLabel);

            PolicyButton = FancyButton.FancyButtonFactory(FancyButtonType.Wide, FancyButtonVisual.Text, "PRIVACY POLICY");
            // The two wide buttons sit side by side, 150 units either side of centre and 100 above
            // the bottom edge.
            PolicyButton.Position = new CCPoint(VisibleBoundsWorldspace.MidX - 150, VisibleBoundsWorldspace.MinY + 100);
            PolicyButton.Click_ended += PolicyClicked;
            AddChild(PolicyButton);

            AcceptButton = FancyButton.FancyButtonFactory(FancyButtonType.Wide, FancyButtonVisual.Text, "ACCEPT");
            AcceptButton.Position = new CCPoint(VisibleBoundsWorldspace.MidX + 150, VisibleBoundsWorldspace.MinY + 100);
            AcceptButton.Click_ended += AcceptClicked;
            AddChild(AcceptButton);
        }

        void PolicyClicked(object sender, EventArgs e)
        {
            Device.OpenUri(new Uri("http://www.app-vendor.example/privacy-policy.html"));
        }

        void AcceptClicked(object sender, EventArgs e)
        {
            // The flag is set and written with Data.Write before the parent resumes, so the
            // acceptance is saved by the time the prompt closes.
            GlobalVariables.CurrentPlayer.PrivacyAccepted = true;
            Data.Write();

            Parent.Resume();
            Parent.ResumeListeners(true);

            PopOut();
        }
    }
}

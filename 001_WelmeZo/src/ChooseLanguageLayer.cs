/*
 * Modal language picker. When added, it pauses its parent node and that node's listeners, then
 * shows a moving background, a title, one button each for English, German and Hungarian, and an
 * exit icon. A language button sets the thread culture through Language.CurrentLanguage, stores
 * the same choice on GlobalVariables.CurrentPlayer and then closes the picker. The exit button
 * closes it without changing anything. Closing resumes the parent, detaches the layer and disposes
 * it.
 */
using System;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
    public class ChooseLanguageLayer : CCLayer, IGameLayerInterface
    {
        CCLabel TextLabel;


        public ChooseLanguageLayer()
        {
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            // Requires a parent, since Parent is dereferenced here; only that one node is paused,
            // not its siblings.
            Parent.Pause();
            Parent.PauseListeners(true);

            MovingBackground moving = new MovingBackground();
            moving.Position = VisibleBoundsWorldspace.Center;
            AddChild(moving);


            TextLabel = LabelCreator.CreateLabel(AppResources.ChooseLanguage.ToUpper(), "Montserrat", 45, CCTextAlignment.Center);
            TextLabel.Position = new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MaxY - 50);
            AddChild(TextLabel);

            // Buttons step down 100 units each from MaxY - 200; their captions are fixed strings,
            // so they read the same in every language.
            var english = FancyButton.FancyButtonFactory(FancyButtonType.Wide, FancyButtonVisual.Text, "ENGLISH");
            english.Position = new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MaxY - 200);
            english.Click_ended += (sender, e) =>
            {
                Language.CurrentLanguage = SupportedLanguages.English;
                GlobalVariables.CurrentPlayer.CurrentLanguage = SupportedLanguages.English;
                PopOut();
            };
            AddChild(english);

            var german = FancyButton.FancyButtonFactory(FancyButtonType.Wide, FancyButtonVisual.Text, "DEUTSCH");
            german.Position = new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MaxY - 300);
            german.Click_ended += (sender, e) =>
            {
                Language.CurrentLanguage = SupportedLanguages.German;
                GlobalVariables.CurrentPlayer.CurrentLanguage = SupportedLanguages.German;
                PopOut();
            };
            AddChild(german);

            var hungarian = FancyButton.FancyButtonFactory(FancyButtonType.Wide, FancyButtonVisual.Text, "MAGYAR");
            hungarian.Position = new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MaxY - 400);
            hungarian.Click_ended += (sender, e) =>
            {
                Language.CurrentLanguage = SupportedLanguages.Hungarian;
                GlobalVariables.CurrentPlayer.CurrentLanguage = SupportedLanguages.Hungarian;
                PopOut();
            };
            AddChild(hungarian);

            // Closes without touching the culture or the player's stored language.
            var back = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon, "images/APKA DATA/BUTTON ICONS/exit");
            back.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 45, VisibleBoundsWorldspace.MaxY - 55);
            back.Click_ended += (sender, e) =>
            {
                PopOut();
            };
            AddChild(back);
        }

        public void PopIn()
        {
        }

        /// <summary>
        /// The parent is resumed before RemoveFromParent detaches the layer; the instance is
        /// disposed afterwards and cannot be reused.
        /// </summary>
        public void PopOut()
        {
            Parent.Resume();
            Parent.ResumeListeners(true);
            RemoveFromParent();
            Dispose();
        }

        public void Reset()
        {
        }
    }
}

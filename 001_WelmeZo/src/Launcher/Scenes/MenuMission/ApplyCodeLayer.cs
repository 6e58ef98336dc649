/*
 * Modal overlay for entering a code. On entry it pauses its parent, dims the screen with a
 * translucent black rectangle, and shows a close button, a text field and an OK button. OK
 * compares the lower-cased text against a few fixed codes. A match can grant currency, unlock
 * every level in three level lists, or unlock shared control, and can enable matching buttons on
 * an IntroLayer two levels up. Whatever the outcome, the player data is written and the layer
 * removes itself, resuming the parent.
 */
using System;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
    public class ApplyCodeLayer : CCLayer, IGameLayerInterface
    {
        #region Private fields

        private Button BackspaceButton;

        private CCDrawNode BackgroundDrawNode;

        private KeyboardTextField TextField;

        private Button OkButton;

        #endregion

        protected override void AddedToScene()
        {
            base.AddedToScene();
            // Pausing the parent stops its scheduled updates and actions while the overlay is up.
            // Both exit paths call Parent.Resume to undo this.
            this.Parent.Pause();
            AddAssets();
        }

        void AddAssets()
        {
            #region MAIN background

            BackgroundDrawNode = new CCDrawNode();

            // The rectangle covers from the origin to the visible top-right corner. Alpha 200 of
            // 255 leaves the parent faintly visible underneath.
            CCRect rect = new CCRect(0, 0, VisibleBoundsWorldspace.MaxX, VisibleBoundsWorldspace.MaxY);
            BackgroundDrawNode.DrawRect(rect, new CCColor4B(0, 0, 0, 200));

            AddChild(BackgroundDrawNode, 0);

            #endregion

            #region Buttons

            BackspaceButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle,
                                                             FancyButtonVisual.Icon,
                                                             "images/APKA DATA/BUTTON ICONS/exit");
            BackspaceButton.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 45, VisibleBoundsWorldspace.MaxY - 55);
            AddChild(BackspaceButton, 0);
            BackspaceButton.Click_ended += HandleBackspaceClick;

            #endregion

            #region Texts

            TextField = new KeyboardTextField("", "fonts/Montserrat-SemiBold.ttf", 20, 100);
            TextField.Color = CCColor3B.White;
            TextField.PlaceHolderText = AppResources.Code;
            TextField.Position = new CCPoint(VisibleBoundsWorldspace.MidX - 100, VisibleBoundsWorldspace.MidY + 250);
            AddChild(TextField, 0);

            #endregion

            OkButton = FancyButton.FancyButtonFactory(FancyButtonType.Wide,
                                                      FancyButtonVisual.Text,
                                                      AppResources.Ok.ToUpper());
            OkButton.Position = new CCPoint(VisibleBoundsWorldspace.MidX + 200, VisibleBoundsWorldspace.MidY + 250);
            // The input is lower-cased before each comparison, so codes match regardless of case.
            // An unmatched code only plays an error sound.
            OkButton.Click_ended += (sender, e) =>
            {
                if (TextField.Text.ToLower() == "dev53password")
                {
                    GlobalVariables.AudioEngine.PlaySound("enter.mp3");
                    GlobalVariables.CurrentPlayer.DevPasswordSet = true;
                    GlobalVariables.CurrentPlayer.PlayerMissionSystem.AwardCurrency(100000, true);
                    EnableIntroLayerButtons();
                }
                else if (TextField.Text.ToLower() == "givememoney")
                {
                    GlobalVariables.CurrentPlayer.PlayerMissionSystem.AwardCurrency(100000, true);
                }
                else if (TextField.Text.ToLower() == "iamseller")
                {
                    // Count - 1 picks the last level in the player's list, so that list must not
                    // be empty.
                    GlobalVariables.CurrentPlayer.PlayerLevels.Levels[GlobalVariables.CurrentPlayer.PlayerLevels.Levels.Count - 1].SetScore(3);

                    foreach (Level level in GlobalVariables.CurrentPlayer.PlayerLevels.Levels)
                        level.Unlock();

                    foreach (Level level in GlobalVariables.CurrentPlayer.ARLevels.Levels)
                        level.Unlock();

                    foreach (Level level in GlobalVariables.CurrentPlayer.BaseConquerLevels.Levels)
                        level.Unlock();

                    GlobalVariables.CurrentPlayer.PlayerMissionSystem.AwardCurrency(100000, true);

                    EnableIntroLayerButtons();
                }
                else if (TextField.Text.ToLower() == "sasi2018")
                {
                    GlobalVariables.CurrentPlayer.ShareControlUnlocked = true;
                    EnableIntroMultiplayer();
                    GlobalVariables.AudioEngine.PlaySound("enter.mp3");
                }
                else
                {
                    GlobalVariables.AudioEngine.PlaySound("Error2.mp3");
                }

                // This runs after every branch, including the unmatched one, so the data is saved
                // and the overlay closes even after a wrong code.
                Data.Write();
                PopOut();
            };
            AddChild(OkButton, 0);
        }

        private void EnableIntroLayerButtons()
        {
            // The layer is expected to sit inside a node whose parent is the IntroLayer. In any
            // other arrangement the call is skipped silently.
            if (Parent != null && Parent.Parent != null && Parent.Parent is IntroLayer)
            {
                (Parent.Parent as IntroLayer).EnableGameButtons();
            }
        }

        private void EnableIntroMultiplayer()
        {
            if (Parent != null && Parent.Parent != null)
            {
                if (Parent.Parent is IntroLayer layer)
                {
                    layer.EnableMultiplayerButton();
                }
            }
        }

        /// <summary>
        /// Same steps as PopOut. Parent is resumed before RemoveFromParent detaches this node, and
        /// the node is then removed with cleanup and disposed.
        /// </summary>
        private void HandleBackspaceClick(object sender, EventArgs e)
        {
            Parent.Resume();
            RemoveFromParent(true);
            this.Dispose();
        }

        #region Private methods

        void ResumeParentLayer()
        {
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Part of IGameLayerInterface; it does nothing here.
        /// </summary>
        public void PopIn()
        {
        }

        public void PopOut()
        {
            Parent.Resume();
            RemoveFromParent(true);
            this.Dispose();
        }

        public void Reset()
        {

        }

        #endregion
    }
}

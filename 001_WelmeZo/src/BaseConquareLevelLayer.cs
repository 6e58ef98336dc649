/*
 * Shows the level-select screen for the base-conquer mode: a horizontally scrollable row of ten
 * level buttons whose score and lock state come from the current player's saved level list. The
 * constructor makes sure that list exists. AddedToScene then builds the back and debug buttons,
 * then the level buttons, and only then the HorizontalMover, which needs the list of outlines and
 * buttons that AddLevelButtons fills. Clicking a level maps the button's Name to a
 * BaseConquerGameInfo and swaps this layer for a BaseConquerLayer through ReplaceLayer.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
    public class BaseConquareLevelLayer : CCLayer, IGameLayerInterface
    {
        Button BackspaceButton;
        Button UnlockAllButton;

        List<AcademyLevelButton> SinglePLayerButtonsList;
        List<CCNode> MoveableObjectsList;

        /// <summary>
        /// Parallel to ButtonLabels: entry i is the image for the button with label i, and both
        /// arrays hold ten entries.
        /// </summary>
        string[] ButtonsNames = new string[] { "GAMES/ikonka 2.png", "GAMES/ikonka 2.png", "GAMES/ikonka 2.png", "GAMES/ikonka 2.png", "GAMES/ikonka 2.png", "GAMES/ikonka 2.png", "GAMES/ikonka 2.png", "GAMES/ikonka 2.png", "GAMES/ikonka 2.png", "GAMES/ikonka 2.png" };
        /// <summary>
        /// Each label also becomes the button's Name, which HandleLevelClick matches against its
        /// switch cases, so a changed label needs the same change there.
        /// </summary>
        string[] ButtonLabels = new string[] { "Level 1", "Level 2", "Level 3", "Level 4", "Level 5", "Level 6", "Level 7", "Level 8", "Level 9", "Level 10" };
        /// <summary>
        /// Horizontal gap between neighbouring level buttons and their outlines, in world units.
        /// </summary>
        float ButtonDistance = 250;

        public BaseConquareLevelLayer()
        {
            if (GlobalVariables.CurrentPlayer.BaseConquerLevels == null)
            {
                GlobalVariables.CurrentPlayer.BaseConquerLevels = new SinglePlayerLevels(LevelType.FightBase);
            }

            // A saved list with five or fewer levels is also rebuilt from scratch, which drops the
            // scores and unlock flags stored in it.
            if (GlobalVariables.CurrentPlayer.BaseConquerLevels != null && GlobalVariables.CurrentPlayer.BaseConquerLevels.Levels.Count <= 5)
            {
                GlobalVariables.CurrentPlayer.BaseConquerLevels = new SinglePlayerLevels(LevelType.FightBase);
            }

            // Filled in AddLevelButtons; index i holds the button for saved level i.
            SinglePLayerButtonsList = new List<AcademyLevelButton>();
        }

        public void Reset()
        {
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            // Order matters: AddLevelButtons creates MoveableObjectsList, which the mover below
            // receives.
            AddButtons();

            AddLevelButtons();

            HorizontalMover mover = new HorizontalMover(
                MoveableObjectsList,
                VisibleBoundsWorldspace.MidX,
                VisibleBoundsWorldspace.MidX
                );

            AddChild(mover);

            CCSpriteFrameCache.SharedSpriteFrameCache.AddSpriteFrames("images/DroneAndBaseImages/SpriteSheetRalveVo.plist", "images/DroneAndBaseImages/SpriteSheetRalveVo.png");

            // Save the data
            Data.Write();

            // The level buttons start fully transparent, so this fade is what makes them appear.
            PopIn();

            AppAnalytics.SetScreenName(null, null);
        }

        private void AddLevelButtons()
        {
            // Level 1 sits one gap left of centre and level 2 at the centre; with MidX 640 the
            // buttons land at x 390, 640, 890 and so on up to 2640.
            float firstButtonPositionX = VisibleBoundsWorldspace.MidX - ButtonDistance;

            // Add outlines
            CCSprite[] outlines = LevelButton.DrawOutlines(this, ButtonLabels.Length, VisibleBoundsWorldspace, ButtonDistance);

            // Outlines go first in the moveable list so the mover scrolls them together with the
            // buttons added below.
            MoveableObjectsList = new List<CCNode>(outlines);

            for (int i = 0; i < ButtonsNames.Length; i++)
            {
                var ldnButton = new AcademyLevelButton(ButtonsNames[i], ButtonLabels[i].ToUpper());
                ldnButton.Opacity = 0;
                ldnButton.Name = ButtonLabels[i];
                ldnButton.Position = new CCPoint(firstButtonPositionX + (i * ButtonDistance), VisibleBoundsWorldspace.MidY);
                ldnButton.EnableOnMoveCancelTouch();

                ldnButton.Click_ended += HandleLevelClick;
                AddChild(ldnButton);
                SinglePLayerButtonsList.Add(ldnButton);

                MoveableObjectsList.Add(ldnButton);
            }

            // Buttons and saved levels are matched by position, so the score and lock state of
            // level i go to button i; locked levels stay visible but disabled.
            for (int i = 0; i < GlobalVariables.CurrentPlayer.BaseConquerLevels.Levels.Count; i++)
            {
                SinglePLayerButtonsList[i].LevelScore = GlobalVariables.CurrentPlayer.BaseConquerLevels.Levels[i].LevelScore;

                if (!GlobalVariables.CurrentPlayer.BaseConquerLevels.Levels[i].Unlocked)
                {
                    SinglePLayerButtonsList[i].Disable();
                }
            }
        }

        void AddButtons()
        {
            BackspaceButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon, "images/APKA DATA/BUTTON ICONS/exit");
            BackspaceButton.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 45, VisibleBoundsWorldspace.MaxY - 55);
            BackspaceButton.Click_ended += HandleBackspaceClick;
            AddChild(BackspaceButton);

            //Dev settings only
            if (GlobalVariables.CurrentPlayer.DevPasswordSet)
            {
                // Add button
                UnlockAllButton = FancyButton.FancyButtonFactory(FancyButtonType.Wide, FancyButtonVisual.Text, "DEBUG");
                // Created only when the player has a dev password set; otherwise UnlockAllButton
                // stays null.
                UnlockAllButton.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 90, VisibleBoundsWorldspace.MinY + 45);
                UnlockAllButton.Scale = 0.6f;
                UnlockAllButton.Click_ended += HandleUnlockAllClick;
                AddChild(UnlockAllButton);
            }
        }

        void HandleUnlockAllClick(object sender, EventArgs args)
        {
            // Only enables the buttons on screen; the saved Unlocked flags are left unchanged, so
            // the locks return the next time this layer is built.
            foreach (var button in SinglePLayerButtonsList)
            {
                button.Enable();
            }
        }

        void HandleLevelClick(object sender, EventArgs args)
        {
            string buttonName = (sender as Button).Name;
            // Level1 is the fallback when the Name matches no case below.
            BaseConquerGameInfo gameInfo = BaseConquerGameInfo.Level1;

            // Find game info
            switch (buttonName)
            {
                case "Level 1":
                    gameInfo = BaseConquerGameInfo.Level1;
                    break;
                case "Level 2":
                    gameInfo = BaseConquerGameInfo.Level2;
                    break;
                case "Level 3":
                    gameInfo = BaseConquerGameInfo.Level3;
                    break;
                case "Level 4":
                    gameInfo = BaseConquerGameInfo.Level4;
                    break;
                case "Level 5":
                    gameInfo = BaseConquerGameInfo.Level5;
                    break;
                case "Level 6":
                    gameInfo = BaseConquerGameInfo.Level6;
                    break;
                case "Level 7":
                    gameInfo = BaseConquerGameInfo.Level7;
                    break;
                case "Level 8":
                    gameInfo = BaseConquerGameInfo.Level8;
                    break;
                case "Level 9":
                    gameInfo = BaseConquerGameInfo.Level9;
                    break;
                case "Level 10":
                    gameInfo = BaseConquerGameInfo.Level10;
                    break;
            }

            BaseConquerLayer newLayer = new BaseConquerLayer(gameInfo);
            ReplaceLayer(newLayer);
        }

        void HandleBackspaceClick(object sender, EventArgs args)
        {
            ReplaceLayer(new ChooseSinglePlayerGameLayer());
        }

        #region IGameLayerInterface implementation
        public void PopIn()
        {
            float fadeInTime = 0.5f;
            CCFadeIn fadeIn = new CCFadeIn(fadeInTime);

            foreach (var button in SinglePLayerButtonsList)
            {
                button.RunAction(fadeIn);
            }
        }

        public void PopOut()
        {
            // Detaches from the parent with cleanup and then disposes, so the layer must not be
            // used again after PopOut.
            RemoveFromParent(true);
            Dispose();
        }

        void ReplaceLayer(CCLayer new_layer)
        {
            // ToList takes a snapshot because PopOut removes children while the loop runs; the
            // typed foreach casts every child, so a child that does not implement
            // IGameLayerInterface throws InvalidCastException.
            foreach (IGameLayerInterface child in GlobalVariables.ControlCocosSharpScene.Children.ToList())
            {
                if (child != new_layer)
                    child.PopOut();
            }

            // Adding only when missing keeps a layer that is already in the scene from being added
            // twice.
            if (!GlobalVariables.ControlCocosSharpScene.Children.Contains(new_layer))
                GlobalVariables.ControlCocosSharpScene.AddChild(new_layer);
        }
        #endregion IGameLayerInterface implementation
    }
}

/*
 * Shows a horizontally scrolling row of ten level buttons for one game mode, with a back button
 * and, for developers, an unlock-all button. When the layer joins a scene it builds the buttons,
 * copies score and lock state from the current player's ARLevels, shifts the whole row to the last
 * mission, hands the row to a HorizontalMover and fades the buttons in. A level click preloads
 * textures and swaps every layer in the shared scene for an EnemyScreenLayer of that level; the
 * back button swaps in the single-player menu the same way. Every layer in that scene is treated
 * as an IGameLayerInterface.
 */
using System;
using System.Collections.Generic;
using CocosSharp;
using System.Linq;
using WelmeZo;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
	public class ChooseARBattleLevelLayer : CCLayer, IGameLayerInterface
	{
        Button BackspaceButton;
        Button UnlockAllButton;

        List<AcademyLevelButton> SinglePLayerButtonsList;
        List<CCNode> MoveableObjectsList;

        /// <summary>
        /// Both arrays must have the same length; ButtonsNames.Length sets the button count and
        /// also indexes ButtonLabels.
        /// </summary>
        string[] ButtonsNames = {
            "GAMES/ikonka.png",
            "GAMES/ikonka.png",
            "GAMES/ikonka.png",
            "GAMES/ikonka.png",
            "GAMES/ikonka.png",
            "GAMES/ikonka.png",
            "GAMES/ikonka.png",
            "GAMES/ikonka.png",
            "GAMES/ikonka.png",
            "GAMES/ikonka.png"
        };


        /// <summary>
        /// Labels double as node names, which HandleLevelClick matches to pick the level number.
        /// </summary>
        string[] ButtonLabels =
        {
            "Level 1", "Level 2", "Level 3", "Level 4", "Level 5", "Level 6", "Level 7", "Level 8", "Level 9", "Level 10",
        };

        /// <summary>
        /// Horizontal spacing in points between neighbouring buttons, and the step used when
        /// scrolling to the last mission.
        /// </summary>
        float ButtonDistance = 250;

        public ChooseARBattleLevelLayer()
        {
            SinglePLayerButtonsList = new List<AcademyLevelButton>();
            MoveableObjectsList = new List<CCNode>();
            // GlobalVariables.CurrentPlayer must be set before this layer is built.
            DroneDevice.SetDroneColor(GlobalVariables.CurrentPlayer.GetColor());
		}

        public void Reset() { }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            // Order matters: the buttons need VisibleBoundsWorldspace, known only once in a scene,
            // and MoveToLastMission shifts the list that AddLevelButtons fills.
            AddButtons();
            AddLevelButtons();
            AddAssets();

            GlobalVariables.CurrentPlayer.DroneDepth = 170;
            MoveToLastMission();

            HorizontalMover mover = new HorizontalMover(MoveableObjectsList, VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MidX);
            AddChild(mover, 0);
            PopIn();

            AppAnalytics.SetScreenName(null, null);
        }

        private void AddLevelButtons()
        {
            float x_left = VisibleBoundsWorldspace.MidX - ButtonDistance;

            CCSprite[] buttonOutlines = LevelButton.DrawOutlines(this, ButtonsNames.Length, VisibleBoundsWorldspace, ButtonDistance);
            // Replaces the list made in the constructor, so the row holds the outlines first and
            // then the buttons.
            MoveableObjectsList = new List<CCNode>(buttonOutlines);


            for (int i = 0; i < ButtonsNames.Length; i++)
            {
                AcademyLevelButton button = new AcademyLevelButton(ButtonsNames[i], ButtonLabels[i]);
                // Starts invisible; PopIn fades it in.
                button.Opacity = 0;
                button.Name = ButtonLabels[i];
                // Button i sits at MidX - 250 + i * 250: the first is one spacing left of centre,
                // the second centred, the tenth 2000 points right of centre.
                button.Position = new CCPoint(x_left + i * ButtonDistance, VisibleBoundsWorldspace.MidY);
                button.EnableOnMoveCancelTouch();
                button.Click_ended += HandleLevelClick;
                button.ShowStars = true;
                AddChild(button, 0);
                SinglePLayerButtonsList.Add(button);
                MoveableObjectsList.Add(button);
            }

            // The loop indexes the button list by level ID, so LevelCount must not exceed the ten
            // buttons; buttons past LevelCount keep their default state.
            for (int i = 0; i < GlobalVariables.CurrentPlayer.ARLevels.LevelCount; i++)
            {
                SinglePLayerButtonsList[i].LevelScore = GlobalVariables.CurrentPlayer.ARLevels.GetLevelByID(i).LevelScore;
                if (!GlobalVariables.CurrentPlayer.ARLevels.GetLevelByID(i).Unlocked)
                {
                    SinglePLayerButtonsList[i].Disable();
                }
            }

        }

        private void AddButtons()
        {
            BackspaceButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon, "images/APKA DATA/BUTTON ICONS/exit", 1.0f);
            BackspaceButton.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 45, VisibleBoundsWorldspace.MaxY - 55);
            BackspaceButton.Click_ended += HandleBackspaceClick;
            AddChild(BackspaceButton, 0);
            // Shown only when the player has the developer password set.
            if (GlobalVariables.CurrentPlayer.DevPasswordSet)
            {
                UnlockAllButton = FancyButton.FancyButtonFactory(FancyButtonType.Wide, FancyButtonVisual.Text, "DEBUG", 1.0f);
                UnlockAllButton.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 90, VisibleBoundsWorldspace.MinY + 45);
                UnlockAllButton.Scale = 0.6f;
                UnlockAllButton.Click_ended += HandleUnlockAllClick;
                AddChild(UnlockAllButton, 0);
            }
        }

        private void AddAssets()
        {
        }

        private void HandleUnlockAllClick(object sender, EventArgs args)
        {
            // Only enables the buttons on this layer; the player's saved level data is not changed
            // here.
            foreach (AcademyLevelButton button in SinglePLayerButtonsList)
            {
                button.Enable();
            }
        }

        private void HandleCalibrateClick(object sender, EventArgs args)
        {
            Speaker.speak(AppResources.ComingSoon);
        }

        private void HandleLevelClick(object sender, EventArgs args)
        {
            // Runs before the name check, so textures load even when the name matches no case.
            PreloadTexturesForOpenCV();
            string button_name = (sender as CCNode).Name;
            // Each "Level N" name opens EnemyScreenLayer(N); any other name does nothing.
            switch (button_name)
            {
                case "Level 1":
                    ReplaceLayer(new EnemyScreenLayer(1));
                    break;
                case "Level 2":
                    ReplaceLayer(new EnemyScreenLayer(2));
                    break;
                case "Level 3":
                    ReplaceLayer(new EnemyScreenLayer(3));
                    break;
                case "Level 4":
                    ReplaceLayer(new EnemyScreenLayer(4));
                    break;
                case "Level 5":
                    ReplaceLayer(new EnemyScreenLayer(5));
                    break;
                case "Level 6":
                    ReplaceLayer(new EnemyScreenLayer(6));
                    break;
                case "Level 7":
                    ReplaceLayer(new EnemyScreenLayer(7));
                    break;
                case "Level 8":
                    ReplaceLayer(new EnemyScreenLayer(8));
                    break;
                case "Level 9":
                    ReplaceLayer(new EnemyScreenLayer(9));
                    break;
                case "Level 10":
                    ReplaceLayer(new EnemyScreenLayer(10));
                    break;
            }
        }

        /// <summary>
        /// Loads the listed images into the shared texture cache; it is static, so other code can
        /// call it without an instance of this layer.
        /// </summary>
        public static void PreloadTexturesForOpenCV()
        {
            CCTextureCache.SharedTextureCache.AddImage("ic-slider-border.png");
            CCTextureCache.SharedTextureCache.AddImage("ic-slider-border-fill.png");
            CCTextureCache.SharedTextureCache.AddImage("button_attack2_inactive.png");
            CCTextureCache.SharedTextureCache.AddImage("button_attack2_active.png");
            CCTextureCache.SharedTextureCache.AddImage("button_attack1_inactive");
            CCTextureCache.SharedTextureCache.AddImage("button_attack1_active");
            CCTextureCache.SharedTextureCache.AddImage("button_attack2_glow.png");
            CCTextureCache.SharedTextureCache.AddImage("button_attack1_glow.png");
            CCTextureCache.SharedTextureCache.AddImage("images/APKA DATA/FREE FLIGHT/sight.png");
            CCTextureCache.SharedTextureCache.AddImage("images/HDGraphic/Table/scoreTable.png");
            CCTextureCache.SharedTextureCache.AddImage("images/HDGraphic/Table/TryAgainButton.png");
            // The label is disposed at once and never added to a node.
            LabelCreator.CreateLabel("", "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Center).Dispose();
        }

        private void HandleBackspaceClick(object sender, EventArgs args)
        {
            ReplaceLayer(new ChooseSinglePlayerGameLayer());
        }

        public void PopIn()
        {
            float fade_duration = 0.5f;

            CCFadeIn proper_appear = new CCFadeIn(fade_duration);
            foreach (AcademyLevelButton sprite in SinglePLayerButtonsList)
            {
                sprite.RunAction(proper_appear);
            }
        }

        public void PopOut()
        {
            // Detaches from the scene and then disposes, so the layer must not be used after this.
            RemoveFromParent();
            Dispose();
        }

        private void ReplaceLayer(CCLayer new_layer)
        {
            // ToList copies the children first, because each PopOut removes a child from the
            // collection being walked; the cast in foreach throws if a child does not implement
            // IGameLayerInterface.
            foreach (IGameLayerInterface layer in GlobalVariables.ControlCocosSharpScene.Children.ToList())
            {
                if (layer != new_layer)
                {
                    layer.PopOut();
                }
            }
            // Keeps the new layer from being added twice.
            if (!GlobalVariables.ControlCocosSharpScene.Children.Contains(new_layer))
            {
                GlobalVariables.ControlCocosSharpScene.AddChild(new_layer, 0);
            }
        }

        private void MoveToLastMission()
        {
            // Example: GetLastID() of 3 gives 2, every node moves 500 points left, and button i
            // ends at MidX + (i - 3) * 250, so button index 3 is centred.
            int last_mission_id = GlobalVariables.CurrentPlayer.ARLevels.GetLastID() - 1;
            float translation = last_mission_id * ButtonDistance;
            foreach (CCNode node in MoveableObjectsList)
            {
                node.PositionX -= translation;
            }
        }
    }
}

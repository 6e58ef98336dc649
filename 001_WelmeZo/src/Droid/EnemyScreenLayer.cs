/*
 * Shows the pre-battle enemy screen for one level. It contains the player's card, the real enemy's
 * card, up to three virtual enemy cards, the level, difficulty and enemy-count labels, and
 * navigation buttons. The constructor fetches the level's ARGameSetup from ARGameLevelGenerator.
 * AddedToScene then builds all sprites before the buttons, placing them from the visible world
 * bounds. Going back swaps layers in the shared control scene, while settings and info open
 * overlays as children of this layer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CocosSharp;
using WelmeZo.Localization.Resx;
namespace WelmeZo
{
    public class EnemyScreenLayer : CCLayer,IGameLayerInterface
    {
        CCSprite OutlineSprite;
        CCSprite VerticalLine1, VerticalLine2;
        Button BackspaceButton;
        Button SettingsButton;
        Button InfoButton;

        CCLabel LevelLabel, DifficultyLabel, NumberOfEnemiesLabel;
        FancyButton NextButton;

        int Level;
        ARPlayerDescription PlayerDescription;
        AREnemyDescription MainEnemy;
        AREntityDescription VirtualEnemy1, VirtualEnemy2, VirtualEnemy3;
        CCLabel VersusLabel;
        ARGameSetup GameSetup;
        public EnemyScreenLayer(int level)
        {
            this.Level = level;
            GameSetup = ARGameLevelGenerator.GetLevel(level);
            // LevelID is zero-based, so level 1 is stored as 0.
            GameSetup.LevelID = this.Level - 1;
        }


        protected override void AddedToScene()
        {
            base.AddedToScene();

            AddAssets();
            AddButtons();
        }

        void AddAssets()
        {
            var playerColor = GlobalVariables.CurrentPlayer.GetColor();

            OutlineSprite = new CCSprite("ENEMIES/enemies_outline");
            OutlineSprite.Position = VisibleBoundsWorldspace.Center;
            OutlineSprite.Color = playerColor;
            AddChild(OutlineSprite);

            MainEnemy = new AREnemyDescription(GameSetup.RealEnemy);
            // The main enemy sits upper right, 425 left of the right edge and 125 above centre;
            // the smaller virtual enemy cards fill the remaining spots around it.
            MainEnemy.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 425, VisibleBoundsWorldspace.MidY + 125);
            MainEnemy.Scale = 0.8f;
            AddChild(MainEnemy);

            // A null slot means the level has no such enemy, so its card field stays null and
            // nothing is drawn there.
            if (GameSetup.VirtualEnemy1 != null)
            {
                VirtualEnemy1 = new AREntityDescription(GameSetup.VirtualEnemy1);
                VirtualEnemy1.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 400, VisibleBoundsWorldspace.MidY - 90);
                VirtualEnemy1.Scale = 0.6f;
                AddChild(VirtualEnemy1);
            }

            if (GameSetup.VirtualEnemy2 != null)
            {
                VirtualEnemy2 = new AREntityDescription(GameSetup.VirtualEnemy2);
                VirtualEnemy2.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 150, VisibleBoundsWorldspace.MidY - 90);
                VirtualEnemy2.Scale = 0.6f;
                AddChild(VirtualEnemy2);
            }

            if (GameSetup.VirtualEnemy3 != null)
            {
                VirtualEnemy3 = new AREntityDescription(GameSetup.VirtualEnemy3);
                VirtualEnemy3.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 150, VisibleBoundsWorldspace.MidY + 125);
                VirtualEnemy3.Scale = 0.6f;
                AddChild(VirtualEnemy3);
            }

            PlayerDescription = new ARPlayerDescription(GameSetup.Player);
            PlayerDescription.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 175, VisibleBoundsWorldspace.MidY+65);
            PlayerDescription.Scale = 0.8f;
            AddChild(PlayerDescription);

            VersusLabel = LabelCreator.CreateLabel(WelmeZo.Localization.Resx.AppResources.Versus.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Center);
            // Placed 250 to the right of the player card, at the same height.
            VersusLabel.Position = new CCPoint(PlayerDescription.PositionX + 250, PlayerDescription.PositionY);
            AddChild(VersusLabel);


            LevelLabel = LabelCreator.CreateLabel(WelmeZo.Localization.Resx.AppResources.Level.ToUpper() + " " + Level, "fonts/Montserrat-SemiBold.ttf", 17, CCTextAlignment.Center);
            LevelLabel.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 200, VisibleBoundsWorldspace.MaxY - 55);
            AddChild(LevelLabel);

            var difficultyText = AppResources.Easy.ToUpper();
            // Levels 1–4 are easy, 5–7 medium, and 8 and above hard; for example, level 7 shows
            // medium and level 8 shows hard.
            if (Level < 5)
            {
                difficultyText = AppResources.Easy.ToUpper();
            }
            else if (Level < 8)
            {
                difficultyText = AppResources.Medium.ToUpper();
            }
            else difficultyText = AppResources.Hard.ToUpper();

            DifficultyLabel = LabelCreator.CreateLabel(difficultyText, "fonts/Montserrat-SemiBold.ttf", 17, CCTextAlignment.Center);
            DifficultyLabel.Position = new CCPoint(LevelLabel.Position.X + 200, VisibleBoundsWorldspace.MaxY - 55);
            AddChild(DifficultyLabel);

            VerticalLine1 = new CCSprite("images/APKA DATA/ENEMIES/vertical line rozdelovac.png");
            VerticalLine1.Color = playerColor;
            // The two dividers sit 75 units either side of the difficulty label, separating it
            // from the neighbouring labels.
            VerticalLine1.Position = new CCPoint(DifficultyLabel.Position.X-75, VisibleBoundsWorldspace.MaxY - 50);
            AddChild(VerticalLine1);

            VerticalLine2 = new CCSprite("images/APKA DATA/ENEMIES/vertical line rozdelovac.png");
            VerticalLine2.Color = playerColor;
            VerticalLine2.Position = new CCPoint(DifficultyLabel.Position.X + 75, VisibleBoundsWorldspace.MaxY - 50);
            AddChild(VerticalLine2);

            // Counts the real enemy plus each present virtual enemy, so a level with two virtual
            // enemies shows 3.
            int numberOfEnemies = 1;
            if (GameSetup.VirtualEnemy1 != null) numberOfEnemies++;
            if (GameSetup.VirtualEnemy2 != null) numberOfEnemies++;
            if (GameSetup.VirtualEnemy3 != null) numberOfEnemies++;

            NumberOfEnemiesLabel= LabelCreator.CreateLabel(AppResources.NumberOfEnemies.ToUpper() +": "+ numberOfEnemies, "fonts/Montserrat-SemiBold.ttf", 17, CCTextAlignment.Center);
            NumberOfEnemiesLabel.Position = new CCPoint(VisibleBoundsWorldspace.MidX+175, VisibleBoundsWorldspace.MaxY - 55);
            AddChild(NumberOfEnemiesLabel);

            

        }

        void AddButtons()
        {
            // The buttons are added after the assets, so at equal z-order they draw on top of
            // them.
            BackspaceButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon, "images/APKA DATA/BUTTON ICONS/exit");
            BackspaceButton.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 45, VisibleBoundsWorldspace.MaxY - 55);
            BackspaceButton.Click_ended += HandleBackspaceClick;
            AddChild(BackspaceButton);

            SettingsButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon, "images/APKA DATA/BUTTON ICONS/settings");
            SettingsButton.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 45, VisibleBoundsWorldspace.MaxY - 55);
            SettingsButton.Click_ended += HandleSettingsClick;
            AddChild(SettingsButton);

            InfoButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon, "images/APKA DATA/BUTTON ICONS/info");
            InfoButton.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 140, VisibleBoundsWorldspace.MaxY - 55);
            InfoButton.Click_ended += HandleInfoClick;
            AddChild(InfoButton);

            NextButton = FancyButton.FancyButtonFactory(FancyButtonType.Wide, FancyButtonVisual.Text, AppResources.Next.ToUpper());
            NextButton.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 175, VisibleBoundsWorldspace.MinY + 85);
            NextButton.Click_ended += HandleNextClick;
            AddChild(NextButton);

            // On 16:9 and 16:10 screens the Next button moves 30 units lower, to 55 above the
            // bottom edge.
            if (GlobalVariables.ScreenResolution == Resolution.Res16x9 || GlobalVariables.ScreenResolution == Resolution.Res16x10)
            {
                NextButton.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 175, VisibleBoundsWorldspace.MinY + 55);
            }

        }

        void HandleNextClick(object sender, EventArgs e)
        {
        }

        void HandleBackspaceClick(object sender, EventArgs e)
        {
            // Replaces everything in the control scene, including this layer, with the level
            // chooser.
            this.ReplaceLayer(new ChooseARBattleLevelLayer());
        }

        void HandleSettingsClick(object sender, EventArgs e)
        {

            // A z-order of 1000 keeps the settings overlay above this layer's other children.
            this.AddChild(new SettingsLayer(true), 1000);

        }

        void HandleInfoClick(object sender, EventArgs e)
        {
            // The tutorial window receives the scenes in the order they are added here, with the
            // video first.
            var tutorial = new List<TutorialScene>();
            tutorial.Add(new VideoTutorialScene("https://youtu.be/2Nnie8yZr0E?list=PLQjmEKwwVup9V87n3fmWi5v6rjUCdM--W"));
            tutorial.Add(new BumperColorARTutorialScene());
            tutorial.Add(new ChangeBumperColorsARTutorialScene());
            tutorial.Add(new DronePositionARTutorialScene());
            tutorial.Add(new CleanLensARTutorialScene());
            tutorial.Add(new DroneDirectionARTutorialScene());
            tutorial.Add(new TrackDroneARTutorialScene());
            tutorial.Add(new AutotakeoffARTutorialScene());
            tutorial.Add(new FightDroneARTutorialScene());
            // Added as a child at z-order 1000 so it overlays the enemy screen.
            this.AddChild(new TutorialWindow(tutorial.ToArray()), 1000);
        }



        public void PopIn()
        {
            
        }

        public void PopOut()
        {
            // Detaches the layer with cleanup and then disposes it, so the layer must not be used
            // after this call.
            RemoveFromParent(true);
            Dispose();
        }

        public void Reset()
        {
            
        }
        /// <summary>
        /// Swaps the contents of the shared control scene for new_layer.
        /// </summary>
        void ReplaceLayer(CCLayer new_layer)
        {

            // Iterates over a copy because PopOut removes children while the loop runs. Each child
            // is cast to IGameLayerInterface, so every child of the control scene must implement
            // it or the cast throws. This layer is one of those children, so it is removed and
            // disposed here.
            foreach (IGameLayerInterface g in GlobalVariables.ControlCocosSharpScene.Children.ToList())
            {
                if (g != new_layer)
                {
                    g.PopOut();
                }
            }

            // The new layer is added only if it is not already a child, so it never appears twice.
            if (!GlobalVariables.ControlCocosSharpScene.Children.Contains(new_layer))
            {
                GlobalVariables.ControlCocosSharpScene.AddChild(new_layer);
            }
        }

    }

}

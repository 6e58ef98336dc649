/*
 * Runs the shared setup screen for a multiplayer race, which a host subclass and a client subclass
 * both build on. The constructor fixes CurrentGameInfo and sets the race flag on the shared
 * SCServer when one exists. AddAssets lays out a glow outline, the track label, a checkpoint node
 * and, through AddGameSettings, three setting rows (laps, skull, grave). RefreshGameInfo and
 * AdjustFor16To9 use the controls those rows create, so both must run after AddGameSettings.
 * Subclasses change CurrentGameInfo and call RefreshGameInfo to show the new values, and
 * AddedToScene also opens the tutorial the first time a player sees this screen.
 */
using System;
using System.Collections.Generic;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
    /// <summary>
    /// Logika pre prejsťovku
    /// </summary>
    public abstract class RacePreparationLayer : GamePreparationLayer
    {
        /// <summary>
        /// Názov pre trať
        /// </summary>
        private CCLabel RaceTrackLabel;

        /// <summary>
        /// Názov pre obrázok so zvoleným kolom
        /// </summary>
        private CCLabel LapCountLabel;

        /// <summary>
        /// Ovládanie kolo
        /// </summary>
        protected Button LapCountSprite;

        /// <summary>
        /// Okraj pre ovládanie kôl
        /// </summary>
        private PlayerColorSprite LapOutline;

        /// <summary>
        /// Aktyálny počet kôl
        /// </summary>
        private CCLabel LapCount;

        /// <summary>
        /// Názov pre obrázok so zvoleným útokom
        /// </summary>
        private CCLabel DeathRaceLabel;

        /// <summary>
        /// Ovládanie lebka
        /// </summary>
        protected Button DeathRaceSprite;

        /// <summary>
        /// Okraj lebky
        /// </summary>
        private PlayerColorSprite DeathRaceOutline;

        /// <summary>
        /// Symbol lebka
        /// </summary>
        private CCSprite DeathRaceSkullSprite;

        /// <summary>
        /// Názov pre obrázok so zvolenou smrteľnosťou
        /// </summary>
        private CCLabel MortalityLabel;

        /// <summary>
        /// Ovládanie náhrobok
        /// </summary>
        protected Button MortalitySprite;

        /// <summary>
        /// Okraj náhrobku
        /// </summary>
        private PlayerColorSprite MortalityOutline;

        /// <summary>
        /// Symbol náhrobok
        /// </summary>
        private CCSprite MortalityGraveSprite;

        /// <summary>
        /// Obsahuje všetky checkpointy
        /// </summary>
        protected CCNode CheckpointManager;

        /// <summary>
        /// Informácie o hre
        /// </summary>
        protected RaceGameInfo CurrentGameInfo;

        /// <summary>
        /// Konštruktor pre prejsťovku
        /// </summary>
        /// <param name="gameInfo">informácie o hre</param>
        public RacePreparationLayer(RaceGameInfo gameInfo = null)
        {
            // With no settings passed in, a default RaceGameInfo is built from fixed values, and
            // its colour list holds only red; a passed object is kept by reference, so later
            // changes made here are seen by whoever else holds it.
            if (gameInfo == null)
            {
                CurrentGameInfo = new RaceGameInfo("", 1, new List<CCColor3B> { CCColor3B.Red }, false, false);
            }
            else
            {
                CurrentGameInfo = gameInfo;
            }

            // SCServer.Server may be null, so the race flag is set only when a server exists; both
            // subclasses clear it again in HandleBackspaceClick.
            if (SCServer.Server != null)
            {
                SCServer.Server.IsRace = true;
            }
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            // Called here so the lap count and symbol opacities match CurrentGameInfo as soon as
            // the layer appears; a subclass override of RefreshGameInfo also runs at this point.
            RefreshGameInfo();
            // The first-visit tutorial is deferred by a one-shot 0.01 s schedule, so it opens on a
            // later scheduler tick and not inside AddedToScene itself.
            ScheduleOnce(delta =>
            {
                // The player flag is set to true before the tutorial opens and is then saved with
                // Data.Write, so the tutorial opens by itself only once for each player; after
                // that, only the info button opens it.
                if (GlobalVariables.CurrentPlayer.MultiplayerRaceManualFirstTime == false)
                {
                    GlobalVariables.CurrentPlayer.MultiplayerRaceManualFirstTime = true;
                    InfoButtonClicked(this, null);
                    Data.Write();
                }
            }, 0.01f);

            AppAnalytics.SetScreenName("MultiplayerRace", "MultiplayerRaceClass");
        }

        /// <summary>
        /// Pridá string na obrazovku
        /// </summary>
        protected override void AddAssets()
        {
            base.AddAssets();

            CCSprite playerColorSpriteGlow = new PlayerColorSprite("MULTIPLAYER/outline.png");
            playerColorSpriteGlow.Position = VisibleBoundsWorldspace.Center;
            AddChild(playerColorSpriteGlow);

            // The label is anchored at its left edge and sits 150 units below the colour picker,
            // and the checkpoint node is placed 100 units below the label, so moving the picker
            // before this runs moves both of them.
            RaceTrackLabel = LabelCreator.CreateLabel(AppResources.RaceTrack.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 20f, CCTextAlignment.Left);
            RaceTrackLabel.AnchorPoint = new CCPoint(0f, 0.5f);
            RaceTrackLabel.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 50, ColorPicker.PositionY - 150);
            AddChild(RaceTrackLabel);


            // The node is created as a RaceCheckpointManager but stored as a plain CCNode, because
            // the host replaces it with a RaceTrackSetup; code that needs the manager type has to
            // type-check it first.
            CheckpointManager = new RaceCheckpointManager();
            CheckpointManager.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 100, RaceTrackLabel.PositionY - 100);
            CheckpointManager.Scale = 0.4f;
            AddChild(CheckpointManager);


            // This must run before RefreshGameInfo and AdjustFor16To9, since both read the lap,
            // skull and grave controls without checking them for null.
            AddGameSettings();
        }

        /// <summary>
        /// Prispôsobí šírku obrazovky
        /// </summary>
        protected override void AdjustFor16To9()
        {
            // The three setting labels move down by 40, but their buttons, outlines and symbols
            // were placed from the old label positions, so each one is placed again 70 units to
            // the right of its label. For example, the lap label moves from (MinX+525, MinY+510)
            // to (MinX+525, MinY+470), so its button, outline and count all move to (MinX+595,
            // MinY+470).
            base.AdjustFor16To9();

            // The picker background and the player name label are worked out again from the raised
            // picker, so they stay aligned with it; the name stays 120 units above the picker.
            ColorPicker.PositionY += 15;
            ColorPickerBackground.Position = ColorPicker.Position;
            PlayerNameLabel.Position = new CCPoint(ColorPicker.PositionX, ColorPicker.PositionY + 120);
            CheckpointManager.PositionY -= 30;

            RaceTrackLabel.PositionY -= 65;
            LapCountLabel.PositionY -= 40;
            DeathRaceLabel.PositionY -= 40;
            MortalityLabel.PositionY -= 40;

            LapCountSprite.Position = LapCountLabel.Position + new CCPoint(70, 0);
            LapOutline.Position = LapCountLabel.Position + new CCPoint(70, 0);
            LapCount.Position = LapCountLabel.Position + new CCPoint(70, 0);

            DeathRaceSprite.Position = DeathRaceLabel.Position + new CCPoint(70, 0);
            DeathRaceOutline.Position = DeathRaceLabel.Position + new CCPoint(70, 0);
            DeathRaceSkullSprite.Position = DeathRaceLabel.Position + new CCPoint(70, 0);

            MortalityOutline.Position = MortalityLabel.Position + new CCPoint(70, 0);
            MortalitySprite.Position = MortalityLabel.Position + new CCPoint(70, 0);
            MortalityGraveSprite.Position = MortalityLabel.Position + new CCPoint(70, 0);
        }

        /// <summary>
        /// Pridá text na obrazovku pre nastavenia hry
        /// </summary>
        protected void AddGameSettings()
        {
            // Each of the three rows has a label anchored on its right edge at x = MinX+525, at y
            // = 510, 410 and 310 above the bottom edge. The row's button, coloured outline and
            // symbol or count are stacked on one point 70 units to the right of that anchor.
            LapCountLabel = LabelCreator.CreateLabel(AppResources.Laps.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 20f, CCTextAlignment.Center);
            LapCountLabel.AnchorPoint = new CCPoint(1, 0.5f);
            LapCountLabel.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 525, VisibleBoundsWorldspace.MinY + 510);
            AddChild(LapCountLabel);

            // The Button is the touch target of the row, and subclasses attach click handlers to
            // it or disable it.
            LapCountSprite = new Button("MULTIPLAYER GAME/podklad pod menu ikonky.png");
            LapCountSprite.Position = LapCountLabel.Position + new CCPoint(70, 0);
            AddChild(LapCountSprite);

            LapOutline = new PlayerColorSprite("MULTIPLAYER GAME/outline ikonky.png");
            LapOutline.Position = LapCountLabel.Position + new CCPoint(70, 0);
            AddChild(LapOutline);

            // The count starts at "0" as a placeholder and is replaced with
            // CurrentGameInfo.LapCount by the first RefreshGameInfo.
            LapCount = LabelCreator.CreateLabel("0", "fonts/Montserrat-SemiBold.ttf", 20f, CCTextAlignment.Center);
            LapCount.Position = LapCountLabel.Position + new CCPoint(70, 0);
            AddChild(LapCount);

            DeathRaceLabel = LabelCreator.CreateLabel(AppResources.Weapons.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 20f, CCTextAlignment.Right);
            DeathRaceLabel.AnchorPoint = new CCPoint(1, 0.5f);
            DeathRaceLabel.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 525, VisibleBoundsWorldspace.MinY + 410);
            AddChild(DeathRaceLabel);

            DeathRaceSprite = new Button("MULTIPLAYER GAME/podklad pod menu ikonky.png");
            DeathRaceSprite.Position = DeathRaceLabel.Position + new CCPoint(70, 0);
            AddChild(DeathRaceSprite);

            DeathRaceOutline = new PlayerColorSprite("MULTIPLAYER GAME/outline ikonky.png");
            DeathRaceOutline.Position = DeathRaceLabel.Position + new CCPoint(70, 0);
            AddChild(DeathRaceOutline);

            // The symbol is placed at the button's position, which is the same label-plus-70 point
            // used for the outline.
            DeathRaceSkullSprite = new CCSprite("images/APKA DATA/BUTTON ICONS/skull");
            DeathRaceSkullSprite.Position = DeathRaceSprite.Position;
            AddChild(DeathRaceSkullSprite);
            

            MortalityLabel = LabelCreator.CreateLabel(AppResources.DeathRace.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 20f, CCTextAlignment.Right);
            MortalityLabel.AnchorPoint = new CCPoint(1, 0.5f);
            MortalityLabel.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 525, VisibleBoundsWorldspace.MinY + 310);
            AddChild(MortalityLabel);

            MortalityOutline = new PlayerColorSprite("MULTIPLAYER GAME/outline ikonky.png");
            MortalityOutline.Position = MortalityLabel.Position + new CCPoint(70, 0);
            AddChild(MortalityOutline);


            MortalitySprite = new Button("MULTIPLAYER GAME/podklad pod menu ikonky.png");
            MortalitySprite.Position = MortalityLabel.Position + new CCPoint(70, 0);
            AddChild(MortalitySprite);

            MortalityGraveSprite = new CCSprite("images/APKA DATA/BUTTON ICONS/grave");
            MortalityGraveSprite.Position = MortalitySprite.Position;
            AddChild(MortalityGraveSprite);
        }

        /// <summary>
        /// Obnoví zobrazené informácie o hre
        /// </summary>
        public virtual void RefreshGameInfo()
        {
            // The lap count is shown as text, and each on/off setting is shown only by its
            // symbol's opacity: 255 when on and 100 (dimmed) when off. The buttons themselves are
            // not changed here.
            LapCount.Text = CurrentGameInfo.LapCount + "";
            DeathRaceSkullSprite.Opacity = CurrentGameInfo.DeathRace ? (byte)255 : (byte)100;
            MortalityGraveSprite.Opacity = CurrentGameInfo.Mortality ? (byte)255 : (byte)100;
        }

        /// <summary>
        /// Metóda ktorá spustí tutoriál
        /// </summary>
        /// <param name="sender">objekt volajúci túto metódu</param>
        /// <param name="e">argument volajúci metódu</param>
        protected override void InfoButtonClicked(object sender, EventArgs e)
        {
            // The tutorial scenes are added in a fixed sequence and handed over as an array. The
            // window is added at z-order 1000, so it draws above the children this layer adds with
            // the default order.
            System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
            stopwatch.Start();
            List<TutorialScene> scenes = new List<TutorialScene>();
            scenes.Add(new VideoTutorialScene("https://youtu.be/oM5lJxztlwQ?list=PLQjmEKwwVup9V87n3fmWi5v6rjUCdM--W"));
            scenes.Add(new WifiConnectionScene());
            scenes.Add(new ChangeColorRaceScene());
            scenes.Add(new LapInfoRaceScene());
            scenes.Add(new DeathRaceInfoRaceScene());
            scenes.Add(new MortalityInfoRaceScene());
            scenes.Add(new InsertBatteryBaseScene());
            scenes.Add(new BaseDistributionRaceScene());
            scenes.Add(new TurnOnTheBaseTutorialScene());
            scenes.Add(new PowerUpTurnOn());
            scenes.Add(new CheckpointPowerUpDifference());
            scenes.Add(new BaseChangeColorExplanation());
            scenes.Add(new FreezeExplanation());
            scenes.Add(new NitroExplanation());
            scenes.Add(new AddBaseRaceScene());
            scenes.Add(new DeleteBaseRaceScene());
            scenes.Add(new ChangeBaseColorRaceScene());
            scenes.Add(new StartRaceScene());
            scenes.Add(new CheckpointPickUpRaceScene());
            scenes.Add(new RaceInProgressRaceScene());



            TutorialWindow newTutorial = new TutorialWindow(scenes.ToArray());
            AddChild(newTutorial, 1000);
            stopwatch.Stop();
        }
    }
}

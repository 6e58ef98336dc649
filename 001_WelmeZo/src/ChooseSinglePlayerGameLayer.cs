/*
 * Single-player menu with four game buttons in a row across the screen center and a back button.
 * Players with the developer password also get a debug button that opens a language chooser. Games
 * other than the academy open only after the academy is completed, unless the developer password
 * is set; otherwise a spoken and on-screen message asks the player to finish it first. PopIn
 * slides the buttons in from above and below. PopOut(layer) slides them away and, when the last
 * animation ends, replaces this layer with the chosen one in the global scene.
 */
using CocosSharp;
using WelmeZo.Localization.Resx;
namespace WelmeZo
{
	public class ChooseSinglePlayerGameLayer : CCLayer, IGameLayerInterface
	{
		Button BackspaceButton;
		LevelButton DroneAcademyButton;
		LevelButton BaseConquerButton;
		LevelButton ARBattleButton;
		LevelButton PhantoreaButton;

        Button QualityTestButton;

		/// <summary>
		/// Horizontal spacing between buttons, which end up at MidX −350, −100, 150 and 400.
		/// </summary>
		int ButtonDistance = 250;

        public ChooseSinglePlayerGameLayer()
        {

        }

        /// <summary>
        /// Assets and buttons must exist before PopIn, which shifts and animates them.
        /// </summary>
        protected override void AddedToScene()
        {
            base.AddedToScene();

            AddAssets();
            AddButtons();

            PopIn();

            AppAnalytics.SetScreenName(null, null);
        }

        private void AddAssets()
        {
        }

        private void AddButtons()
        {
            LevelButton.DrawOutlines(this, 4, VisibleBoundsWorldspace, 350);

            // The back button sits near the top-left corner and returns to the intro layer.
            BackspaceButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon, "images/APKA DATA/BUTTON ICONS/exit");
            BackspaceButton.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 45, VisibleBoundsWorldspace.MaxY - 55);
            BackspaceButton.Click_ended += HandleBackspaceClick;
            AddChild(BackspaceButton);


            // Dr Academy
            float X = -350;

            DroneAcademyButton = new LevelButton(new CCSprite("GAMES/drone_academy ikonka.png"), "DRONE n BASE\nACADEMY");
            DroneAcademyButton.Position = new CCPoint(VisibleBoundsWorldspace.MidX + X, VisibleBoundsWorldspace.MidY);
            DroneAcademyButton.Click_ended += HandleDroneAcademyClickEnded;
            AddChild(DroneAcademyButton);

            X += ButtonDistance;

            // BaseConquer

            BaseConquerButton = new LevelButton(new CCSprite("GAMES/ikonka 2.png"), "BASE CONQUER");
            BaseConquerButton.Position = new CCPoint(VisibleBoundsWorldspace.MidX + X, VisibleBoundsWorldspace.MidY);
            BaseConquerButton.Click_ended += HandleBaseConquerClickEnded;
            AddChild(BaseConquerButton);

            X += ButtonDistance;

            // AR Battle

            ARBattleButton = new LevelButton(new CCSprite("GAMES/ikonka.png"), "AR BATTLE -\nCOMMING SOON");
            ARBattleButton.Position = new CCPoint(VisibleBoundsWorldspace.MidX + X, VisibleBoundsWorldspace.MidY);
            ARBattleButton.Click_ended += HandleARBattleClickEnded;
            AddChild(ARBattleButton);

            X += ButtonDistance;

            // The AR button is disabled, though its handler still applies the same academy gate.
            ARBattleButton.Disable();

            // Phantorea Quest

            PhantoreaButton = new LevelButton(new CCSprite("GAMES/phantoreaQuest.png"), "PHANTOREA QUEST");
            PhantoreaButton.Position = new CCPoint(VisibleBoundsWorldspace.MidX + X, VisibleBoundsWorldspace.MidY);
            PhantoreaButton.Click_ended += HandlePhantoreaClickEnded;
            AddChild(PhantoreaButton);

            X += ButtonDistance;

            // The debug button appears only for players with the developer password.
            if (GlobalVariables.CurrentPlayer.DevPasswordSet)
            {
                QualityTestButton = FancyButton.FancyButtonFactory(FancyButtonType.Wide, FancyButtonVisual.Text, "DEBUG");
                QualityTestButton.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 90, VisibleBoundsWorldspace.MinY + 45);
                QualityTestButton.Scale = 0.6f;
                QualityTestButton.Click_ended += QualityTestButtonClickEnded;
                AddChild(QualityTestButton);
            }

            // The academy button pulsates as a hint while the academy is unfinished, except for
            // players with the developer password.
            if(!GlobalVariables.CurrentPlayer.AcademyCompleted && !GlobalVariables.CurrentPlayer.DevPasswordSet)
            {
                DroneAcademyButton.StartIconPulsate();
            }
        }

        #region EventHandlers

        private void HandleBackspaceClick(object sender, System.EventArgs args)
        {
            PopOut(new IntroLayer());
        }

        private void HandleDroneAcademyClickEnded(object sender, System.EventArgs args)
        {
            // Opens the academy at the ID returned by GetLastID from the player's levels.
            PopOut(new DroneAcademyLayer(GlobalVariables.CurrentPlayer.PlayerLevels.GetLastID()));
        }

        private void HandleBaseConquerClickEnded(object sender, System.EventArgs args)
        {
            // The developer password skips the academy requirement; without it, an unfinished
            // academy blocks entry with a message.
            if(GlobalVariables.CurrentPlayer.DevPasswordSet)
            {
                PopOut(new BaseConquareLevelLayer());
                return;
            }

            if(!GlobalVariables.CurrentPlayer.AcademyCompleted)
            {
                Speaker.speak(AppResources.FinishAcademy);
                MessageIndicator.GenerateMessageIndicator(AppResources.FinishAcademy.ToUpper(), 1f);
                return;
            }

                PopOut(new BaseConquareLevelLayer());
        }

        /// <summary>
        /// Adds the language chooser on top of this menu at Z order 2000 instead of replacing the
        /// menu.
        /// </summary>
        void QualityTestButtonClickEnded(object sender, System.EventArgs e)
        {
            AddChild(new ChooseLanguageLayer(), 2000);
        }

        private void HandleARBattleClickEnded(object sender, System.EventArgs args)
        {

            if (GlobalVariables.CurrentPlayer.DevPasswordSet)
            {
                PopOut(new ChooseARBattleLevelLayer());
                return;
            }

            if (!GlobalVariables.CurrentPlayer.AcademyCompleted)
            {
                Speaker.speak(AppResources.FinishAcademy);
                MessageIndicator.GenerateMessageIndicator(AppResources.FinishAcademy.ToUpper(), 1f);
                return;
            }

            PopOut(new ChooseARBattleLevelLayer());
        }

        private void HandlePhantoreaClickEnded(object sender, System.EventArgs args)
        {
            if (GlobalVariables.CurrentPlayer.DevPasswordSet)
            {
                PopOut(new ChooseControlEndlessGameLayer());
                return;
            }

            if (!GlobalVariables.CurrentPlayer.AcademyCompleted)
            {
                Speaker.speak(AppResources.FinishAcademy);
                MessageIndicator.GenerateMessageIndicator(AppResources.FinishAcademy.ToUpper(), 1f);
                return;
            }

            PopOut(new ChooseControlEndlessGameLayer());
        }

        #endregion

        /// <summary>
        /// Removes this layer with cleanup and disposes it, then adds the next layer to the global
        /// scene.
        /// </summary>
        private void ReplaceLayer(CCLayer layer)
        {
            RemoveFromParent(true);
            Dispose();

            GlobalVariables.ControlCocosSharpScene.AddChild(layer);
        }

        #region Actions

        public void PopIn()
        {
            float Time = 0.25f;
            float distance = 500;

            // The academy and AR buttons start 500 px below their final spot and move up; Base
            // Conquer and Phantorea start 500 px above and move down. Each fades in over 0.25 s.
            DroneAcademyButton.PositionY -= distance;
            ARBattleButton.PositionY -= distance;

            BaseConquerButton.PositionY += distance;
            PhantoreaButton.PositionY += distance;

            var FadeIn = new CCFadeIn(Time);

            // EaseUpBy moves by −distance (down) and EaseDownBy moves by +distance (up). The
            // CCEaseIn rate argument is also 0.25.
            var EaseUpBy = new CCEaseIn(new CCMoveBy(Time, new CCPoint(0, -distance)), Time);
            var EaseDownBy = new CCEaseIn(new CCMoveBy(Time, new CCPoint(0, distance)), Time);

            var SpawnUp = new CCSpawn(EaseDownBy, FadeIn);
            var SpawnDown = new CCSpawn(EaseUpBy, FadeIn);

            DroneAcademyButton.RunAction(SpawnUp);
            ARBattleButton.RunAction(SpawnUp);

            BaseConquerButton.RunAction(SpawnDown);
            PhantoreaButton.RunAction(SpawnDown);

        }

        /// <summary>
        /// This overload does nothing; leaving the menu goes through PopOut(CCLayer).
        /// </summary>
        public void PopOut()
        {

        }

        /// <summary>
        /// Buttons slide away in the opposite directions from PopIn while fading out. Only
        /// Phantorea's action is wrapped in a sequence, so ReplaceLayer runs once, after its 0.25 s
        /// move ends.
        /// </summary>
        public void PopOut(CCLayer layer)
        {
            float Time = 0.25f;
            float distance = 500;

            var FadeOut = new CCFadeOut(Time);

            var EaseUpBy = new CCEaseOut(new CCMoveBy(Time, new CCPoint(0, distance)), Time);
            var EaseDownBy = new CCEaseOut(new CCMoveBy(Time, new CCPoint(0, -distance)), Time);

            var SpawnUp = new CCSpawn(EaseUpBy, FadeOut);
            var SpawnDown = new CCSpawn(EaseDownBy, FadeOut);

            var GameSwitchAction = new CCCallFunc(() =>
                                                  {
                                                      ReplaceLayer(layer);
                                                  });

            var Sequence = new CCSequence(SpawnUp, GameSwitchAction);

            DroneAcademyButton.RunAction(SpawnDown);
            ARBattleButton.RunAction(SpawnDown);

            BaseConquerButton.RunAction(SpawnUp);
            PhantoreaButton.RunAction(Sequence);

        }

        public void Reset()
        {

        }

        #endregion
    }
}

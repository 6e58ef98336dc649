/*
 * Shared base for the host and joining battle lobby screens. It holds the CurrentGameInfo that
 * both sides edit or receive. It draws the weapon circle with its two action icons and labels plus
 * a lives label, and moves those elements for 16:9 screens. It also shows the battle tutorial,
 * opening it automatically the first time the player reaches this screen. Subclasses change
 * CurrentGameInfo and call RefreshGameInfo to update the lives text.
 */
using System;
using CocosSharp;
using System.Collections.Generic;
using WelmeZo.Localization.Resx;
using Xamarin.Forms;

namespace WelmeZo
{
    public abstract class BattlePreparationLayer : GamePreparationLayer
    {
        private CCSprite WeaponCircle;
        private PlayerColorSprite WeaponCircleOutline;

        private CCSprite TopActionLogo;
        private CCLabel TopActionLabel;

        private CCSprite BottomActionLogo;
        private CCLabel BottomActionLabel;

        protected CCLabel LivesLabel;

        protected BattleGameInfo CurrentGameInfo;

        public BattlePreparationLayer(BattleGameInfo gameInfo = null)
        {
            // Without settings from the caller, a lobby starts with an empty name, 20 lives,
            // MachineGun on top and Rotate on the bottom. These differ from the property defaults
            // in BattleGameInfo.
            if (gameInfo == null)
            {
                CurrentGameInfo = new BattleGameInfo("",
                                                          20,
                                                          PlayerDebuf.MachineGun,
                                                          PlayerDebuf.Rotate);
            }
            else
            {
                CurrentGameInfo = gameInfo;
            }
        }

        protected override void AddAssets()
        {
            base.AddAssets();

            PlayerColorSprite outlineSprite = new PlayerColorSprite("MULTIPLAYER/outline battle.png");
            outlineSprite.Position = VisibleBoundsWorldspace.Center;
            AddChild(outlineSprite);

            WeaponCircle = new CCSprite("MULTIPLAYER GAME/Circle.png");
            // Anchoring at the right edge means Position marks the circle's right side. The icons
            // below are placed relative to that edge.
            WeaponCircle.AnchorPoint = new CCPoint(1.0f, 0.5f);
            WeaponCircle.Position = new CCPoint(647,377);
            AddChild(WeaponCircle, -100);

            WeaponCircleOutline = new PlayerColorSprite("MULTIPLAYER GAME/Circle glow.png");
            WeaponCircleOutline.AnchorPoint = new CCPoint(1.0f, 0.5f);
            WeaponCircleOutline.Position = WeaponCircle.Position;
            AddChild(WeaponCircleOutline);

            TopActionLogo = new CCSprite("MULTIPLAYER GAME/machineGun.png");
            // The icon sits 10 units right of the circle's center and 55 units above it. Example:
            // a 200-wide circle at (647, 377) puts the icon at 647 - 100 + 10 = 557, with y at
            // 432.
            TopActionLogo.Position = WeaponCircle.Position + new CCPoint(-WeaponCircle.ContentSize.Width / 2f + 10f, 55f);
            TopActionLogo.Scale = 0.5f;
            TopActionLogo.Color = CCColor3B.White;
            AddChild(TopActionLogo);

            TopActionLabel = LabelCreator.CreateLabel(AppResources.MachineGun.ToUpper(),
                                                       "fonts/Montserrat-SemiBold.ttf",
                                                       20.0f,
                                                       horizontalAlignment: CCTextAlignment.Right);
            TopActionLabel.AnchorPoint = new CCPoint(1.0f, 0.5f);
            // Right-aligned and anchored at its right edge, the label ends 100 units left of the
            // icon center, whatever the text length.
            TopActionLabel.Position = TopActionLogo.Position + new CCPoint(-100f, 0f);
            AddChild(TopActionLabel);

            BottomActionLogo = new CCSprite("MULTIPLAYER GAME/chaosRocket.png");
            // Mirrors the top icon, 55 units below the circle's middle.
            BottomActionLogo.Position = WeaponCircle.Position + new CCPoint(-WeaponCircle.ContentSize.Width / 2f + 10f, -55f);
            BottomActionLogo.Color = CCColor3B.White;
            BottomActionLogo.Scale = 0.5f;
            AddChild(BottomActionLogo);

            BottomActionLabel = LabelCreator.CreateLabel(AppResources.ChaosRocket.ToUpper(),
                                                          "fonts/Montserrat-SemiBold.ttf",
                                                          20.0f,
                                                          horizontalAlignment: CCTextAlignment.Right);
            BottomActionLabel.AnchorPoint = new CCPoint(1.0f, 0.5f);
            BottomActionLabel.Position = BottomActionLogo.Position + new CCPoint(-100f, 0f);
            AddChild(BottomActionLabel);

            // Built from CurrentGameInfo, so it shows the lives the layer was constructed with
            // until RefreshGameInfo changes the text.
            LivesLabel = LabelCreator.CreateLabel(AppResources.Lives.ToUpper() + " " + CurrentGameInfo.Lives,
                                                   "fonts/Montserrat-SemiBold.ttf",
                                                   20.0f,
                                                   horizontalAlignment: CCTextAlignment.Left);
            LivesLabel.AnchorPoint = new CCPoint(0.5f, 0.5f);
            // A fixed position. The host layer places its add-lives button relative to this label,
            // so moving the label moves that button too.
            LivesLabel.Position = new CCPoint(300f, 150);
            AddChild(LivesLabel);

            // Deferred so that the tutorial is added after the other assets. The flag is set and
            // saved with Data.Write, so the tutorial opens on its own only once per player.
            ScheduleOnce(delta =>
            {
                if (GlobalVariables.CurrentPlayer.MultiplayerBattleManualFirstTime == false)
                {
                    GlobalVariables.CurrentPlayer.MultiplayerBattleManualFirstTime = true;
                    InfoButtonClicked(this, null);
                    Data.Write();
                }
            }, 0.01f);

            AppAnalytics.SetScreenName("MultiplayerBattle", "MultiplayerBattleClass");
        }

        protected override void AdjustFor16To9()
        {
            base.AdjustFor16To9();

            // Only the circle gets a new fixed position. The outline, icons and labels are
            // recomputed with the same offsets used in AddAssets; subtracting (100, 0) matches
            // adding (-100, 0).
            WeaponCircle.Position = new CCPoint(777, 296);

            WeaponCircleOutline.Position = WeaponCircle.Position;
            TopActionLogo.Position = WeaponCircle.Position + new CCPoint(-WeaponCircle.ContentSize.Width / 2f + 10f, 55f);
            TopActionLabel.Position = TopActionLogo.Position - new CCPoint(100f, 0f);
            BottomActionLogo.Position = WeaponCircle.Position + new CCPoint(-WeaponCircle.ContentSize.Width / 2f + 10f, -55f);
            BottomActionLabel.Position = BottomActionLogo.Position - new CCPoint(100f, 0f);
        }

        public void RefreshGameInfo() 
        {
            // Relies on the LivesLabel created in AddAssets, so it must not be called before the
            // assets exist.
            LivesLabel.Text = AppResources.Lives + " " + CurrentGameInfo.Lives;
        }

        protected override void InfoButtonClicked(object sender, EventArgs e)
        {
            List<TutorialScene> availableScenes = new List<TutorialScene>();

            availableScenes.Add(new VideoTutorialScene("https://tutorial-videos.example/battle"));

            availableScenes.Add(new WifiConnectionScene());

            availableScenes.Add(new ChangeColorBattleScene());

            availableScenes.Add(new ChangeLivesBattleScene());

            availableScenes.Add(new MachineGunBattleScene());

            availableScenes.Add(new ChaosRocketBattleScene());

            availableScenes.Add(new AgainstBattleScene());

            availableScenes.Add(new StartFightBattleScene());

            // The scenes are passed to the window in the order they were added. A z-order of 1000
            // keeps the window above the lobby elements.
            TutorialWindow tutorial = new TutorialWindow(availableScenes.ToArray());
            AddChild(tutorial, 1000);
        }
    }
}

/*
 * Abstract base for a base-conquer game screen. It builds the player health bar, the back,
 * settings and info buttons, and the two fire buttons of an ActionButton, and leaves the shot
 * handlers and Reset empty for a subclass to override. A poll every 0.3 s hides and disables the
 * three menu buttons whenever the drone reports that it is flying. On the player's first visit it
 * opens the tutorial pages once and saves that they were shown. GameInfo, stored by the
 * constructor, supplies the level settings to this class and to subclasses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;

using System.Timers;
using CocosSharp;

namespace WelmeZo
{
    public abstract class BaseConquerLayerBase : CCLayer, IGameLayerInterface
    {
        FancyButton BackspaceButton;
        FancyButton SettingsButton;
        FancyButton InfoButton;
        ActionButton ActionButton;
        protected FireButton HeavyShotButton;
        protected FireButton LightShotButton;

        protected HealthBar PlayerHealthBar;

        protected BaseConquerGameInfo GameInfo;

        public BaseConquerLayerBase(BaseConquerGameInfo gameInfo)
        {
            this.GameInfo = gameInfo;
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();
            AddAssets();
            AddButtons();

            // The assets and buttons are created above before this poll starts, because the poll
            // uses the menu buttons.
            Schedule(ScheduelueButtonHiding, 0.3f);

            GlobalVariables.ControlScreenLayer.PopInForMultiplayer();
            // GameInfo.LevelID is used as an index into the saved level list, so it must be within
            // that list's range.
            AppAnalytics.SetScreenName(GlobalVariables.CurrentPlayer.BaseConquerLevels.Levels[GameInfo.LevelID].LevelName, "BaseConquerClass");

            // Once the flag is set true, the tutorial is not opened automatically again. Opening
            // is deferred with ScheduleOnce, so it runs from the scheduler after AddedToScene
            // returns, and Data.Write then saves the flag.
            if (!GlobalVariables.CurrentPlayer.BaseConquerFirstTime)
            {
                ScheduleOnce(delta =>
                {
                    GlobalVariables.CurrentPlayer.BaseConquerFirstTime = true;

                    HandleInfoClick(this, null);

                    Data.Write();

                }, 0.01f);
            }
        }

        void AddAssets()
        {
            // The bar holds one slot per life from GameInfo; BaseConquerLayer lowers it on each
            // hit.
            PlayerHealthBar = new HealthBar(GameInfo.PlayerLivesCount);
            PlayerHealthBar.Position = new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MaxY - 50);
            AddChild(PlayerHealthBar);
        }

        void AddButtons()
        {
            BackspaceButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon, "images/APKA DATA/BUTTON ICONS/exit");
            BackspaceButton.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 45, VisibleBoundsWorldspace.MaxY - 55);
            BackspaceButton.Click_ended += HandleBackspaceClick;
            AddChild(BackspaceButton);

            SettingsButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon, "images/APKA DATA/BUTTON ICONS/settings");
            SettingsButton.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 60, VisibleBoundsWorldspace.MaxY - 55);
            SettingsButton.Click_ended += HandleSettingsClick;
            AddChild(SettingsButton);

            InfoButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon, "images/APKA DATA/BUTTON ICONS/info");
            InfoButton.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 160, VisibleBoundsWorldspace.MaxY - 55);
            InfoButton.Click_ended += HandleInfoClick;
            AddChild(InfoButton);

            // Fire buttons
            ActionButton = new ActionButton(false, "ACTION BUTTON/1 BLACK");
            ActionButton.SetPosition(VisibleBoundsWorldspace);
            AddChild(ActionButton);

            // The top button fires heavy shots and the bottom button light shots; each takes its
            // cooldown from GameInfo.
            HeavyShotButton = ActionButton.TopButton;
            HeavyShotButton.Cooldown = GameInfo.PlayerHeavyShotCooldown;
            HeavyShotButton.SetSound("MissileShoot");
            HeavyShotButton.ChangeLogoSprite("images/APKA DATA/BUTTON ICONS/icon_rocket.png", 2);
            HeavyShotButton.Click_ended += HandleHeavyShotClick;

            // A level can switch the heavy shot off, but the button stays wired to its handler.
            if (GameInfo.DisableHeavyShot)
            {
                HeavyShotButton.Disable();
            }

            LightShotButton = ActionButton.BottomButton;
            LightShotButton.Cooldown = GameInfo.PlayerLightShotCooldown;
            LightShotButton.SetSound("CannonLight");
            LightShotButton.ChangeLogoSprite("images/APKA DATA/BUTTON ICONS/icon_weapon.png", 2);
            LightShotButton.Click_ended += HandleLightShotClick;
        }

        void ScheduelueButtonHiding(float delta)
        {
            // The menu buttons are usable only while the drone is on the ground, so the player
            // cannot leave or open settings in mid-flight.
            if (App.BLEMessage.MwGui.isFlying == 0)
            {
                BackspaceButton.Enable();
                BackspaceButton.Visible = true;

                SettingsButton.Enable();
                SettingsButton.Visible = true;

                InfoButton.Enable();
                InfoButton.Visible = true;
            }
            else
            {
                BackspaceButton.Disable();
                BackspaceButton.Visible = false;

                SettingsButton.Disable();
                SettingsButton.Visible = false;

                InfoButton.Disable();
                InfoButton.Visible = false;
            }
        }

        void HandleBackspaceClick(object sender, EventArgs e)
        {
            ReplaceLayer(new BaseConquareLevelLayer());
        }

        void HandleSettingsClick(object sender, EventArgs e)
        {
            // A z-order of 1000 keeps the settings overlay above the other children of this layer.
            AddChild(new SettingsLayer(true), 1000);
        }

        void HandleInfoClick(object sender, EventArgs e)
        {
            var tutorialList = new List<TutorialScene>();
            tutorialList.Add(new BaseConquerDontCharge());
            tutorialList.Add(new TurnOnTheBaseTutorialScene());
            tutorialList.Add(new TurnOnBaseConquerBase());
            tutorialList.Add(new BaseConquerSetup());
            tutorialList.Add(new BaseConquerStart());
            tutorialList.Add(new ShootBaseConquer());
            tutorialList.Add(new DefendBaseConquer());
            tutorialList.Add(new BaseConquerWin());
            tutorialList.Add(new BaseConquerResetBase());

            // Uses the same z-order of 1000 as settings, so the tutorial draws above the game
            // controls.
            AddChild(new TutorialWindow(tutorialList.ToArray()), 1000);
        }

        /// <summary>
        /// These are empty hooks here; BaseConquerLayer overrides both to fire through its game
        /// logic.
        /// </summary>
        protected virtual void HandleLightShotClick(object sender, EventArgs e)
        {
        }

        protected virtual void HandleHeavyShotClick(object sender, EventArgs e)
        {
        }

        #region IGameLayerInterface implementation

        public void PopIn()
        {
        }

        /// <summary>
        /// Removes the layer with cleanup, then disposes it; in BaseConquerLayer that also detaches
        /// and disposes the game logic.
        /// </summary>
        public void PopOut()
        {
            RemoveFromParent(true);
            Dispose();
        }

        public virtual void Reset()
        {
        }

        public void ReplaceLayer(CCLayer new_layer)
        {
            // ToList takes a snapshot because PopOut removes children during the loop; every child
            // is cast to IGameLayerInterface, so each child of the scene must implement it.
            foreach (IGameLayerInterface child in GlobalVariables.ControlCocosSharpScene.Children.ToList())
            {
                if (child != new_layer)
                    child.PopOut();
            }

            if (!GlobalVariables.ControlCocosSharpScene.Children.Contains(new_layer))
                GlobalVariables.ControlCocosSharpScene.AddChild(new_layer);
        }

        /// <summary>
        /// Pauses the shared control screen layer and its listeners, then this layer; the false
        /// argument pauses only this node's own listeners, not those of its children.
        /// </summary>
        public void PauseLayer()
        {
            GlobalVariables.ControlScreenLayer.Pause();
            GlobalVariables.ControlScreenLayer.PauseListeners(true);

            Pause();
            PauseListeners(false);
        }

        /// <summary>
        /// Resumes the control screen layer first, then this layer together with the listeners of
        /// its children.
        /// </summary>
        public void ResumeLayer()
        {
            GlobalVariables.ControlScreenLayer.Resume();
            GlobalVariables.ControlScreenLayer.ResumeListeners(true);

            Resume();
            ResumeListeners(true);
        }
        #endregion IGameLayerInterface implementation
    }
}

/*
 * Shows the end-of-round overlay for a base-conquer game, built from a BaseConquerGameInfo and a
 * success flag. When the overlay is added, it draws the background, outline, status, level name
 * and, on success, the reward. It also records the result in the player's level progress, plays a
 * result sound, and pauses both the control screen layer and its parent. OK resumes the control
 * screen and asks a BaseConquerLayer parent to switch to the level layer. Try Again resets the
 * parent and calls PopOut, which resumes everything and removes and disposes the overlay.
 */
using System;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
    public class BaseConquerFinishedLayer : CCLayer, IGameLayerInterface
    {
        // Used object
        MovingBackground Background;
        PlayerColorSprite OutlineSprite;
        FancyButton OKButton, TryAgainButton;
        CCLabel MissionStatusLabel, MissionNameLabel;
        FreeFlightMissionAttribute RewardAttribute;

        // Var
        BaseConquerGameInfo GameInfo;
        /// <summary>
        /// This flag decides the sound, outline frame, status text, reward display and award, and
        /// whether Try Again is shown.
        /// </summary>
        bool Success;

        public BaseConquerFinishedLayer(BaseConquerGameInfo gameInfo, bool success)
        {
            this.GameInfo = gameInfo;
            this.Success = success;
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            // Assets are added before the buttons, so the buttons are added as later children and
            // draw over the background and outline.
            AddAssets();
            AddButtons();

            if (Success)
                GlobalVariables.AudioEngine.PlaySound("missionCompleted.mp3");
            else
                GlobalVariables.AudioEngine.PlaySound("missionFailed.mp3");

            // Pause whole game
            GlobalVariables.ControlScreenLayer.Pause();
            // These calls pause actions and, recursively, the listeners of the control screen and
            // the parent; HandleOKClick and PopOut undo them.
            GlobalVariables.ControlScreenLayer.PauseListeners(true);

            // The layer must already have a parent here, because Parent is used without a null
            // check.
            Parent.Pause();
            Parent.PauseListeners(true);
        }

        void AddAssets()
        {
            // Add bacground
            Background = new MovingBackground();
            Background.Position = VisibleBoundsWorldspace.Center;
            AddChild(Background);

            // Add outline sprite
            var frame = Success ? AssetList.FreeMissionSuccess : AssetList.FreeMissionFailed;
            OutlineSprite = new PlayerColorSprite(frame);
            OutlineSprite.Position = ContentSize.Center;
            AddChild(OutlineSprite);

            // Add status label
            MissionStatusLabel = LabelCreator.CreateLabel(AppResources.YouFailed.ToUpper() + "!", GlobalVariables.MontserratSemibold, 45, CCTextAlignment.Center);
            MissionStatusLabel.Position = ContentSize.Center;
            AddChild(MissionStatusLabel);

            if (Success)
                MissionStatusLabel.Text = AppResources.Done.ToUpper() + "!";

            // Mission name label
            MissionNameLabel = LabelCreator.CreateLabel("Base Counquer ".ToUpper() + GameInfo.RealLevelID, GlobalVariables.MontserratSemibold, 30, CCTextAlignment.Center);
            MissionNameLabel.Position = new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MidY + 150);
            MissionNameLabel.Color = GlobalVariables.CurrentPlayer.GetColor();
            AddChild(MissionNameLabel);

            // Add reward and show it only for victory
            RewardAttribute = new FreeFlightMissionAttribute(AssetList.StatsCredits, "+" + GameInfo.Reward.ToString() + " " + AppResources.Credits.ToUpper(), 15);
            // The left-middle anchor makes the text start at MidX - 100 and extend to the right.
            RewardAttribute.AnchorPoint = new CCPoint(0, 0.5f);
            RewardAttribute.Position = new CCPoint(VisibleBoundsWorldspace.MidX - 100, VisibleBoundsWorldspace.MidY - 125);

            if (Success) AddChild(RewardAttribute);

            // Award currency and unlock another level
            if (Success)
            {
                // Credits and progress are recorded as soon as the overlay is added, before any
                // button is pressed.
                GlobalVariables.CurrentPlayer.PlayerMissionSystem.AwardCurrency(GameInfo.Reward, true);

                // Unlock other level and save as complete
                SinglePlayerLevels levels = GlobalVariables.CurrentPlayer.BaseConquerLevels;
                // The level stored under LevelID gets score 3. The level whose ID equals
                // RealLevelID is unlocked only while RealLevelID is below LevelCount; with
                // LevelCount 10, a RealLevelID of 10 unlocks nothing.
                levels.GetLevelByID(GameInfo.LevelID).SetScore(3);
                if (GameInfo.RealLevelID < levels.LevelCount)
                    levels.GetLevelByID(GameInfo.RealLevelID).Unlock();
            }
        }

        void AddButtons()
        {
            // Add OK button
            OKButton = FancyButton.FancyButtonFactory(FancyButtonType.Wide, FancyButtonVisual.Text, AppResources.Ok.ToUpper());
            // OK sits 200 points from the right edge and Try Again 275 points further left at MaxX
            // - 475, both 60 points above the bottom.
            OKButton.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 200, VisibleBoundsWorldspace.MinY + 60);
            OKButton.Click_ended += HandleOKClick;
            AddChild(OKButton);

            // Add Try_Again button
            TryAgainButton = FancyButton.FancyButtonFactory(FancyButtonType.Wide, FancyButtonVisual.Text, AppResources.TryAgain.ToUpper());
            TryAgainButton.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 475, VisibleBoundsWorldspace.MinY + 60);
            TryAgainButton.Click_ended += HandleTryAgainButton;
            // Try Again is created and wired in every case, but it is only shown after a failure.
            if (!Success) AddChild(TryAgainButton);
        }

        void HandleOKClick(object sender, EventArgs e)
        {
            // Only the control screen is resumed here, not the parent. When the parent is a
            // BaseConquerLayer, it is asked to swap in a new BaseConquareLevelLayer; otherwise the
            // overlay stays where it is.
            GlobalVariables.ControlScreenLayer.Resume();
            GlobalVariables.ControlScreenLayer.ResumeListeners(true);

            if(Parent is BaseConquerLayer)
                (Parent as BaseConquerLayer).ReplaceLayer(new BaseConquareLevelLayer());
        }

        void HandleTryAgainButton(object sender, EventArgs e)
        {
            // The parent is reset before PopOut, because PopOut detaches this layer and Parent
            // must still be set when it is used.
            if (Parent is IGameLayerInterface)
                (Parent as IGameLayerInterface).Reset();

            PopOut();
        }

        // Layer Interface methods ---------------------------------------------------------------
        public void PopIn()
        {
            // No pop in animation yet
        }

        /// <summary>
        /// Undoes the pauses made in AddedToScene, then detaches and disposes the overlay; it reads
        /// Parent before RemoveFromParent, so it must run while the layer is still attached.
        /// </summary>
        public void PopOut()
        {
            GlobalVariables.ControlScreenLayer.Resume();
            GlobalVariables.ControlScreenLayer.ResumeListeners(true);

            Parent.Resume();
            Parent.ResumeListeners(true);

            RemoveFromParent(true);
            // Disposal follows removal, so the layer must not be used after PopOut returns.
            Dispose();
        }

        public void Reset()
        {
            // This layer should not be reseted
        }
    }
}

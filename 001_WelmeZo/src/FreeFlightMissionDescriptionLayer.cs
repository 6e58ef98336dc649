/*
 * Builds a full-screen detail view for one mission, with its name, the player's currency,
 * navigation buttons, a description, attributes and requirement icons. Everything is created in
 * AddedToScene in a fixed order, because later steps read positions set by earlier ones, and
 * RepositionFor16x9 runs last to override some of them. While the view is shown, its parent is
 * paused; PopOut resumes the parent and disposes the layer. Starting needs a connected Bluetooth
 * LE link: it resets the control screen's timer, makes the mission active, sets it up, starts the
 * countdown and asks the parent to pop out.
 */
using System;
using CocosSharp;

namespace WelmeZo
{
    public class FreeFlightMissionDescriptionLayer : CCLayer, IGameLayerInterface
    {
        CCSprite BackgroundSprite;
        CCSprite OutlineSprite;
        CCSprite DescriptionSprite;

        FancyButton BackspaceButton;
        FancyButton SettingsButton;
        FancyButton InfoButton;

        CCLabel MissionNameLabel;
        CCLabel CurrencyLabel;
        CCSprite CurrencyLogo;

        FancyButton StartButton;

        CCLabel DescriptionLabel;

        FreeFlightMissionAttribute InfoAttribute;
        FreeFlightMissionAttribute TimeAttribute;
        FreeFlightMissionAttribute RewardAttribute;

        CCLabel RequirementsLabel;

        CCSprite DroneSprite;
        CCSprite BaseSprite;
        CCSprite BatterySprite;
        CCSprite ManualSprite;
        CCSprite SpaceSprite;

        /// <summary>
        /// The mission whose data fills every label here; it becomes the player's active mission on
        /// start.
        /// </summary>
        MissionBase Mission;

        /// <summary>
        /// Only stores the mission; building waits for AddedToScene, where Parent and the visible
        /// bounds used for layout are available.
        /// </summary>
        public FreeFlightMissionDescriptionLayer(MissionBase mission)
        {
            Mission = mission;
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            // The order matters: AddRequirements reads RewardAttribute.PositionY set in
            // AddAttributes, and RepositionFor16x9 moves DescriptionSprite and StartButton, so it
            // must follow AddButtons and AddDescription.
            AddAssets();
            AddButtons();
            AddDescription();
            AddAttributes();
            AddRequirements();

            RepositionFor16x9();

            // Pauses the parent's scheduled actions and, with true, its listeners and those of its
            // children; PopOut undoes both.
            Parent.Pause();
            Parent.PauseListeners(true);
        }

        void AddAssets()
        {
            BackgroundSprite = new CCSprite("Background/background1.jpg");
            BackgroundSprite.Position = VisibleBoundsWorldspace.Center;

            // Only the 16:10 layout scales the background; other resolutions draw it at its native
            // size.
            if (GlobalVariables.ScreenResolution == Resolution.Res16x10)
            {
                BackgroundSprite.Scale = 1.11f;
            }

            AddChild(BackgroundSprite);

            OutlineSprite = new CCSprite("FREE FLIGHT MISSIONS/mission_detail_outline.png");
            OutlineSprite.Position = VisibleBoundsWorldspace.Center;
            // The outline uses the same player colour as the attribute icons.
            OutlineSprite.Color = GlobalVariables.CurrentPlayer.GetColor();
            AddChild(OutlineSprite);

            MissionNameLabel = LabelCreator.CreateLabel(Mission.MissionName, "fonts/Montserrat-SemiBold.ttf", 30, CCTextAlignment.Center);
            MissionNameLabel.AnchorPoint = new CCPoint(0, 0.5f);
            MissionNameLabel.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 100, VisibleBoundsWorldspace.MaxY - 50);
            AddChild(MissionNameLabel);

            // CURRENCY
            CurrencyLabel = LabelCreator.CreateLabel(GlobalVariables.CurrentPlayer.PlayerMissionSystem.Currency.ToString(),
            "fonts/Montserrat-SemiBold.ttf", 30, CCTextAlignment.Left);
            // The label starts 350 units left of the right edge and the logo 400, so the logo sits
            // 50 units to its left; both use z-order 20, drawing above children added with the
            // default z-order.
            CurrencyLabel.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 350, VisibleBoundsWorldspace.MaxY - 58);
            CurrencyLabel.AnchorPoint = new CCPoint(0, 0.5f);
            AddChild(CurrencyLabel, 20);

            CurrencyLogo = new CCSprite("images/MissionSystemImages/CurrencyLogo.png");
            CurrencyLogo.Scale = 0.1f;
            CurrencyLogo.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 400, VisibleBoundsWorldspace.MaxY - 58);
            AddChild(CurrencyLogo, 20);

            // Spins the logo one full turn every 2 seconds, with no end.
            CurrencyLogo.RepeatForever(new CCRotateBy(2, 360));
        }

        void AddButtons()
        {
            // The exit button closes this layer through PopOut.
            BackspaceButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon, "images/APKA DATA/BUTTON ICONS/exit");
            BackspaceButton.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 45, VisibleBoundsWorldspace.MaxY - 55);
            BackspaceButton.Click_ended += HandleBackspaceClick;
            AddChild(BackspaceButton);

            // Settings opens as a child at z-order 1000, above everything else on this layer.
            SettingsButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon, "images/APKA DATA/BUTTON ICONS/settings");
            SettingsButton.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 45, VisibleBoundsWorldspace.MaxY - 55);
            AddChild(SettingsButton);
            SettingsButton.Click_ended += HandleSettingsClicked;

            InfoButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon, "images/APKA DATA/BUTTON ICONS/info");
            InfoButton.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 150, VisibleBoundsWorldspace.MaxY - 55);
            AddChild(InfoButton);
            InfoButton.Click_ended += HandleInfoClicked;

            // The start label comes from the localized resources, upper-cased.
            StartButton = FancyButton.FancyButtonFactory(FancyButtonType.Wide, FancyButtonVisual.Text, Localization.Resx.AppResources.Play.ToUpper());
            StartButton.Position = new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MinY + 100);
            StartButton.Click_ended += StartButtonClicked;
            AddChild(StartButton);
        }

        void AddDescription()
        {
            // The description is left-anchored 35 units right of the centre and 140 units above
            // the middle.
            DescriptionLabel = LabelCreator.CreateLabel(Mission.Description, "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Center);
            DescriptionLabel.AnchorPoint = new CCPoint(0, 0.5f);
            DescriptionLabel.Position = new CCPoint(VisibleBoundsWorldspace.MidX + 35, VisibleBoundsWorldspace.MidY + 140);
            AddChild(DescriptionLabel);

            // Each of the four mission types maps to its own illustration, shown at the left of
            // the screen.
            switch (Mission.MissionType)
            {
                case MissionType.Speed:
                    DescriptionSprite = new CCSprite("images/APKA DATA/FREE FLIGHT MISSIONS/MISSION DESCRIPTION/mission_description_speed.png");
                    break;
                case MissionType.Height:
                    DescriptionSprite = new CCSprite("images/APKA DATA/FREE FLIGHT MISSIONS/MISSION DESCRIPTION/mission_description_altitude.png");
                    break;
                case MissionType.Distance:
                    DescriptionSprite = new CCSprite("images/APKA DATA/FREE FLIGHT MISSIONS/MISSION DESCRIPTION/mission_description_distance.png");
                    break;
                case MissionType.Flip:
                    DescriptionSprite = new CCSprite("images/APKA DATA/FREE FLIGHT MISSIONS/MISSION DESCRIPTION/mission_description_flips");
                    break;
            }

            DescriptionSprite.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 275, VisibleBoundsWorldspace.MidY);
            AddChild(DescriptionSprite);
        }

        void AddAttributes()
        {
            // All three attributes share a left edge at MidX + 75 and stack downward 50 units
            // apart, each placed from the previous one's Y; for example, with MidY 384 they sit at
            // 384, 334 and 284.
            float Xpos = VisibleBoundsWorldspace.MidX + 75;

            InfoAttribute = new FreeFlightMissionAttribute("images/APKA DATA/FREE FLIGHT MISSIONS/mission_info_icon.png", Mission.Info, 15);
            InfoAttribute.AnchorPoint = new CCPoint(0, 0.5f);
            InfoAttribute.Position = new CCPoint(Xpos, VisibleBoundsWorldspace.MidY);
            AddChild(InfoAttribute);

            // MissionDuration is divided by 1000 for the seconds text, so 30000 shows "30
            // SECONDS"; StartButtonClicked passes the same value to the mission timer.
            TimeAttribute = new FreeFlightMissionAttribute("images/APKA DATA/FREE FLIGHT MISSIONS/mission_time_icon.png", Mission.MissionDuration / 1000 + " SECONDS", 15);
            TimeAttribute.AnchorPoint = new CCPoint(0, 0.5f);
            TimeAttribute.Position = new CCPoint(Xpos, InfoAttribute.PositionY - 50);
            AddChild(TimeAttribute);

            RewardAttribute = new FreeFlightMissionAttribute("images/APKA DATA/FREE FLIGHT MISSIONS/mission_credit_icon.png", "+" + Mission.Reward.ToString() + " CREDITS", 15);
            RewardAttribute.AnchorPoint = new CCPoint(0, 0.5f);
            RewardAttribute.Position = new CCPoint(Xpos, TimeAttribute.PositionY - 50);
            AddChild(RewardAttribute);
        }

        void AddRequirements()
        {
            // The heading continues the attribute column 50 units below the reward line (234 in
            // the example above), so it needs RewardAttribute already placed.
            RequirementsLabel = LabelCreator.CreateLabel(Localization.Resx.AppResources.WhatYouNeed.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 30, CCTextAlignment.Center);
            RequirementsLabel.AnchorPoint = new CCPoint(0, 0.5f);
            RequirementsLabel.Position = new CCPoint(VisibleBoundsWorldspace.MidX + 75, RewardAttribute.PositionY - 50);
            AddChild(RequirementsLabel);

            // The five icons go left to right, 75 units apart, starting at the heading's X, in a
            // row 50 units below the heading.
            float paddingX = 75;

            DroneSprite = new CCSprite("images/APKA DATA/FREE FLIGHT MISSIONS/MISSION DESCRIPTION/mission_description_drone_icon.png");
            DroneSprite.AnchorPoint = new CCPoint(0, 0.5f);
            DroneSprite.Position = new CCPoint(RequirementsLabel.PositionX, RequirementsLabel.PositionY - 50);
            AddChild(DroneSprite);

            BaseSprite = new CCSprite("images/APKA DATA/FREE FLIGHT MISSIONS/MISSION DESCRIPTION/mission_description_base_icon.png");
            BaseSprite.AnchorPoint = new CCPoint(0, 0.5f);
            BaseSprite.Position = new CCPoint(DroneSprite.PositionX + paddingX, RequirementsLabel.PositionY - 50);
            AddChild(BaseSprite);

            BatterySprite = new CCSprite("images/APKA DATA/FREE FLIGHT MISSIONS/MISSION DESCRIPTION/mission_description_battery_icon.png");
            BatterySprite.AnchorPoint = new CCPoint(0, 0.5f);
            BatterySprite.Position = new CCPoint(BaseSprite.PositionX + paddingX, RequirementsLabel.PositionY - 50);
            AddChild(BatterySprite);

            ManualSprite = new CCSprite("images/APKA DATA/FREE FLIGHT MISSIONS/MISSION DESCRIPTION/mission_description_manual_icon.png");
            ManualSprite.AnchorPoint = new CCPoint(0, 0.5f);
            ManualSprite.Position = new CCPoint(BatterySprite.PositionX + paddingX, RequirementsLabel.PositionY - 50);
            AddChild(ManualSprite);

            SpaceSprite = new CCSprite("images/APKA DATA/FREE FLIGHT MISSIONS/MISSION DESCRIPTION/mission_description_space_icon.png");
            SpaceSprite.AnchorPoint = new CCPoint(0, 0.5f);
            SpaceSprite.Position = new CCPoint(ManualSprite.PositionX + paddingX, RequirementsLabel.PositionY - 50);
            AddChild(SpaceSprite);

            // Icons for requirements this mission does not need are greyed out with a (100, 100,
            // 100) tint; needed ones keep their default colour.
            if (!Mission.DroneRequirement)
            {
                DroneSprite.Color = new CCColor3B(100, 100, 100);
            }
            if (!Mission.BaseRequirement)
            {
                BaseSprite.Color = new CCColor3B(100, 100, 100);
            }
            if (!Mission.BatteryRequirement)
            {
                BatterySprite.Color = new CCColor3B(100, 100, 100);
            }
            if (!Mission.ManualRequirement)
            {
                ManualSprite.Color = new CCColor3B(100, 100, 100);
            }
            if (!Mission.SpaceRequirement)
            {
                SpaceSprite.Color = new CCColor3B(100, 100, 100);
            }
        }

        /// <summary>
        /// Only 16:9 and 16:10 screens are changed: the illustration moves 25 units further right
        /// and the start button drops to 50 above the bottom. 16:10 then raises the button by 30 to
        /// 80, and other resolutions keep the positions from AddButtons and AddDescription.
        /// </summary>
        void RepositionFor16x9()
        {
            if (GlobalVariables.ScreenResolution == Resolution.Res16x9 || GlobalVariables.ScreenResolution == Resolution.Res16x10)
            {
                DescriptionSprite.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 300, VisibleBoundsWorldspace.MidY);
                StartButton.Position = new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MinY + 50);

                if (GlobalVariables.ScreenResolution == Resolution.Res16x10)
                {
                    StartButton.PositionY += 30;
                }
            }
        }

        void HandleBackspaceClick(Object sender, EventArgs e)
        {
            PopOut();
        }

        void HandleSettingsClicked(Object sender, EventArgs e)
        {
            AddChild(new SettingsLayer(false), 1000);
        }

        void HandleInfoClicked(Object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Starting needs a connected drone link; otherwise the localized connect prompt is both
        /// spoken and shown as a message, and nothing else changes.
        /// </summary>
        void StartButtonClicked(Object sender, EventArgs e)
        {
            if (App.BluetoothLE.Connected)
            {
                GlobalVariables.AudioEngine.PlaySound("missionAccepted.mp3");

                // The timer gets the duration cast to int and is reset before the mission is made
                // active and the countdown begins.
                GlobalVariables.ControlScreenLayer.MissionTimerLabel.StartingValue = (int)Mission.MissionDuration;
                GlobalVariables.ControlScreenLayer.MissionTimerLabel.resetTimer();

                GlobalVariables.CurrentPlayer.PlayerMissionSystem.ActiveMission = Mission;
                Mission.SetupMission();

                GlobalVariables.ControlScreenLayer.StartCountdown();

                // When opened from FreeFlightMissionInfo, the parent is the
                // ChooseFreeFlightMissionLayer; it is popped out only if it implements
                // IGameLayerInterface.
                if (Parent is IGameLayerInterface)
                {
                    (Parent as IGameLayerInterface).PopOut();
                }
            }
            else
            {
                Speaker.speak(Localization.Resx.AppResources.ConnectDrone);
                MessageIndicator.GenerateMessageIndicator(Localization.Resx.AppResources.ConnectDrone.ToUpper(), 1f);
            }
        }

        public void PopIn()
        {

        }

        /// <summary>
        /// Parent is used before RemoveFromParent, which detaches this layer from it; after Dispose
        /// the layer must not be reused.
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

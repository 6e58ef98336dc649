/*
 * Builds a card for one mission: its name, a two-layer illustration for its type, three attributes
 * and a Play button, laid out top-down from the node's origin when it joins a scene. Each element
 * is placed relative to the one above, so the creation order in AddedToScene matters, and
 * RepositionFor16x9 then tightens the spacing on 16:9 and 16:10 screens. Play opens a
 * FreeFlightMissionDescriptionLayer on the parent, but only when the parent is a
 * ChooseFreeFlightMissionLayer.
 */
using System;
using CocosSharp;

namespace WelmeZo
{
    public class FreeFlightMissionInfo : CCNode
    {
        CCLabel MissionNameLabel;
        CCSprite MissionBackSprite;
        CCSprite MissionFrontSprite;

        FreeFlightMissionAttribute InfoAttribute;
        FreeFlightMissionAttribute TimeAttribute;
        FreeFlightMissionAttribute RewardAttribute;

        FancyButton PlayButton;

        /// <summary>
        /// The mission shown on this card; it is handed on to the description layer when Play is
        /// pressed.
        /// </summary>
        MissionBase Mission;

        public FreeFlightMissionInfo(MissionBase mission)
        {
            Mission = mission;
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            // The label starts with empty text at the origin; AddMissionSprite fills in the name,
            // and every other element is positioned from this label.
            MissionNameLabel = LabelCreator.CreateLabel("", "fonts/Montserrat-SemiBold.ttf", 30, CCTextAlignment.Center);
            MissionNameLabel.Position = new CCPoint(0, 0);
            AddChild(MissionNameLabel);

            AddMissionSprite();
            AddAttributes();
            AddPlayButton();

            RepositionFor16x9();
        }

        void AddMissionSprite()
        {

            // A mission type with no case here leaves both sprites null, which the null checks
            // below handle.
            switch (Mission.MissionType)
            {
                case MissionType.Speed:
                    MissionBackSprite = new CCSprite("images/APKA DATA/FREE FLIGHT MISSIONS/mission_speed_background.png");
                    MissionFrontSprite = new CCSprite("images/APKA DATA/FREE FLIGHT MISSIONS/mission_speed_drone.png");
                    break;
                case MissionType.Distance:
                    MissionBackSprite = new CCSprite("images/APKA DATA/FREE FLIGHT MISSIONS/mission_distance_background.png");
                    MissionFrontSprite = new CCSprite("images/APKA DATA/FREE FLIGHT MISSIONS/mission_distance_drone.png");
                    break;
                case MissionType.Height:
                    MissionBackSprite = new CCSprite("images/APKA DATA/FREE FLIGHT MISSIONS/mission_height_background.png");
                    MissionFrontSprite = new CCSprite("images/APKA DATA/FREE FLIGHT MISSIONS/mission_height_drone.png");
                    break;
                case MissionType.Flip:
                    MissionBackSprite = new CCSprite("images/APKA DATA/FREE FLIGHT MISSIONS/mission_flip_background.png");
                    MissionFrontSprite = new CCSprite("images/APKA DATA/FREE FLIGHT MISSIONS/mission_flip_drone.png");
                    break;
            }

            MissionNameLabel.Text = Mission.MissionName;

            if (MissionBackSprite != null)
            {
                // Both sprites share one spot 130 units below the name; only the back one takes
                // the player's colour, and the front one is drawn over it because it is added
                // later at the same z-order.
                MissionBackSprite.Position = new CCPoint(MissionNameLabel.PositionX, MissionNameLabel.PositionY - 130);
                MissionBackSprite.Color = GlobalVariables.CurrentPlayer.GetColor();
                AddChild(MissionBackSprite);
            }

            if (MissionFrontSprite != null)
            {
                MissionFrontSprite.Position = new CCPoint(MissionNameLabel.PositionX, MissionNameLabel.PositionY - 130);
                AddChild(MissionFrontSprite);
            }
        }

        void AddAttributes()
        {
            // The attributes form a column at x = -100, starting 130 units below the illustration
            // and spaced 50 apart; with the name at 0 the illustration is at -130, Info at -260,
            // Time at -310 and Reward at -360.
            float Xpos = -100;

            InfoAttribute = new FreeFlightMissionAttribute("images/APKA DATA/FREE FLIGHT MISSIONS/mission_info_icon.png", Mission.Info, 15);
            InfoAttribute.Position = new CCPoint(Xpos, MissionFrontSprite.PositionY - 130);
            AddChild(InfoAttribute);

            // The duration is divided by 1000 for the seconds text, so 30000 shows "30 SECONDS".
            TimeAttribute = new FreeFlightMissionAttribute("images/APKA DATA/FREE FLIGHT MISSIONS/mission_time_icon.png", Mission.MissionDuration / 1000 + " SECONDS", 15);
            TimeAttribute.Position = new CCPoint(Xpos, InfoAttribute.PositionY - 50);
            AddChild(TimeAttribute);

            RewardAttribute = new FreeFlightMissionAttribute("images/APKA DATA/FREE FLIGHT MISSIONS/mission_credit_icon.png", "+" + Mission.Reward.ToString() + " CREDITS", 15);
            RewardAttribute.Position = new CCPoint(Xpos, TimeAttribute.PositionY - 50);
            AddChild(RewardAttribute);
        }

        void AddPlayButton()
        {
            PlayButton = FancyButton.FancyButtonFactory(FancyButtonType.Wide, FancyButtonVisual.Text, Localization.Resx.AppResources.Play.ToUpper(), 1);
            // Play goes 150 units below the reward line, at -510 in the example above, centred
            // under the name.
            PlayButton.Position = new CCPoint(MissionNameLabel.PositionX, RewardAttribute.PositionY - 150);
            PlayButton.Click_ended += PlayButtonClicked;
            AddChild(PlayButton);
        }

        /// <summary>
        /// On 16:9 and 16:10 screens the column moves up: Info at -230, Time at -280, Reward at
        /// -330 and Play at -415. On 16:10, Play then drops by 25 to -440.
        /// </summary>
        void RepositionFor16x9()
        {
            if (GlobalVariables.ScreenResolution == Resolution.Res16x9 || GlobalVariables.ScreenResolution == Resolution.Res16x10)
            {
                float Xpos = -100;

                InfoAttribute.Position = new CCPoint(Xpos, MissionFrontSprite.PositionY - 100);
                TimeAttribute.Position = new CCPoint(Xpos, InfoAttribute.PositionY - 50);
                RewardAttribute.Position = new CCPoint(Xpos, TimeAttribute.PositionY - 50);

                PlayButton.Position = new CCPoint(MissionNameLabel.PositionX, RewardAttribute.PositionY - 85);

                if (GlobalVariables.ScreenResolution == Resolution.Res16x10)
                {
                    PlayButton.PositionY -= 25;
                }
            }
        }

        /// <summary>
        /// The detail layer is added to the parent at z-order 2000 so it covers the chooser's other
        /// children; that layer then pauses the chooser until it pops out.
        /// </summary>
        void PlayButtonClicked(Object sender, EventArgs e)
        {
            if (Parent is ChooseFreeFlightMissionLayer)
            {
                Parent.AddChild(new FreeFlightMissionDescriptionLayer(Mission), 2000);
            }
        }
    }
}

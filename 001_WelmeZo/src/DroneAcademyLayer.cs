/*
 * Builds the drone academy mission picker: a horizontally scrollable row of eight level buttons
 * over outline sprites, a star total, a back button and, when the player has the dev password set,
 * a button that enables every level. AddedToScene creates these pieces in a fixed order and shifts
 * the row so the requested level sits at screen centre. It then hands the shared list of movable
 * nodes to a HorizontalMover. Clicking a level matches the button's Name against the label
 * strings, builds that mission's layer with its level ID, and swaps it in by popping out every
 * other layer on the control scene.
 */
using System;
using System.Collections.Generic;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
    public class DroneAcademyLayer : CCLayer, IGameLayerInterface
    {
        Button BackspaceButton;
        Button UnlockAllButton;

        CCSprite StarSprite;

        /// <summary>
        /// Level buttons in level order, so position i must be level ID i; AddLevelButtons and
        /// HandleUnlockAllClick address them by that position.
        /// </summary>
        List<AcademyLevelButton> SinglePLayerButtonsList;

        /// <summary>
        /// Every node that scrolls together, outlines first and then buttons; MoveToLastMission and
        /// the HorizontalMover move this list as one unit.
        /// </summary>
        List<CCNode> MoveableObjectsList;

        CCLabel StarsCount;

        /// <summary>
        /// Button image for each level, paired by index with ButtonLabels; the two arrays need the
        /// same length because AddLevelButtons reads both with one counter.
        /// </summary>
        private string[] ButtonsNames = {
            "images/HDGraphic/phone",
            "images/HDGraphic/phone",
            "images/HDGraphic/PickNumberLabel/dron_farba_outline",
            "images/HDGraphic/phone",
            "images/HDGraphic/PickNumberLabel/dron_farba_outline",
            "images/HDGraphic/phone",
            "images/HDGraphic/PickNumberLabel/dron_farba_outline",
            "images/HDGraphic/phone"
        };

        /// <summary>
        /// These labels also become the button Names, so the case strings in HandleLevelClick must
        /// match them exactly, including the embedded newline in the last entry.
        /// </summary>
        private string[] ButtonLabels =
        {
            "Emergency",
            "Hold Base Simulator",
            "Hold Base Real",
            "Auto Altitude Simulator",
            "Auto Altitude Real",
            "Yaw Simulator",
            "Yaw Real",
            "Manual Altitude\nSimulator"
        };

        /// <summary>
        /// Horizontal gap in world units between neighbouring level buttons, and also the scroll
        /// step per level in MoveToLastMission.
        /// </summary>
        private float ButtonDistance = 250f;

        /// <summary>
        /// Index of the level button to centre when the layer appears; 0 centres the first button.
        /// </summary>
        private int LevelToMove;

        public DroneAcademyLayer(int levelToMove = 0)
        {
            LevelToMove = levelToMove;
            SinglePLayerButtonsList = new List<AcademyLevelButton>();
            MoveableObjectsList = new List<CCNode>();

            // Sets the drone's colour from the current player's colour as soon as the picker is
            // constructed.
            DroneDevice.SetDroneColor(GlobalVariables.CurrentPlayer.GetColor());
        }

        public void Reset()
        {

        }

        protected override void AddedToScene()
        {
            base.AddedToScene();
            Data.Write();
            // AddAssets must run before AddLevelButtons, because it creates PlayerLevels when that
            // is null, and AddLevelButtons reads scores and unlock flags from it.
            AddButtons();
            AddAssets();
            AddLevelButtons();

            // The row is shifted first and the same list is then given to the HorizontalMover,
            // with the screen's MidX passed for both numeric arguments.
            MoveToLastMission();
            HorizontalMover o = new HorizontalMover(MoveableObjectsList, VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MidX);
            AddChild(o);

            CCSpriteFrameCache.SharedSpriteFrameCache.AddSpriteFrames("images/DroneAndBaseImages/SpriteSheetRalveVo.plist", "images/DroneAndBaseImages/SpriteSheetRalveVo.png");

            // Fades the level buttons in from the zero opacity they were created with.
            PopIn();
            AppAnalytics.SetScreenName(null, null);
        }


        private void AddLevelButtons()
        {
            // X of button 0, one gap left of centre, so that before any shift button 1 sits
            // exactly on MidX.
            float MainDisplay = VisibleBoundsWorldspace.MidX - ButtonDistance;

            CCSprite[] outlines = LevelButton.DrawOutlines(this, ButtonLabels.Length, VisibleBoundsWorldspace, ButtonDistance);
            // The outline sprites replace the list made in the constructor, so outlines come first
            // in the movable list and the buttons are appended after them.
            MoveableObjectsList = new List<CCNode>(outlines);

            for (int i = 0; i < ButtonsNames.Length; i++)
            {
                var button = new AcademyLevelButton(ButtonsNames[i], ButtonLabels[i].ToUpper())
                {
                    Opacity = 0,
                    Name = ButtonLabels[i],
                    Position = new CCPoint(MainDisplay + i * ButtonDistance, VisibleBoundsWorldspace.MidY)
                };
                button.EnableOnMoveCancelTouch();
                button.Click_ended += HandleLevelClick;
                AddChild(button);
                SinglePLayerButtonsList.Add(button);
                MoveableObjectsList.Add(button);
            }
            

            // Applies saved progress by level ID. LevelCount must not exceed the button count,
            // since the list is indexed directly; locked levels get disabled buttons.
            for (int i = 0; i < GlobalVariables.CurrentPlayer.PlayerLevels.LevelCount; i++)
            {
                SinglePLayerButtonsList[i].LevelScore = GlobalVariables.CurrentPlayer.PlayerLevels.GetLevelByID(i).LevelScore;
                if (!GlobalVariables.CurrentPlayer.PlayerLevels.GetLevelByID(i).Unlocked)
                {
                    SinglePLayerButtonsList[i].Disable();
                }
            }
        }

        private void AddButtons()
        {
            BackspaceButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon, "images/APKA DATA/BUTTON ICONS/exit");
            BackspaceButton.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 45f, VisibleBoundsWorldspace.MaxY - 55f);
            BackspaceButton.Click_ended += HandleBackspaceClick;
            AddChild(BackspaceButton);

            // The DEBUG unlock button exists only for players with the dev password set.
            if (GlobalVariables.CurrentPlayer.DevPasswordSet)
            {
                UnlockAllButton = FancyButton.FancyButtonFactory(FancyButtonType.Wide, FancyButtonVisual.Text, "DEBUG");
                UnlockAllButton.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 90f, VisibleBoundsWorldspace.MinY + 45f);
                UnlockAllButton.Scale = 0.6f;
                UnlockAllButton.Click_ended += HandleUnlockAllClick;
                AddChild(UnlockAllButton);
            }
        }

        private void AddAssets()
        {
            if (GlobalVariables.CurrentPlayer.PlayerLevels == null)
            {
                GlobalVariables.CurrentPlayer.PlayerLevels = new SinglePlayerLevels(LevelType.Academy);
            }
            // The total is three stars per level: with 8 levels and 10 stars earned the label
            // reads "10 of 24".
            StarsCount = LabelCreator.CreateLabel(GlobalVariables.CurrentPlayer.PlayerLevels.CountScore() + " of " + GlobalVariables.CurrentPlayer.PlayerLevels.LevelCount * 3, "fonts/Montserrat-SemiBold.ttf", 20f);
            StarsCount.Position = new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MaxY - 50f);

            AddChild(StarsCount);

            StarSprite = new CCSprite("images/HDGraphic/star-active.png");
            // The star sits to the right of the label, offset by half the label's width plus 25.
            StarSprite.Position = StarsCount.Position + new CCPoint(StarsCount.ContentSize.Center.X + 25, 0);
            StarSprite.Scale = .5f;
            AddChild(StarSprite);
        }

        private void DrawOutlines()
        {
            float MainDisplayWidth = VisibleBoundsWorldspace.MidX - ButtonDistance;
            // Places one outline per level: the first is open on the right, the last open on the
            // left, the rest open on both sides, all at z-order 100 and added to the movable list.
            for (int i = 0; i < ButtonsNames.Length; i++)
            {
                PlayerColorSprite label;
                if (i == 0)
                {
                    label = new PlayerColorSprite("GAMES/outline open right.png");
                }
                else if(i == ButtonsNames.Length - 1)
                {
                    label = new PlayerColorSprite("GAMES/outline open left.png");
                    label.Position = new CCPoint(MainDisplayWidth + i * ButtonDistance, VisibleBoundsWorldspace.MidY - 1);

                }
                else
                {
                    label = new PlayerColorSprite("GAMES/outline open both sides.png");
                }
                label.Position = new CCPoint(MainDisplayWidth + i * ButtonDistance, VisibleBoundsWorldspace.MidY);
                AddChild(label, 100);
                MoveableObjectsList.Add(label);
            }
        }

        private void HandleUnlockAllClick(object sender, System.EventArgs args)
        {
            // Enables the on-screen buttons only; the saved unlock flags in PlayerLevels are left
            // unchanged.
            foreach (AcademyLevelButton item in SinglePLayerButtonsList)
            {
                item.Enable();
            }
        }

        private void HandleLevelClick(object sender, System.EventArgs args)
        {
            // Fallback if no label matches; it keeps its default level ID, since SetLevelID is
            // called only inside the cases.
            CCLayer nextLayer = new DroneAcademyEmergencyButtonHit();
            CCNode button = sender as CCNode;
            switch (button.Name)
            {
                case "Emergency":
                    nextLayer = new DroneAcademyEmergencyButtonHit();
                    (nextLayer as LevelLayer).SetLevelID(0);
                    break;
                case "Hold Base Simulator":
                    nextLayer = new DroneAcademySimulatorHoldBase();
                    (nextLayer as LevelLayer).SetLevelID(1);
                    break;
                case "Hold Base Real":
                    nextLayer = new DroneAcademyHoldBaseReal();
                    (nextLayer as LevelLayer).SetLevelID(2);
                    break;
                case "Auto Altitude Simulator":
                    nextLayer = new DroneAcademyAutoAltitudeSimulator();
                    (nextLayer as LevelLayer).SetLevelID(3);
                    break;
                case "Auto Altitude Real":
                    nextLayer = new DroneAcademyAutoAltitudeReal();
                    (nextLayer as LevelLayer).SetLevelID(4);
                    break;
                case "Yaw Simulator":
                    nextLayer = new DroneAcademySimulatorYaw();
                    (nextLayer as LevelLayer).SetLevelID(5);
                    break;
                case "Yaw Real":
                    nextLayer = new DroneAcademyYawReal();
                    (nextLayer as LevelLayer).SetLevelID(6);
                    break;
                case "Manual Altitude\nSimulator":
                    nextLayer = new DroneAcademyAltitudeSimulator();
                    (nextLayer as LevelLayer).SetLevelID(7);
                    break;
            }
            ReplaceLayer(nextLayer);
        }

        private void MoveToLastMission()
        {
            // Button i starts at MidX - 250 + i*250; subtracting (L-1)*250 leaves it at MidX +
            // (i-L)*250. For example, with LevelToMove = 3, button 3 lands on MidX and button 0 at
            // MidX - 750.
            float levelOffset = (LevelToMove - 1) * ButtonDistance;
            foreach (CCNode node in MoveableObjectsList)
            {
                node.PositionX = node.PositionX - levelOffset;
            }
        }

        private void HandleBackspaceClick(object sender, EventArgs args)
        {
            ReplaceLayer(new ChooseSinglePlayerGameLayer());
        }

        public void PopIn()
        {
            float popInDuration = 0.5f;

            CCFadeIn FadeIn = new CCFadeIn(popInDuration);
            foreach (AcademyLevelButton button in SinglePLayerButtonsList)
            {
                button.RunAction(FadeIn);
            }
        }

        public void PopOut()
        {
            // ReplaceLayer calls PopOut on outgoing layers; this layer detaches itself from the
            // scene and disposes.
            RemoveFromParent();
            Dispose();
        }

        private void ReplaceLayer(CCLayer new_layer)
        {
            // Iterates a copy because PopOut removes layers from the scene's children; the cast
            // requires every child of the control scene to implement IGameLayerInterface.
            foreach (IGameLayerInterface item in new List<CCNode>(GlobalVariables.ControlCocosSharpScene.Children))
            {
                if (item != new_layer)
                {
                    item.PopOut();
                }
            }

            // The new layer is added at z-order 0 only if it is not already in the scene.
            if (!GlobalVariables.ControlCocosSharpScene.Children.Contains(new_layer))
            {
                GlobalVariables.ControlCocosSharpScene.AddChild(new_layer, 0);
            }
        }
    }
}

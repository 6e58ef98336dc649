/*
 * Builds a full-screen overlay that shows the first three missions of the current player's mission
 * system side by side. The overlay also has a background, an outline tinted in the player's color,
 * a missions heading, a currency readout with a spinning logo, and exit, settings and info
 * buttons. All setup happens in AddedToScene, because it reads Parent and the visible bounds.
 * While the overlay is shown, it pauses its parent and the parent's listeners. PopOut undoes that
 * pause, then detaches and disposes the layer, so the two steps must stay paired.
 */
using System;
using WelmeZo.Localization.Resx;
using CocosSharp;

namespace WelmeZo
{
    /// <summary>
    /// The layer of selecting one of the free flight missions
    /// </summary>
    public class ChooseFreeFlightMissionLayer : CCLayer, IGameLayerInterface
    {
        CCSprite BackgroundSprite; // Background
        CCSprite OutlineSprite; // Player color outline

        FancyButton BackspaceButton;
        FancyButton SettingsButton;
        FancyButton InfoButton;
        CCLabel MissionLabel; // Frititypputruppen övre vänstra

    

        CCLabel CurrencyLabel; // Display current money
        CCSprite CurrencyLogo; // Gyllene spinnande pengar

        FreeFlightMissionInfo FreeFlightMission1;
        FreeFlightMissionInfo FreeFlightMission2;
        FreeFlightMissionInfo FreeFlightMission3;


        public ChooseFreeFlightMissionLayer()
        {
            
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            // Order matters here: AddAssets creates the three mission panels, and
            // RepositionFor16x9 then moves them, so swapping these calls would dereference null
            // panels.
            AddAssets();
            AddButtons();
            RepositionFor16x9();

            // Pause and prevent parent listeners and updates while map menu
            Parent.Pause();
            // Only PopOut resumes the parent, so every path that closes this overlay has to go
            // through PopOut.
            Parent.PauseListeners(recursive: true);
        }

        private void AddAssets()
        {
            BackgroundSprite = new CCSprite("Background/background1.jpg");
            BackgroundSprite.Position = VisibleBoundsWorldspace.Center;
            if (GlobalVariables.ScreenResolution == Resolution.Res16x10)
            {
                // The background is enlarged only for 16:10 screens; every other resolution keeps
                // the sprite's native scale.
                BackgroundSprite.Scale = 1.11f;
            }
            AddChild(BackgroundSprite);

            OutlineSprite = new CCSprite("FREE FLIGHT MISSIONS/select_mission_outline.png");
            OutlineSprite.Position = VisibleBoundsWorldspace.Center;
            OutlineSprite.Color = GlobalVariables.CurrentPlayer.GetColor();
            AddChild(OutlineSprite);

            // Info about
            MissionLabel = LabelCreator.CreateLabel(AppResources.Missions.ToUpper() ,
                                                 "fonts/Montserrat-SemiBold.ttf", 30, CCTextAlignment.Center);
            // Anchor (0, 0.5) makes Position the label's left edge, vertically centred, so the
            // heading grows rightward from MinX + 100.
            MissionLabel.AnchorPoint = new CCPoint(0, 0.5f);
            MissionLabel.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 100, VisibleBoundsWorldspace.MaxY - 50);
            AddChild(MissionLabel);

           

            // Currency label
            CurrencyLabel = LabelCreator.CreateLabel(GlobalVariables.CurrentPlayer.PlayerMissionSystem.Currency.ToString(),
                                                     "fonts/Montserrat-SemiBold.ttf", 30, CCTextAlignment.Left);
            // The label's left edge is 50 units right of the logo's centre (MaxX - 350 versus MaxX
            // - 400), at the same height, so the amount reads just after the coin.
            CurrencyLabel.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 350, VisibleBoundsWorldspace.MaxY - 58);
            CurrencyLabel.AnchorPoint = new CCPoint(0, .5f);
            // Z-order 20 keeps the currency readout above the background and outline, which are
            // added at the default order.
            AddChild(CurrencyLabel, 20);

            // Currency logo
            CurrencyLogo = new CCSprite("images/MissionSystemImages/CurrencyLogo.png");
            CurrencyLogo.Scale = 0.1f;
            CurrencyLogo.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 400, VisibleBoundsWorldspace.MaxY - 58);
            AddChild(CurrencyLogo, 20);
            // CCRotateBy(2, 360) is one full turn every 2 seconds, and RepeatForever loops it for
            // as long as the sprite lives.
            CurrencyLogo.RepeatForever(new CCRotateBy(2, 360));

            // MissionList must hold at least three entries or indexing throws; entries beyond the
            // third are not shown on this screen.
            MissionBase mission1 = GlobalVariables.CurrentPlayer.PlayerMissionSystem.MissionList[0];
            MissionBase mission2 = GlobalVariables.CurrentPlayer.PlayerMissionSystem.MissionList[1];
            MissionBase mission3 = GlobalVariables.CurrentPlayer.PlayerMissionSystem.MissionList[2];
              

            FreeFlightMission1 = new FreeFlightMissionInfo(mission1);
            // The panels sit 175 below the top edge, one centred and the others 305 to either
            // side; RepositionFor16x9 may widen that spacing.
            FreeFlightMission1.Position = new CCPoint(VisibleBoundsWorldspace.MidX - 305, VisibleBoundsWorldspace.MaxY - 175);
            AddChild(FreeFlightMission1);

            FreeFlightMission2 = new FreeFlightMissionInfo(mission2);
            FreeFlightMission2.Position = new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MaxY - 175);
            AddChild(FreeFlightMission2);

            FreeFlightMission3 = new FreeFlightMissionInfo(mission3);
            FreeFlightMission3.Position = new CCPoint(VisibleBoundsWorldspace.MidX + 305, VisibleBoundsWorldspace.MaxY - 175);
            AddChild(FreeFlightMission3);
        }

        private void AddButtons()
        {

            BackspaceButton = FancyButton.FancyButtonFactory(
                FancyButtonType.Circle,
                FancyButtonVisual.Icon,
                "images/APKA DATA/BUTTON ICONS/exit",
                1f);
            BackspaceButton.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 45, VisibleBoundsWorldspace.MaxY - 55);
            BackspaceButton.Click_ended += HandleBackspaceClick;
            AddChild(BackspaceButton);

            SettingsButton = FancyButton.FancyButtonFactory(
                FancyButtonType.Circle,
                FancyButtonVisual.Icon,
                "images/APKA DATA/BUTTON ICONS/settings", 
                1f);
            SettingsButton.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 45, VisibleBoundsWorldspace.MaxY - 55);
            AddChild(SettingsButton);
            SettingsButton.Click_ended += HandleSettingsClicked;

            InfoButton = FancyButton.FancyButtonFactory(
                FancyButtonType.Circle,
                FancyButtonVisual.Icon,
                "images/APKA DATA/BUTTON ICONS/info",
                1f);
            InfoButton.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 150, VisibleBoundsWorldspace.MaxY - 55);
            AddChild(InfoButton);
            InfoButton.Click_ended += HandleInfoClicked;
        }

        private void RepositionFor16x9()
        {
            if (GlobalVariables.ScreenResolution == Resolution.Res16x9 ||
                GlobalVariables.ScreenResolution == Resolution.Res16x10)
            {
                // On 16:9 and 16:10 screens the spacing grows to 350, so on a 1136-wide view
                // centred at 568 the panels land at x = 218, 568 and 918.
                FreeFlightMission1.Position = new CCPoint(VisibleBoundsWorldspace.MidX - 350, VisibleBoundsWorldspace.MaxY - 175);
                FreeFlightMission2.Position = new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MaxY - 175);
                FreeFlightMission3.Position = new CCPoint(VisibleBoundsWorldspace.MidX + 350, VisibleBoundsWorldspace.MaxY - 175);
            }
        }

        // Button handlers -------------------------
        private void HandleBackspaceClick(object sender, EventArgs e)
        {
            PopOut();
        }

        private void HandleSettingsClicked(object sender, EventArgs e)
        {
            // Z-order 1000 draws the settings layer above everything this overlay adds, whose
            // highest order is 20.
            AddChild(new SettingsLayer(false), 1000);
        }

        private void HandleInfoClicked(object sender, EventArgs e)
        {

        }

        // Interface
        public void PopIn()
        {
            
        }

        /// <summary>
        /// The parent is resumed before RemoveFromParent, because the layer reaches it through its
        /// own Parent reference, which removal detaches. Dispose comes last, once the node is out
        /// of the tree.
        /// </summary>
        public void PopOut()
        {
            Parent.Resume();
            Parent.ResumeListeners(recursive: true);
            RemoveFromParent();
            Dispose();
        }

        public void Reset()
        {
      
        }
    }
}

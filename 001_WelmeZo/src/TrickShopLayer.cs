/*
 * A shop screen in which the player browses the tricks of the mission system, buys locked tricks
 * with currency, and assigns an unlocked trick to the top or bottom slot of the action button.
 * TrickShopLayer builds everything in AddedToScene: it pauses the parent, adds the backdrop,
 * labels and buttons, lays out one TrickShopButton per trick in a grid, and hands those buttons to
 * a VerticalMover for scrolling. SelectedTrick is the shared state: it starts as the first trick,
 * changes when a trick button is tapped, and is read by the buy and slot handlers. SwitchButtons
 * enables Buy only for locked tricks and the slot buttons only for unlocked ones. Assigning a slot
 * rewires the control screen's live trick buttons and records the choice on the mission system.
 * Data.Write saves after each purchase attempt and on exit. TrickShopButton adds a selection
 * highlight, a lock icon and a price label, and the lock icon's visibility encodes the locked
 * state.
 */
using System;
using System.Collections.Generic;
using WelmeZo.Localization.Resx;
using CocosSharp;

namespace WelmeZo
{
    public class TrickShopLayer : CCLayer, IGameLayerInterface
    {
        Button BackspaceButton;
        CCLabel AboutLabel; // Text üppe uppe till vänster
        ActionButton ActionButton; // Include the action button for graphics
        FireButton TopTrickButton;
        FireButton BottomTrickButton; // References to fire buttons on the action button
        Button BuyTrickButton; // ListButton that you use to buy the trick
        PlayerColorSprite Outline; // Outline prite (the big square in the background)

        CCLabel CurrencyLabel; // Display current money
        CCSprite CurrencyLogo; // Gyllene spinnande pengar

        CCLabel DescriptionLabel; // Selected trick description
        CCSprite DescriptionImage; // Bild som visar den tricket som är markerad

        /// <summary>
        /// Holds one button per trick, in TrickList order; BuyTrickButtonClickEnded searches it by
        /// Name to find the button for a purchased trick.
        /// </summary>
        List<TrickShopButton> ButtonList = new List<TrickShopButton>();
        TrickBase SelectedTrick; // Den trick vars text som visas
        /// <summary>
        /// The nodes that VerticalMover scrolls; only the trick buttons are added, so labels and
        /// the action button stay fixed.
        /// </summary>
        List<CCNode> MoveableObjectsList = new List<CCNode>();

        public TrickShopLayer()
        {
            // TrickList must be non-empty. Index 0 also matches AddAssets, which shows trick 0's
            // description, and AddTrickShoppingButtons, which marks button 0 as selected.
            SelectedTrick = GlobalVariables.CurrentPlayer.PlayerMissionSystem.TrickList[0];
                // Set the default selected trick to the first one in the list.
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            // The parent is paused before anything is built; only the backspace handler resumes
            // it.
            PauseParentLayer(); // Pause/resume parennts listeners and update
            AddAssets(); // Add backgorund and labels
            AddButtons(); // Add backspace, settings, action button and buttons that use action button to control
            AddTrickShoppingButtons(3);

            if (GlobalVariables.ScreenResolution == Resolution.Res16x9 ||
                GlobalVariables.ScreenResolution == Resolution.Res16x10)
            {
                // This has to run after AddAssets and AddButtons, because it moves nodes those
                // methods create.
                AdjustFor16To9();
            }

            // Scroll in the trickshop
            var verticalMover = new VerticalMover(MoveableObjectsList, MoveableObjectsList[0].PositionY, 200);
            AddChild(verticalMover);
        }

        // Several functions to add ones --------------------------------------------------------------

        private void AddAssets()
        {
            // Make outline
            CCDrawNode outlineRect = new CCDrawNode();
            // CCRect takes origin plus size, so this black fill spans from -100 to MaxX + 100
            // horizontally. At z-order 1 it sits behind the trick buttons (5), the shelf (10) and
            // the rest of the UI (20).
            CCRect rect = new CCRect(-100, -100, VisibleBoundsWorldspace.MaxX + 200, VisibleBoundsWorldspace.MaxY + 200);
            outlineRect.DrawRect(rect, new CCColor4B(0, 0, 0, 255));
            AddChild(outlineRect, 1);

            // Background
            Outline = new PlayerColorSprite("SHOP/outline.png");
            Outline.Position = VisibleBoundsWorldspace.Center;
            AddChild(Outline,20);

            // Info about
            AboutLabel = LabelCreator.CreateLabel(AppResources.TricksAndUpgrades.ToUpper(), "fonts/Montserrat-SemiBold.ttf",
                                                  30, CCTextAlignment.Left);
            AboutLabel.AnchorPoint = new CCPoint(0, 0.5f);
            AboutLabel.Position = new CCPoint(135, VisibleBoundsWorldspace.MaxY - 59);
            AddChild(AboutLabel,20);

            // Currency label
            CurrencyLabel = LabelCreator.CreateLabel(GlobalVariables.CurrentPlayer.PlayerMissionSystem.Currency.ToString(),
                                                  "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Left);
            CurrencyLabel.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 185, VisibleBoundsWorldspace.MaxY - 58);
            // Anchor (1, 0.5) puts the label's right edge at MaxX - 185, so larger amounts grow
            // leftward, and the logo at PositionX + 35 stays just right of the digits.
            CurrencyLabel.AnchorPoint = new CCPoint(1, .5f);
            AddChild(CurrencyLabel,20);

            // Currency logo
            CurrencyLogo = new CCSprite("images/MissionSystemImages/CurrencyLogo.png");
            CurrencyLogo.Scale = 0.1f;
            CurrencyLogo.Position = new CCPoint(CurrencyLabel.PositionX + 35, CurrencyLabel.PositionY);
            AddChild(CurrencyLogo, 20);
            CurrencyLogo.RepeatForever(new CCRotateBy(2, 360));

            // Descriptions
            DescriptionLabel = LabelCreator.CreateLabel(GlobalVariables.CurrentPlayer.PlayerMissionSystem.TrickList[0].Description.ToUpper(),
                                                          "fonts/Montserrat-SemiBold.ttf", 17, CCTextAlignment.Center);
            // The top-left anchor and fixed coordinates are not derived from the bounds;
            // AdjustFor16To9 replaces them on wide screens.
            DescriptionLabel.AnchorPoint = new CCPoint(0.0f, 1.0f);
            DescriptionLabel.Position = new CCPoint(478, 280);
            AddChild(DescriptionLabel,20);

            // Description image
            DescriptionImage = new CCSprite(GlobalVariables.CurrentPlayer.PlayerMissionSystem.TrickList[0].ButtonLogo);
            DescriptionImage.Position = new CCPoint(493, 307);
            DescriptionImage.AnchorPoint = new CCPoint(0.0f, 0.0f);
            DescriptionImage.Scale = 1.5f;
            AddChild(DescriptionImage,20);
        }

        private void AddButtons()
        {
            // Backspace Button
            BackspaceButton = FancyButton.FancyButtonFactory(
                FancyButtonType.Circle,
                FancyButtonVisual.Icon,
                "images/APKA DATA/BUTTON ICONS/exit",
                1f);
            BackspaceButton.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 45, VisibleBoundsWorldspace.MaxY - 55);
            BackspaceButton.Click_ended += HandleBackspaceClick;
            AddChild(BackspaceButton,20);

            FancyButton settingsButton = FancyButton.FancyButtonFactory(
                FancyButtonType.Circle,
                FancyButtonVisual.Icon,
                "images/APKA DATA/BUTTON ICONS/settings",
                1f);
            settingsButton.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 60, VisibleBoundsWorldspace.MaxY - 55);
            AddChild(settingsButton,20);
            settingsButton.Click_ended += (sender, e) => 
            {
                AddChild(new SettingsLayer(false), 1000);
            };

            // Action Button -------------------------------
            ActionButton = new ActionButton();
            ActionButton.SetPosition(VisibleBoundsWorldspace);
            AddChild(ActionButton,20);

            // Fire Buttons extract
            TopTrickButton = ActionButton.TopButton;
            // The slot buttons get a 0.1 cooldown and a click sound; their Click_ended handlers
            // assign SelectedTrick to the matching control-screen slot.
            TopTrickButton.Cooldown = 0.1f;
            TopTrickButton.SetSound("Click");
            TopTrickButton.Click_ended += TopTrickButtonClickEnded;

            BottomTrickButton = ActionButton.BottomButton;
            BottomTrickButton.Cooldown = 0.1f;
            BottomTrickButton.SetSound("Click");
            BottomTrickButton.Click_ended += BottomTrickButtonClickEnded;
            // -------------------------------------------------

            // Selected trick use button
            BuyTrickButton = FancyButton.FancyButtonFactory(
                FancyButtonType.Wide,
                FancyButtonVisual.Text,
                AppResources.Buy.ToUpper(),
                1f);
            BuyTrickButton.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 200, VisibleBoundsWorldspace.MinY + 80);
            BuyTrickButton.Click_ended += BuyTrickButtonClickEnded;
            AddChild(BuyTrickButton,20);
            // Buy starts disabled when the preselected first trick is already owned.
            if (GlobalVariables.CurrentPlayer.PlayerMissionSystem.TrickList[0].Unlocked)
            {
                BuyTrickButton.Disable();
            }

            // Change the buttons logo to the current ones in use
            // Bottom
            if (GlobalVariables.CurrentPlayer.PlayerMissionSystem.BottomTrick != null)
            {
                BottomTrickButton.ChangeLogoSprite(GlobalVariables.CurrentPlayer.PlayerMissionSystem.BottomTrick.ButtonLogo);
            }
            else
            {
                BottomTrickButton.ChangeLogoSprite("images/MissionSystemImages/TrickLogos/empty.png");
            }
            // Top
            if (GlobalVariables.CurrentPlayer.PlayerMissionSystem.TopTrick != null)
            {
                TopTrickButton.ChangeLogoSprite(GlobalVariables.CurrentPlayer.PlayerMissionSystem.TopTrick.ButtonLogo);
            }
            else
            {
                TopTrickButton.ChangeLogoSprite("images/MissionSystemImages/TrickLogos/empty.png");
            }
              
        }

        private void AdjustFor16To9()
        {
            // These positions replace the ones set in AddAssets and AddButtons for 16:9 and 16:10
            // screens.
            BuyTrickButton.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 275, VisibleBoundsWorldspace.MinY + 50);
            AboutLabel.Position = new CCPoint(131, VisibleBoundsWorldspace.MaxY - 53);
            DescriptionLabel.Position = new CCPoint(570, 222);
            DescriptionImage.Position = new CCPoint(584, 250);
        }

        // Event Handlers

        private void HandleBackspaceClick(object Sender, EventArgs args)
        {
            // Progress is saved before the parent is resumed and this layer detached and disposed.
            Data.Write();
            ResumeParentLayer();
            RemoveFromParent();
            Dispose();
        }


        private void BuyTrickButtonClickEnded(object sender, EventArgs args)
        {
            // BuyTrick takes the trick's name and reports success as a bool; the currency label is
            // refreshed and data saved whether or not it succeeds.
            if (GlobalVariables.CurrentPlayer.PlayerMissionSystem.BuyTrick(SelectedTrick.TrickName))
            {
                // Re-evaluates which of Buy and the two slot buttons are enabled from the trick's
                // Unlocked flag.
                SwitchButtons(SelectedTrick);

                // Button names were set to TrickName in AddTrickShoppingButtons, so this match
                // finds the purchased trick's button. That button is then tinted, and unlocking it
                // hides the lock and price.
                foreach (TrickShopButton button in ButtonList)
                {
                    if (button.Name.Equals(SelectedTrick.TrickName))
                    {
                        button.Color = GlobalVariables.CurrentPlayer.GetColor();
                        button.ButtonOriginColor = GlobalVariables.CurrentPlayer.GetColor();
                        button.Unlock();
                        break;
                    }
                }

                // Stopping and then starting the pulse restarts it, drawing attention to the slot
                // buttons now that the trick can be assigned.
                ActionButton.StopPulsate();
                ActionButton.StartPulsate();
                GlobalVariables.AudioEngine.PlaySound("moneyOut.mp3");
            }
            else
            {
                GlobalVariables.AudioEngine.PlaySound("outOfMoney.mp3");
            }
            CurrencyLabel.Text = GlobalVariables.CurrentPlayer.PlayerMissionSystem.Currency.ToString();

            Data.Write();
        }

        private void TopTrickButtonClickEnded(object sender, EventArgs args)
        {
            // Every trick's handlers are removed from the control screen's top button first, so
            // whichever trick was assigned before stops responding before the selected one is
            // attached.
            foreach (TrickBase trick in GlobalVariables.CurrentPlayer.PlayerMissionSystem.TrickList)
            {
                GlobalVariables.ControlScreenLayer.TopTrickButton.Click_started -= trick.ClickStartedActionEvent;
                GlobalVariables.ControlScreenLayer.TopTrickButton.Click_ended -= trick.ClickEndedActionEvent;
            }

            GlobalVariables.ControlScreenLayer.TopTrickButton.Click_started += SelectedTrick.ClickStartedActionEvent;
            GlobalVariables.ControlScreenLayer.TopTrickButton.Click_ended += SelectedTrick.ClickEndedActionEvent;

            // The icon changes on both the in-game control and this shop's preview button, so the
            // two stay in sync.
            GlobalVariables.ControlScreenLayer.TopTrickButton.ChangeLogoSprite(SelectedTrick.ButtonLogo);
            TopTrickButton.ChangeLogoSprite(SelectedTrick.ButtonLogo);

            // AddButtons reads this field to pick the slot icon the next time the shop opens.
            GlobalVariables.CurrentPlayer.PlayerMissionSystem.TopTrick = SelectedTrick;
        }

        /// <summary>
        /// Mirrors TopTrickButtonClickEnded for the bottom slot.
        /// </summary>
        private void BottomTrickButtonClickEnded(object sender, EventArgs args)
        {
            foreach (TrickBase trick in GlobalVariables.CurrentPlayer.PlayerMissionSystem.TrickList)
            {
                GlobalVariables.ControlScreenLayer.BottomTrickButton.Click_started -= trick.ClickStartedActionEvent;
                GlobalVariables.ControlScreenLayer.BottomTrickButton.Click_ended -= trick.ClickEndedActionEvent;
            }

            GlobalVariables.ControlScreenLayer.BottomTrickButton.Click_started += SelectedTrick.ClickStartedActionEvent;
            GlobalVariables.ControlScreenLayer.BottomTrickButton.Click_ended += SelectedTrick.ClickEndedActionEvent;

            GlobalVariables.ControlScreenLayer.BottomTrickButton.ChangeLogoSprite(SelectedTrick.ButtonLogo);
            BottomTrickButton.ChangeLogoSprite(SelectedTrick.ButtonLogo);
            GlobalVariables.CurrentPlayer.PlayerMissionSystem.BottomTrick = SelectedTrick;
        }

        /// <summary>
        /// Adds changeable 'columns' of tricks to shop
        /// </summary>
        private void AddTrickShoppingButtons(int columns)
        {
            List<TrickBase> tempTrickList = GlobalVariables.CurrentPlayer.PlayerMissionSystem.TrickList;

            // Pos is the x offset from MinX; yLast is added to it unchanged on every pass.
            float Pos = 0;
            float yLast = 0;
            for (int i = 0; i < tempTrickList.Count; i++)
            {
                TrickShopButton button = new TrickShopButton(tempTrickList[i]);
                // Scale is set before ScaledContentSize is read, so the grid steps use the scaled
                // size.
                button.Scale = 0.6f;
                button.Name = tempTrickList[i].TrickName;
                float xStep = (button.ScaledContentSize.Width +20);
                // Row is i / columns and column is i % columns. With 3 columns and a 100×100
                // scaled button, i = 4 is row 1 and column 1: xStep = 120, so x = MinX + 2×120 =
                // MinX + 240, and yStep = 170×1.5 = 255, so y = MaxY - 395.
                float yStep = (button.ScaledContentSize.Height +70) * ((i / columns) + 0.5f);
                int tempLoop = i % columns + 1;
                Pos = (tempLoop * xStep) + yLast;

                // Owned tricks take the player's color as their resting color; locked ones keep
                // the button default.
                if (tempTrickList[i].Unlocked)
                {
                    button.ButtonOriginColor = GlobalVariables.CurrentPlayer.GetColor();
                }
                button.PositionX = VisibleBoundsWorldspace.MinX + Pos;
                button.PositionY = VisibleBoundsWorldspace.MaxY - 140 - yStep;
                button.Click_ended += TrickButtonClicked;
                ButtonList.Add(button);
                MoveableObjectsList.Add(button);
                AddChild(button, 5);

                // Selected is set after AddChild, because SelectedSprite is created in
                // TrickShopButton.AddedToScene.
                if (i == 0)
                {
                    button.Selected = true;
                }
            }

            // Put a black outline around the shelf where the buttons are as they move in and out
            CCDrawNode shopLineNode = new CCDrawNode();
            AddChild(shopLineNode, 10);

            // Draw a rect
            CCRect rect = new CCRect(
                VisibleBoundsWorldspace.MinX - 100, 
                VisibleBoundsWorldspace.MaxY - 130,
                VisibleBoundsWorldspace.MaxX + 200,
                VisibleBoundsWorldspace.MaxY + 300);
            if (GlobalVariables.ScreenResolution == Resolution.Res16x10)
            {
                rect = new CCRect(
                    VisibleBoundsWorldspace.MinX - 100, 
                    VisibleBoundsWorldspace.MaxY - 155,
                    VisibleBoundsWorldspace.MaxX + 200,
                    VisibleBoundsWorldspace.MaxY + 300);
            }
            

            shopLineNode.DrawRect(rect, CCColor4B.Black);
        }

        void TrickButtonClicked(object sender, EventArgs args)
        {
            // The pulse is stopped on every tap and restarted below only when the tapped trick is
            // owned.
            ActionButton.StopPulsate();
            // Only TrickShopButtons subscribe to this handler, so the cast does not yield null
            // here.
            TrickShopButton button = sender as TrickShopButton;
            SelectedTrick = button.Trick;
            SwitchButtons(SelectedTrick);
            DescriptionLabel.Text = SelectedTrick.Description.ToUpper();
            // The preview image is swapped by building a new texture from the trick's logo path.
            DescriptionImage.Texture = new CCTexture2D(SelectedTrick.ButtonLogo);

            // All highlights are cleared before the tapped one is set, so exactly one button shows
            // as selected.
            foreach (TrickShopButton trickButton in ButtonList)
            {
                trickButton.Selected = false;
            }
            button.Selected = true;

            if (button.Unlocked)
            {
                ActionButton.StartPulsate();
            }
        }

        void SwitchButtons(TrickBase trick)
        {
            // A null trick leaves the button states unchanged.
            if (trick == null)
            {
                return;
            }
            if (!trick.Unlocked)
            {
                BuyTrickButton.Enable();
                TopTrickButton.Disable();
                BottomTrickButton.Disable();
            }
            else
            {
                BuyTrickButton.Disable();
                TopTrickButton.Enable();
                BottomTrickButton.Enable();
            }
        }

        private void PauseParentLayer()
        {
            Parent.Pause();
            Parent.PauseListeners(recursive: true);
        }

        private void ResumeParentLayer()
        {
            Parent.Resume();
            Parent.ResumeListeners(recursive: true);
        }

        // Interface implemented ---------------
        public void PopIn()
        {
            return;
        }

        public void PopOut()
        {
            return;
        }

        public void Reset()
        {
            return;
        }
    }

    // Need custom sprite to be able to set color
    public class TrickShopButton : Button
    {
        /// <summary>
        /// Reads and writes the highlight sprite's visibility, so it is usable only after
        /// AddedToScene has created that sprite.
        /// </summary>
        public bool Selected
        {
            get
            {
                return SelectedSprite.Visible;
            }
            set
            {
                SelectedSprite.Visible = value;
            }
        }

        /// <summary>
        /// Locked state is derived from the lock icon's visibility. Setting it also shows or hides
        /// the price, so a locked button displays both the lock icon and the price.
        /// </summary>
        public bool Unlocked 
        {
            get
            {
                return !LockedSprite.Visible;
            }
            set
            {
                LockedSprite.Visible = !value;
                PriceLabel.Visible = !value;
            }
        }

        public TrickBase Trick { get; private set; }

        private CCSprite LockedSprite;
        private CCSprite SelectedSprite;
        private CCLabel PriceLabel;

        /// <summary>
        /// The base Button is built from the trick's logo path; the overlays are added later, in
        /// AddedToScene.
        /// </summary>
        public TrickShopButton(TrickBase trick) : base(trick.ButtonLogo)
        {
            Trick = trick;
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            SelectedSprite = new CCSprite("images/MissionSystemImages/trickSelected.png");
            SelectedSprite.Position = ContentSize.Center;
            AddChild(SelectedSprite);
            SelectedSprite.Visible = false;

            LockedSprite = new CCSprite("images/MissionSystemImages/trickLock.png");
            // The lock icon sits near the lower-right corner at half scale, and the price sits
            // centred 20 units below the button.
            LockedSprite.Position = new CCPoint(ContentSize.Width - 20, 25);
            LockedSprite.Scale = 0.5f;
            AddChild(LockedSprite);

            PriceLabel = LabelCreator.CreateLabel(Trick.Cost.ToString(),
                                                  "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Center);
            PriceLabel.Position = new CCPoint(ContentSize.Center.X, -20);
            AddChild(PriceLabel);

            // Tricks that are already owned start without the lock and price, and with their
            // highlight tinted in the player's color.
            if (Trick.Unlocked)
            {
                LockedSprite.Visible = false;
                PriceLabel.Visible = false;
                SelectedSprite.Color = GlobalVariables.CurrentPlayer.GetColor();
            }
        }

        /// <summary>
        /// Applies the same tint that AddedToScene gives owned tricks, so a button bought during
        /// this visit looks the same as one that was owned on arrival.
        /// </summary>
        public void Unlock()
        {
            Unlocked = true;
            SelectedSprite.Color = GlobalVariables.CurrentPlayer.GetColor();
        }
    }
}

/*
 * Abstract lobby screen shared by game-preparation layers: it shows the player's drone color
 * picker, name, the joined-player table and circle buttons, and lets the player toggle ready.
 * AddedToScene builds the UI in a fixed order, subclasses supply the info and back handlers and
 * may override layout steps. A color change is pushed to the global player, the local PlayerInfo,
 * the drone over BLE and each color-aware child. Helper methods compare the table's colors with
 * the palette from MultiplayerHelper to list free colors, detect duplicates and reassign them.
 */
using CocosSharp;
using WelmeZo.Localization.Resx;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelmeZo {
    public abstract class GamePreparationLayer : CCLayer, IGameLayerInterface{

        protected Button BackspaceButton;
        protected Button SettingsButton;
        protected Button InfoButton;

        protected CCLabel GameNameLabel;
        protected CCLabel PlayerNameLabel;

        /// <summary>
        /// Picks the player's drone color
        /// </summary>
        protected PickImageLabel ColorPicker;
        protected CCSprite ColorPickerBackground;

        protected FancyButton ReadyButton;

        protected PlayerTable JoinedPlayerTable;
        /// <summary>
        /// Local player's lobby state, seeded from GlobalVariables.CurrentPlayer with ready set to
        /// false; ready toggling and color changes update it.
        /// </summary>
        protected PlayerInfo PlayerInformation;

        public GamePreparationLayer() : base() {
            PlayerInformation = new PlayerInfo(GlobalVariables.CurrentPlayer.Name, GlobalVariables.CurrentPlayer.GetColor(), false);
        }

        protected override void AddedToScene() {
            base.AddedToScene();
            // Must run before AddAssets, which positions PlayerNameLabel from ColorPicker's
            // position; swapping them would read a null ColorPicker.
            AddChooseColorPicker();
            
            AddAssets();
            AddButtons();

            // 16:9 and 16:10 screens share the alternative layout; it runs last because it moves
            // controls created by the calls above.
            if (GlobalVariables.ScreenResolution == Resolution.Res16x9 || GlobalVariables.ScreenResolution == Resolution.Res16x10) {
                AdjustFor16To9();
            }
        }

        /// <summary>
        /// If multiplayer not child then overwrite with other position
        /// </summary>
        protected virtual void AdjustFor16To9() {
            ColorPicker.Position = new CCPoint(184, 335);
            ColorPickerBackground.Position = ColorPicker.Position;
            PlayerNameLabel.Position = new CCPoint(ColorPicker.PositionX, ColorPicker.PositionY + 130);
            // Moves the ready button 20 points below its AddButtons position, which is why this
            // needs AddButtons to have run.
            ReadyButton.PositionY -= 20;
        }

        protected virtual void AddAssets() {
            // Created with empty text; nothing in this class fills it.
            GameNameLabel = LabelCreator.CreateLabel("", "fonts/Montserrat-SemiBold.ttf", 45f, CCTextAlignment.Center);
            GameNameLabel.AnchorPoint = new CCPoint(0, 0.5f);
            GameNameLabel.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 100, VisibleBoundsWorldspace.MaxY - 40);
            AddChild(GameNameLabel);

            PlayerNameLabel = LabelCreator.CreateLabel(GlobalVariables.CurrentPlayer.Name, "fonts/Montserrat-SemiBold.ttf", 20f, CCTextAlignment.Center);
            PlayerNameLabel.AnchorPoint = new CCPoint(0.5f, 0.5f);
            PlayerNameLabel.Position = new CCPoint(ColorPicker.PositionX, ColorPicker.PositionY + 130);
            AddChild(PlayerNameLabel);

            JoinedPlayerTable = new PlayerTable();
            JoinedPlayerTable.AnchorPoint = new CCPoint(0, 1);
            // Anchored at its top-left corner near the top-right of the visible area, so rows
            // placed at negative Y extend downward.
            JoinedPlayerTable.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 290, VisibleBoundsWorldspace.MaxY - 90);
            AddChild(JoinedPlayerTable);
        }

        protected virtual void AddButtons() {
            BackspaceButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon, "images/APKA DATA/BUTTON ICONS/exit");
            BackspaceButton.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 45, VisibleBoundsWorldspace.MaxY - 55);
            AddChild(BackspaceButton);
            BackspaceButton.Click_ended += HandleBackspaceClick;

            SettingsButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon, "images/APKA DATA/BUTTON ICONS/settings");
            SettingsButton.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 45, VisibleBoundsWorldspace.MaxY - 55);
            SettingsButton.Click_ended += HandleSettingsClick;
            AddChild(SettingsButton);

            InfoButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon, "images/APKA DATA/BUTTON ICONS/info");
            InfoButton.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 140, VisibleBoundsWorldspace.MaxY - 55);
            InfoButton.Click_ended += InfoButtonClicked;
            AddChild(InfoButton);

            ReadyButton = FancyButton.FancyButtonFactory(FancyButtonType.Wide, FancyButtonVisual.Text, AppResources.Ready.ToUpper());
            ReadyButton.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 200, VisibleBoundsWorldspace.MinY + 83);
            ReadyButton.Click_ended += HandleReadyButtonClick;
            // Starts hidden; nothing in this class makes it visible.
            ReadyButton.Visible = false;
            AddChild(ReadyButton);
        }

        private void HandleReadyButtonClick(object sender, EventArgs e) {
            // A ready player can always un-ready. Becoming ready requires a connected BLE drone;
            // without one the player hears a prompt and a drone connection table is added on top
            // at z-order 1000.
            bool alreadyReady = PlayerInformation.Ready;

            if (alreadyReady) {
                ReadyButton.SetVisualColor(CCColor3B.White);
                PlayerInformation.UpdateReady(false);
            }
            else {
                if (App.BluetoothLE.Connected) {
                    ReadyButton.SetVisualColor(CCColor3B.Green);
                    PlayerInformation.UpdateReady(true);
                }
                else {
                    Speaker.speak(AppResources.ConnectDrone);
                    AddChild(new DroneConnectTable(), 1000);
                }
            }
        }

        protected void AddChooseColorPicker() {

            var allDronColors = MultiplayerHelper.GenerateAllDroneColorList();

            ColorPickerBackground = new CCSprite("images/HDGraphic/PickNumberLabel/dron_farba_outline");
            ColorPickerBackground.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 150, VisibleBoundsWorldspace.MidY + 80);
            ColorPickerBackground.Opacity = 200;
            ColorPickerBackground.Scale = 0.5f;
            AddChild(ColorPickerBackground, 0);

            ColorPicker = new PickImageLabel(allDronColors, GlobalVariables.CurrentPlayer.GetColor(), "images/HDGraphic/PickNumberLabel/dron_farba_big");
            ColorPicker.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 150, VisibleBoundsWorldspace.MidY + 80);
            ColorPicker.Scale = 0.5f;
            AddChild(ColorPicker, 0);
            ColorPicker.Click_ended += HandleColorPickerClick;
        }

        protected virtual void HandleColorPickerClick(object sender, EventArgs e) {
            var s = sender as PickImageLabel;
            CCColor3B color = s.CurrentColor;
            SetColor(color);
        }

        protected void SetColor(CCColor3B color) {
            GlobalVariables.CurrentPlayer.SetColor(color);
            PlayerInformation.UpdateColor(color);

            // Runs after CurrentPlayer already holds the new color.
            App.BLEMessage.SendDefaultColor();

            //Update Colors
            foreach (CCNode child in Children) {
                // Only direct children are checked; nested nodes that implement IVariableColor are
                // not visited.
                if (child is IVariableColor) {
                    ((IVariableColor)child).UpdatePlayerColor();
                }
            }
            ColorPicker.ChangeColor(color);
        }


        private void HandleSettingsClick(object sender, EventArgs e) {
            AddChild(new SettingsLayer(true), 1000);
        }

        /// <summary>
        /// Keeps palette order and drops every color any table row currently uses; with an empty
        /// table the whole palette is returned.
        /// </summary>
        protected List<CCColor3B> UniqueColors() {
            List<CCColor3B> result = new List<CCColor3B>();
            var allDronColors = MultiplayerHelper.GenerateAllDroneColorList();
            var joinedPlayersColors = JoinedPlayerTable.PlayerItemList.Select(o => o.PlayerInformation.Color);
            foreach (CCColor3B c in allDronColors) {
                if (!joinedPlayersColors.Contains(c)) {
                    result.Add(c);
                }
            }
            return result;
        }

        public virtual void PopIn() { }

        public virtual void PopOut() {
            RemoveFromParent();
            MyDispose();
        }

        public virtual void Reset() {

        }

        /// <summary>
        /// Replaces existing child and fade out current layer which is child of cocossharpscene
        /// </summary>
        /// <param name="newlayer">New layer</param>
        protected virtual void ReplaceLayer(CCLayer newlayer) {
            
            // Children is copied with ToList because PopOut removes each child from the scene
            // during the loop. The foreach cast requires every scene child to implement
            // IGameLayerInterface.
            foreach (IGameLayerInterface child in GlobalVariables.ControlCocosSharpScene.Children.ToList()) {
                if(child != newlayer) {
                    child.PopOut();
                }
            }

            // Added at z-order 0 only if not already a child, so passing the current layer just
            // removes the others.
            if (! GlobalVariables.ControlCocosSharpScene.Children.Contains(newlayer)) {
                GlobalVariables.ControlCocosSharpScene.AddChild(newlayer, 0);
            }            
        }

        protected abstract void InfoButtonClicked(object sender, EventArgs e);

        protected abstract void HandleBackspaceClick(object sender, EventArgs e);

        public virtual void MyDispose() {
            // PopOut calls this after RemoveFromParent, so the node is disposed only once
            // detached.
            base.Dispose();
        }

        /// <summary>
        /// Forces unique colors when existing have the same color
        /// </summary>
        protected void ForcePlayersColorsChangeToUnique() {
            // The first row holding a color keeps it and each later row with a taken color gets
            // the next free one. Example with palette red, green, blue and rows A red, B red, C
            // blue: A keeps red, B gets green (red is in the dictionary, blue is used by C), C
            // keeps blue. Only PlayerInformation changes; the rows repaint when Refresh or
            // RefreshInfo runs.
            Dictionary<CCColor3B, PlayerInfo> dict = new Dictionary<CCColor3B, PlayerInfo>();
            foreach(PlayerTableItem pti in JoinedPlayerTable.PlayerItemList) {
                if (dict.ContainsKey(pti.PlayerInformation.Color)) {
                    var newColor = FindNextFreeColor(dict);
                    pti.PlayerInformation.UpdateColor(newColor);//change color
                    dict.Add(newColor, pti.PlayerInformation);
                }
                else {
                    dict.Add(pti.PlayerInformation.Color, pti.PlayerInformation);
                }
            }
        }

        /// <summary>
        /// Attach exact color to server player
        /// FORCE THAT FROM SERVER CALL THIS METHOD
        /// </summary>
        private CCColor3B FindNextFreeColor(Dictionary<CCColor3B, PlayerInfo> dict) {
            var allDronColors = MultiplayerHelper.GenerateAllDroneColorList();
            // Select is lazy, so each Contains below re-reads the rows' current colors, including
            // ones already reassigned in this pass.
            var joinedPlayersColors = JoinedPlayerTable.PlayerItemList.Select(x => x.PlayerInformation.Color);

            foreach (CCColor3B color in allDronColors) {
                if (!dict.Keys.Contains(color) && !joinedPlayersColors.Contains(color)) {
                    return color;
                }
            }
            // Returned when every palette color is taken, so several rows can end up black.
            return CCColor3B.Black;  
        }

        /// <summary>
        /// NOT pure check for colors. Check only for coherency in table on client side. Server doesn't know about clients drone colors
        /// </summary>
        protected bool NeedToForceColorChange() {
            // True as soon as two rows share a color; an empty or single-row table gives false.
            List<CCColor3B> joinedColors = new List<CCColor3B>();
            foreach(PlayerTableItem pti in JoinedPlayerTable.PlayerItemList) {
                if (joinedColors.Contains(pti.PlayerInformation.Color))
                    return true;
                joinedColors.Add(pti.PlayerInformation.Color);
            }
            return false;
        }
        /// <summary>
        /// call client to change his drone color
        /// </summary>
        protected bool ShouldClientChangeToColor(CCColor3B color) {
            List <CCColor3B> joinedColors = new List<CCColor3B>();
            // Seeded with the local player's color so a remote row matching it counts as a clash.
            // Rows whose Name equals the local name are skipped, so the local row is not compared
            // with itself. Example: local red, rows local red, X blue, Y red returns true at Y.
            joinedColors.Add(PlayerInformation.Color);
            foreach (PlayerTableItem pti in JoinedPlayerTable.PlayerItemList) {
                if (!pti.PlayerInformation.Name.Equals(PlayerInformation.Name)) {
                    if (joinedColors.Contains(pti.PlayerInformation.Color))
                        return true;
                    joinedColors.Add(pti.PlayerInformation.Color);
                }
            }
            return false;
        }
    }
}

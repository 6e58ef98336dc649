/*
 * Draws the mission button as layered sprites with a label, tinted with the current player's
 * colour. It can slide its front layers off to the right and back in again. AddedToScene builds
 * every sprite, so the other members expect it to have run first.
 */
using System;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
    public class MissionButton : Button, IVariableColor
    {
        CCSprite ButtonBacklight;
        CCSprite ButtonFront;
        CCSprite ButtonOutline;
        CCSprite ButtonActive;
        CCLabel MissionLabel;
        CCSprite ButtonBase;
        CCSprite ButtonBaseLight;

        /// <summary>
        /// The base image sets ContentSize, and every child sprite is centred on that size.
        /// </summary>
        public MissionButton(string file = "images/APKA DATA/MISSION BUTTON/mission_button_empty.png")
            : base(file)
        { }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            // All layers share z order 0, so they draw in the order they are added: backlight,
            // front, outline, active, label, base light, base.
            ButtonBacklight = new CCSprite("images/APKA DATA/MISSION BUTTON/mission_button_backlight.png");
            ButtonBacklight.Position = this.ContentSize.Center;
            this.AddChild(ButtonBacklight, 0);

            ButtonFront = new CCSprite("images/APKA DATA/MISSION BUTTON/mission_button_front.png");
            ButtonFront.Position = this.ContentSize.Center;
            this.AddChild(ButtonFront, 0);

            ButtonOutline = new CCSprite("images/APKA DATA/MISSION BUTTON/mission_button_outline.png");
            ButtonOutline.Position = this.ContentSize.Center;
            this.AddChild(ButtonOutline, 0);

            ButtonActive = new CCSprite("images/APKA DATA/MISSION BUTTON/mission_button_active.png");
            ButtonActive.Position = this.ContentSize.Center;
            // The active layer starts hidden and is shown only while the button is pressed.
            ButtonActive.Visible = false;
            this.AddChild(ButtonActive, 0);

            MissionLabel = LabelCreator.CreateLabel(AppResources.Missions.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Center);
            // The label sits 15 points left of centre. OpenButton moves it back to this same spot.
            MissionLabel.Position = new CCPoint(this.ContentSize.Center.X - 15, this.ContentSize.Center.Y);
            this.AddChild(MissionLabel, 0);

            ButtonBaseLight = new CCSprite("images/APKA DATA/MISSION BUTTON/mission_button_baselight.png");
            ButtonBaseLight.Position = this.ContentSize.Center;
            this.AddChild(ButtonBaseLight, 0);

            ButtonBase = new CCSprite("images/APKA DATA/MISSION BUTTON/mission_button_base.png");
            ButtonBase.Position = this.ContentSize.Center;
            this.AddChild(ButtonBase, 0);
     
            UpdatePlayerColor();
        }

        /// <summary>
        /// Tints the four coloured layers with the player's colour, or white when no player is set.
        /// The sprites must already exist, so this can only run after AddedToScene.
        /// </summary>
        public void UpdatePlayerColor()
        {
            CCColor3B color = (GlobalVariables.CurrentPlayer != null) ? GlobalVariables.CurrentPlayer.GetColor() : CCColor3B.White;
            ButtonBacklight.Color = color;
            ButtonOutline.Color = color;
            ButtonActive.Color = color;
            ButtonBaseLight.Color = color;
        }

        public void OpenButton()
        {
            // Slides the four upper layers and the label back to their rest positions over 0.3 s,
            // then enables input. The base layers never move.
            var move = new CCMoveTo(0.3f, this.ContentSize.Center);
            ButtonBacklight.RunAction(move);
            ButtonFront.RunAction(move);
            ButtonOutline.RunAction(move);
            ButtonActive.RunAction(move);

            var move2 = new CCMoveTo(0.3f, new CCPoint(this.ContentSize.Center.X - 15, this.ContentSize.Center.Y));
            MissionLabel.RunAction(move2);

            Enable();
        }

        public void CloseButton()
        {
            // Slides the same layers past the right edge, 60 points beyond the width for the
            // sprites and 45 for the label, and disables input.
            var moveb = new CCMoveTo(0.3f, new CCPoint(this.ContentSize.Width + 60, ContentSize.Center.Y));
            ButtonBacklight.RunAction(moveb);
            ButtonFront.RunAction(moveb);
            ButtonOutline.RunAction(moveb);
            ButtonActive.RunAction(moveb);

            var move2 = new CCMoveTo(0.3f, new CCPoint(this.ContentSize.Width + 45, ContentSize.Center.Y));
            MissionLabel.RunAction(move2);

            Disable();
        }


        /// <summary>
        /// The null check covers press visuals that arrive before AddedToScene has created the
        /// active sprite.
        /// </summary>
        protected override void ChangeVisualPressed()
        {
            if (ButtonActive != null) { ButtonActive.Visible = true; }
        }

        protected override void ChangeVisualRest()
        {
            if (ButtonActive != null) { ButtonActive.Visible = false; }
        }
    }
}

/*
 * Builds a calibration button from four stacked sprites. This sprite is the back, and the mid,
 * front and arrow sprites are centred children added in AddedToScene. Mid and arrows are
 * PlayerColorSprite and follow the player colour, while Enable and Disable set all four sprites to
 * full or faded opacity.
 */
using CocosSharp;

using View = Android.Views.View;
using Android.Graphics;
using Android.Views;

namespace WelmeZo
{
    public class JoystickCalibrationButton : CCSprite, IVariableColor
    {
        PlayerColorSprite ButtonMid;
        CCSprite ButtonFront;
        PlayerColorSprite ButtonArrows;

        public JoystickCalibrationButton() : base("images/APKA DATA/YAW CALIBRATION/calibrate_yaw_button_back.png")
        {
        }

        /// <summary>
        /// Enable, Disable and UpdatePlayerColor use the children created here, so they need the
        /// button to have been added to a scene first.
        /// </summary>
        protected override void AddedToScene()
        {
            base.AddedToScene();

            ButtonMid = new PlayerColorSprite("images/APKA DATA/YAW CALIBRATION/calibrate_yaw_button_mid.png");
            ButtonMid.Position = ContentSize.Center;
            AddChild(ButtonMid);

            ButtonFront = new CCSprite("images/APKA DATA/YAW CALIBRATION/calibrate_yaw_button_front.png");
            ButtonFront.Position = ContentSize.Center;
            AddChild(ButtonFront);

            ButtonArrows = new PlayerColorSprite("images/APKA DATA/YAW CALIBRATION/yaw_calibration_arrows.png");
            ButtonArrows.Position = ContentSize.Center;
            AddChild(ButtonArrows);

            UpdatePlayerColor();
        }

        public void Enable()
        {
            this.Opacity = 255;
            ButtonMid.Opacity = 255;
            ButtonFront.Opacity = 255;
            ButtonArrows.Opacity = 255;
        }

        public void Disable()
        {
            // An opacity of 100 out of 255 dims the button while keeping it visible.
            this.Opacity = 100;
            ButtonMid.Opacity = 100;
            ButtonFront.Opacity = 100;
            ButtonArrows.Opacity = 100;
        }

        public void UpdatePlayerColor()
        {
            if (GlobalVariables.CurrentPlayer != null)
            {
                ButtonMid.UpdatePlayerColor();
                ButtonArrows.UpdatePlayerColor();
            }
        }
    }
} 

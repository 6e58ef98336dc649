/*
 * Builds the round launch button, labelled auto take-off or auto-land by the start flag, with a
 * ring in the player's colour. The ring and label are created in the constructor but placed only
 * once the button is in a scene and its size is known.
 */
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
    // The round launch button of the control screens: auto take-off (start) or auto-land, in the player's colour.
    public class AutoStartButton : Button, IVariableColor
    {
        readonly PlayerColorSprite Ring;
        readonly CCLabel Label;

        public AutoStartButton(bool start, string imagePrefix) : base(imagePrefix)
        {
            Ring = new PlayerColorSprite("LAUNCH BUTTON/2 ALFA");
            Label = LabelCreator.CreateLabel((start ? AppResources.Autotakeoff : AppResources.Autoland).ToUpper(), "fonts/Montserrat-SemiBold.ttf", 17, CCTextAlignment.Center);
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();
            Ring.Position = ContentSize.Center;
            // The ring sits at z-order 5, under the label at 10.
            AddChild(Ring, 5);
            Label.Position = ContentSize.Center;
            AddChild(Label, 10);
        }

        public void UpdatePlayerColor()
        {
            Ring.UpdatePlayerColor();
        }
    }
}

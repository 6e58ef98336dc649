/*
 * Tutorial scene showing how to switch bumper colour in the drone settings. A tablet image carries
 * a settings row and a stickers-colour row, with a bumper image above it. Green and red bumpers
 * and green and red buttons share positions in pairs. A repeating sequence on the scene swaps
 * which colour is visible every second, so the bumper and the button always show the same colour.
 */
using System;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
    public class ChangeBumperColorsARTutorialScene : TutorialScene
    {
        CCSprite GreenBumper;
        CCSprite RedBumper;

        CCSprite GreenButton;
        CCSprite RedButton;

        #region Constructors

        public ChangeBumperColorsARTutorialScene()
        {
        }

        #endregion

        #region ON ADDED TO SCENE

        protected override void AddedToScene()
        {
            base.AddedToScene();

            Label.Text = AppResources.SettingsBumpersColor.ToUpper();
            // Placed 70 points below the top edge of the visible area.
            Label.Position = new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MaxY - 70);

            CCSprite tablet = new CCSprite("AR/tablet hands_smaller.png");
            tablet.Position = new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MinY + 250);
            AddChild(tablet, 0);

            // On 4:3 and 16:10 screens the tablet drops 60 points. The bumpers and labels are
            // placed afterwards relative to tablet.Position, so they move down with it.
            if (GlobalVariables.ScreenResolution == Resolution.Res4x3 || GlobalVariables.ScreenResolution == Resolution.Res16x10)
                tablet.PositionY -= 60;

            GreenBumper = new CCSprite("AR/green bumpers.png");
            GreenBumper.Position = tablet.Position + new CCPoint(0, 300);
            AddChild(GreenBumper, 0);

            RedBumper = new CCSprite("AR/red bumpers.png");
            RedBumper.Position = tablet.Position + new CCPoint(0, 300);
            RedBumper.Visible = false;
            AddChild(RedBumper, 0);

            CCLabel droneSettigsLabel = LabelCreator.CreateLabel(AppResources.DroneSettings.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 15, CCTextAlignment.Right);
            // A left-edge anchor makes both labels start at the same x, 170 points left of the
            // tablet centre.
            droneSettigsLabel.AnchorPoint = new CCPoint(0, 0.5f);
            droneSettigsLabel.Position = tablet.Position + new CCPoint(-170, 175);
            AddChild(droneSettigsLabel, 0);

            CCSprite settings = new CCSprite("images/APKA DATA/BUTTON ICONS/settings.png");
            settings.Position = droneSettigsLabel.Position + new CCPoint(320, -5);
            settings.Scale = 0.8f;
            AddChild(settings, 0);

            CCLabel stickersColorLabel = LabelCreator.CreateLabel(AppResources.StickersColor.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 15, CCTextAlignment.Right);
            stickersColorLabel.AnchorPoint = new CCPoint(0, 0.5f);
            stickersColorLabel.Position = tablet.Position + new CCPoint(-170, 0);
            AddChild(stickersColorLabel, 0);

            GreenButton = new CCSprite("AR/green button");
            GreenButton.Position = stickersColorLabel.Position + new CCPoint(275, 0);
            AddChild(GreenButton, 0);

            RedButton = new CCSprite("AR/red button");
            RedButton.Position = GreenButton.Position;
            RedButton.Visible = false;
            AddChild(RedButton, 0);

            StartAnimation();
        }

        #endregion

        private void StartAnimation()
        {

            // When the scene's scale is already 1, this one-second action changes nothing visible
            // and only acts as a delay between the colour switches.
            var scale1 = new CCScaleTo(1, 1);
            // Shows the green bumper and button and hides the red pair.
            var chnageToRed = new CCCallFunc(() => 
            {
                GreenButton.Visible = true;
                GreenBumper.Visible = true;

                RedBumper.Visible = false;
                RedButton.Visible = false;
            });
            // Shows the red bumper and button and hides the green pair.
            var chnageToGreen = new CCCallFunc(() => 
            {
                GreenButton.Visible = false;
                GreenBumper.Visible = false;

                RedBumper.Visible = true;
                RedButton.Visible = true;
            });

            RepeatForever(new CCSequence(scale1, chnageToGreen, scale1, chnageToRed));
        }
    }
}

/*
 * Menu for picking a multiplayer mode, with two mirrored buttons and an info overlay.
 * Player-vs-player goes on to the create/join screen only while a drone is connected over
 * Bluetooth LE. Team-vs-team opens only for a player with ShareControlUnlocked. In every blocked
 * case the message is spoken and shown, and the menu stays. Back returns to IntroLayer.
 */
using System;
using WelmeZo.Localization.Resx;

using CocosSharp;

namespace WelmeZo
{
    public class ChooseModeLayer : BasicLayer
    {
        LevelButton PVPButton;

        LevelButton TVTButton;

        float Distance = 125;
       
        public ChooseModeLayer()
        {
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            AddBackspaceButton();
            AddInfoButton();

            // DrawOutlines gets the same Distance used below, so the outlines line up with the two
            // buttons placed 125 units left and right of the screen centre.
            LevelButton.DrawOutlines(this, 2, VisibleBoundsWorldspace, Distance);

            PVPButton = new LevelButton(new CCSprite("MULTIPLAYER GAME/pvp_icon.png"), "Player vs. Player");
            PVPButton.Position = new CCPoint(VisibleBoundsWorldspace.MidX - Distance, VisibleBoundsWorldspace.MidY);
            PVPButton.Click_ended += PVPClicked;
            AddChild(PVPButton);

            TVTButton = new LevelButton(new CCSprite("MULTIPLAYER GAME/tvt_icon.png"), "Team vs. Team");
            TVTButton.Position = new CCPoint(VisibleBoundsWorldspace.MidX + Distance, VisibleBoundsWorldspace.MidY);
            TVTButton.Click_ended += TVTClicked;
            AddChild(TVTButton);
        }

        protected override void BackspaceClicked(object sender, EventArgs e)
        {
            ReplaceLayer(new IntroLayer());
        }

        protected override void InfoClicked(object sender, EventArgs e)
        {
            // The z-order of 1000 keeps the overlay above the mode buttons. BasicInfoLayer pauses
            // this layer until it is closed.
            AddChild(new BasicInfoLayer("Multiplayer", "Player vs. Player - Compete in games with up to 8 players.\n\nTeam vs. Team - form at least 2 teams of up to 4 players.\nEach team control single drone and drone control is split between team players."), 1000);
        }

        void PVPClicked(object sender, EventArgs e)
        {
            // Without a connected drone the prompt is both spoken and shown as an upper-case
            // message, and the method returns before switching layers.
            if (!App.BluetoothLE.Connected)
            {
                Speaker.speak(AppResources.ConnectDrone);
                MessageIndicator.GenerateMessageIndicator(AppResources.ConnectDrone.ToUpper(), 1);
                return;
            }

            ReplaceLayer(new CreateJoinLayer());
        }

        void TVTClicked(object sender, EventArgs e)
        {
            // Team mode is gated on the current player's unlock flag. Otherwise a coming-soon
            // notice is spoken and shown instead.
            if (GlobalVariables.CurrentPlayer.ShareControlUnlocked)
                ReplaceLayer(new SCLayer());
            else
            {
                Speaker.speak(AppResources.ComingSoon);
                MessageIndicator.GenerateMessageIndicator(AppResources.ComingSoon.ToUpper(), 1);
            }
        }
    }
}

/*
 * Entry screen for shared control that leads to team creation or to the join search. Back returns
 * to mode selection.
 */
using System;
using CocosSharp;

namespace WelmeZo
{
    public class SCLayer : BasicLayer
    {
        FancyButton CreateButton;
        FancyButton SearchButton;

        public SCLayer()
        {
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();
            AddButtons();
        }

        void AddButtons()
        {
            AddBackspaceButton();
            AddInfoButton();
            AddHeader("Shared control");

            // The two buttons sit 100 units above and below the vertical middle of the visible
            // area.
            CreateButton = FancyButton.FancyButtonFactory(FancyButtonType.Wide, FancyButtonVisual.Text, "CREATE TEAM", 1);
            CreateButton.Position = new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MidY + 100);
            CreateButton.Click_ended += CreateClicked;
            AddChild(CreateButton);

            SearchButton = FancyButton.FancyButtonFactory(FancyButtonType.Wide, FancyButtonVisual.Text, "JOIN TEAM", 1);
            SearchButton.Position = new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MidY - 100);
            SearchButton.Click_ended += SearchClicked;
            AddChild(SearchButton);
        }

        protected override void BackspaceClicked(object sender, EventArgs e)
        {
            ReplaceLayer(new ChooseModeLayer());
        }

        protected override void InfoClicked(object sender, EventArgs e)
        {
            AddChild(new BasicInfoLayer("Shared control", "Create new team or join already existing team."), 1000);
        }

        /// <summary>
        /// A player with the developer password set can create a team without a drone. Everyone
        /// else needs a connected Bluetooth LE drone and gets a spoken and written prompt when it
        /// is missing.
        /// </summary>
        void CreateClicked(object sender, EventArgs e)
        {
            if (GlobalVariables.CurrentPlayer.DevPasswordSet)
            {
                ReplaceLayer(new SCCreateLayer());
            }
            else if (!App.BluetoothLE.Connected)
            {
                Speaker.speak(WelmeZo.Localization.Resx.AppResources.ConnectDrone);
                MessageIndicator.GenerateMessageIndicator(WelmeZo.Localization.Resx.AppResources.ConnectDrone.ToUpper(), 1.0f);
            }
            else
            {
                ReplaceLayer(new SCCreateLayer());
            }

        }

        void SearchClicked(object sender, EventArgs e)
        {
            // SCSearchLayer starts the client itself when it is constructed.
            ReplaceLayer(new SCSearchLayer());
        }
    }
}

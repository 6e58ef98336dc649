/*
 * Groups RadioButton nodes so that one of them is selected. When added to a scene it adds the
 * buttons as children, clears them all and selects the initial one; each click clears all the
 * buttons again and selects the one clicked.
 */
using System;
using System.Collections.Generic;

using CocosSharp;

using View = Android.Views.View;
using Android.Graphics;
using Android.Views;

namespace WelmeZo
{
    public class RadioButtonControls : CCNode
    {
        public List<RadioButton> ButtonList { get; private set; }
        public RadioButton SelectedButton { get; private set; }
        public RadioButtonControls(List<RadioButton>buttonList, RadioButton selectedButton)
        {
            ButtonList = buttonList;
            SelectedButton = selectedButton;
        }
        protected override void AddedToScene()
        {
            base.AddedToScene();

            foreach (var button in ButtonList)
            {
                button.Click_ended += RadioButtonClicked;
                button.Selected = false;
                this.AddChild(button);
            }

            // Runs after the loop so the initial choice is not cleared again; the selectedButton
            // given to the constructor must not be null.
            SelectedButton.Selected = true;
        }

        private void RadioButtonClicked(object sender, EventArgs e)
        {
            foreach(var button in ButtonList)
            {
                button.Selected = false;
            }

            (sender as RadioButton).Selected = true;
            // SelectedButton always follows the most recently clicked button.
            SelectedButton = (sender as RadioButton);
        }
    }
}

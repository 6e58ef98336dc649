/*
 * One row of radio buttons choosing which player holds a control. AddedToScene places the icon and
 * a pre-selected first button for the host. AddButton appends a column per client, disabled when
 * the row was created with enabled false. Clicking a button deselects the rest, and SelectedIndex
 * reports the chosen column.
 */
using System;

using CocosSharp;

using System.Collections.Generic;

namespace WelmeZo
{
    public class SCControlRow : CCNode
    {
        /// <summary>
        /// Returns the index of the first selected button, or 0 (the host column) when none is
        /// selected.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                for(int i = 0; i < ButtonList.Count; i++) 
                {
                    if (ButtonList[i].Selected)
                        return i;
                }

                return 0;
            }
        }

        List<RadioButton> ButtonList = new List<RadioButton>();

        SCControlDisplayItem IconItem;

        const int ButtonDistance = 150;

        bool Enabled;

        public SCControlRow(string iconFile, string text, bool enabled = true)
        {
            Enabled = enabled;

            IconItem = new SCControlDisplayItem(iconFile, text);
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            IconItem.Scale = 0.35f;
            IconItem.Position = new CCPoint(-VisibleBoundsWorldspace.MidX + 100, 0);
            AddChild(IconItem);
            IconItem.Active = true;

            var button = new RadioButton("");
            // Column x = -MidX + 100 + 150 * (count + 1). The host button at count 0 sits at -MidX
            // + 250, one step right of the icon at -MidX + 100.
            button.Position = new CCPoint(-VisibleBoundsWorldspace.MidX + 100 + (ButtonDistance * (ButtonList.Count + 1)), 0);
            button.Click_ended += ButtonClicked;
            AddChild(button, 0);
            button.Selected = true;
            ButtonList.Add(button);
        }

        public void AddButton()
        {
            var button = new RadioButton("");
            button.Position = new CCPoint(-VisibleBoundsWorldspace.MidX + 100 + (ButtonDistance * (ButtonList.Count + 1)), 0);
            button.Click_ended += ButtonClicked;
            AddChild(button, 0);

            if (!Enabled)
                button.Disable();

            ButtonList.Add(button);
        }

        /// <summary>
        /// Index 0, the host button, is never removed. If the removed button was selected, the
        /// selection moves back to the host. Buttons from the index onward then slide left 150 to
        /// close the gap.
        /// </summary>
        public void RemoveItem(int index)
        {
            if(index > 0 && index < ButtonList.Count) 
            {
                var item = ButtonList[index];

                if(item.Selected) 
                {
                    SelectFirstButton();
                }

                item.RemoveFromParent();
                item.Dispose();
                item.Click_ended -= ButtonClicked;

                ButtonList.RemoveAt(index);
            }

            for (int i = index; i < ButtonList.Count; i++)
            {
                ButtonList[i].PositionX -= 150;
            }
        }

        /// <summary>
        /// Clearing every button before selecting the sender keeps one selection per row.
        /// </summary>
        void ButtonClicked(object sender, EventArgs e)
        {
            foreach (var item in ButtonList)
                item.Selected = false;

            (sender as RadioButton).Selected = true;
        }

        void SelectFirstButton()
        {
            foreach (var item in ButtonList)
                item.Selected = false;

            ButtonList[0].Selected = true;
        }
    }
}

/*
 * Makes a Button whose tint steps through a list of colors on each completed click, wrapping to
 * the first after the last. ButtonOriginColor, Color and CurrentColor are set to the same value at
 * every change.
 */
using System;
using System.Collections.Generic;
using CocosSharp;

namespace WelmeZo
{
    public class PickImageLabel : Button
    {
        //Setting game colors
        public List<CCColor3B> ColorList
        {
            get; set;
        }

        public CCColor3B CurrentColor
        {
            get; private set;
        }

        int CurrentColorIndex;

        public PickImageLabel(List<CCColor3B> colorList, CCColor3B currentColor, string spriteName):base(spriteName)
        {
            ColorList = colorList;
            CurrentColor = currentColor;
            ButtonOriginColor = CurrentColor;
            Color = currentColor;
            // If the start color is not in the list, FindIndex gives -1, so the first click
            // selects index 0.
            CurrentColorIndex = ColorList.FindIndex(x => x.Equals(CurrentColor));
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            Click_ended += CurrentItemSpriteClickEndedColor;
        }

        void CurrentItemSpriteClickEndedColor(object sender, EventArgs e)
        {
            // With three colors, index 2 wraps to 0.
            CurrentColorIndex = (CurrentColorIndex + 1) < ColorList.Count ? (CurrentColorIndex + 1) : 0;
            CurrentColor = ColorList[CurrentColorIndex];
            ButtonOriginColor = CurrentColor;
            Color = CurrentColor;
        }

        /// <summary>
        /// Sets the color without moving CurrentColorIndex, so the next click continues from the
        /// previous list position.
        /// </summary>
        public void ChangeColor(CCColor3B color)
        {
            CurrentColor = color;
            ButtonOriginColor = color;
            Color = color;
        }
        public override void Enable()
        {
            base.Enable();
            // Re-applied after base.Enable so the picked color shows.
            Color = CurrentColor;
        }
    }
}

/*
 * A touch control that shows an integer between fixed bounds, with a minus button to its left and
 * a plus button to its right. The constructor only clamps the starting value. The label and
 * buttons are built in AddedToScene. Each click steps the value with wrap-around, updates the
 * label, then raises NumberChanged.
 */
using System;
using CocosSharp;

namespace WelmeZo
{
    public class NumberPicker : CCNode
    {
        public int CurrentValue { get; private set; }
        private CCLabel NumberLabel;

        private Button PlusButton;
        private Button MinusButton;

        private int Min;
        private int Max;

        public event EventHandler NumberChanged;

        public NumberPicker(int min, int max, int currentValue)
        {
            this.Min = min;
            this.Max = max;

            // A start value outside the range is pulled to the nearest bound, so 9 with a range of
            // 1 to 4 becomes 4.
            this.CurrentValue = CCMathHelper.Clamp(currentValue, min, max);
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            NumberLabel = LabelCreator.CreateLabel(CurrentValue.ToString(), "fonts/Montserrat-SemiBold.ttf", 45, CCTextAlignment.Center);
            NumberLabel.Position = new CCPoint(this.ContentSize.Width/2, this.ContentSize.Height/2);
            this.AddChild(NumberLabel);

            MinusButton = new Button("images/HDGraphic/PickNumberLabel/minusko");
            MinusButton.Position = new CCPoint(this.ContentSize.Width/2 - 60,this.ContentSize.Height/2 - 5);
            MinusButton.Click_ended += HandleMinusClick;
            this.AddChild(MinusButton);

            PlusButton = new Button("images/HDGraphic/PickNumberLabel/plusko");
            PlusButton.Position = new CCPoint(this.ContentSize.Width / 2 + 60, this.ContentSize.Height / 2 - 5);
            PlusButton.Click_ended += HandlePlusClick;
            this.AddChild(PlusButton);
        }

        /// <summary>
        /// Stepping below Min wraps to Max, so with a range of 1 to 4 the value 1 becomes 4. The
        /// handler writes to NumberLabel, which is assigned only in AddedToScene.
        /// </summary>
        private void HandleMinusClick(Object sender, EventArgs e)
        {

            CurrentValue--;
            CurrentValue = (CurrentValue < Min) ? Max : CurrentValue;
            NumberLabel.Text = CurrentValue.ToString();

            NumberChanged?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Stepping above Max wraps to Min. The label is already updated by the time subscribers
        /// are notified.
        /// </summary>
        private void HandlePlusClick(Object sender, EventArgs e)
        {
            CurrentValue++;
            CurrentValue = (CurrentValue > Max) ? Min : CurrentValue;
            NumberLabel.Text = CurrentValue.ToString();

            NumberChanged?.Invoke(this, new EventArgs());
        }
    }
}

/*
 * Draws a horizontal slider in which a player-coloured bar progress timer fills the background
 * sprite, a knob sprite tracks the end of the fill, and a label to the right shows the whole
 * percent. The value is held as a percentage inside the progress timer and is mapped linearly onto
 * the constructor's range through CurrentRealValue. Child nodes are built only in AddedToScene, so
 * the value properties must not be set before the control is in a scene. Touches are caught by a
 * listener on the nearest CCLayer ancestor, and SlideStarted, SlideMoved and SlideEnded fire with
 * null event args.
 */
using System;
using System.Collections.Generic;
using CocosSharp;

namespace WelmeZo
{
    public class SliderControl : CCSprite, IVariableColor
    {
        CCProgressTimer SliderProgressStatus;
        CCSprite SliderSprite;
        PlayerColorSprite SliderOutline;
        CCLabel PercentageLabel;
        bool IsTouchInside;
        CCEventListenerTouchAllAtOnce TouchListener;
        /// <summary>
        /// The range bounds come from the constructor; InitialValue is clamped into them and
        /// applied once in AddAssets.
        /// </summary>
        float MinimalValue;
        float MaximalValue;
        float InitialValue;

        public event EventHandler SlideStarted;
        public event EventHandler SlideMoved;
        public event EventHandler SlideEnded;
        /// <summary>
        /// Stored in SliderProgressStatus.Percentage on a 0 to 100 scale. Setting it also moves the
        /// knob to the same fraction of this sprite's unscaled width (25 on a 400 wide sprite puts
        /// the knob at x 100) and shows the value truncated to an int.
        /// </summary>
        public float CurrentPercentageValue
        {
            get {return SliderProgressStatus.Percentage; }
            set
            {
                SliderProgressStatus.Percentage = value;
                SliderSprite.PositionX = ContentSize.Width * SliderProgressStatus.Percentage / 100;
                if (PercentageLabel != null)
                {
                    PercentageLabel.Text = ((int)CurrentPercentageValue).ToString();
                }
                // Keeps the inline sprite centred on its parent knob.
                SliderOutline.PositionX = SliderSprite.ContentSize.Center.X;
            }
        }

        /// <summary>
        /// Maps the percentage linearly onto MinimalValue..MaximalValue: with min 10, max 30 and 50
        /// percent, the getter returns 10 + 20 * 0.5 = 20. The setter clamps first, so setting 40
        /// with the same range stores 100 percent.
        /// </summary>
        public float CurrentRealValue
        {
            get {
                float Difference = MaximalValue - MinimalValue;
                float Value = Difference * (CurrentPercentageValue / 100);
                return MinimalValue + Value; }
            set
            {
                float Value = CCMathHelper.Clamp(value, MinimalValue, MaximalValue);
                Value = ((Value - MinimalValue) / (MaximalValue - MinimalValue)) * 100;
                SliderProgressStatus.Percentage = Value;
                SliderSprite.PositionX = ContentSize.Width * SliderProgressStatus.Percentage / 100;
                if (PercentageLabel != null)
                {
                    PercentageLabel.Text = ((int)CurrentPercentageValue).ToString();
                }
                SliderOutline.PositionX = SliderSprite.ContentSize.Center.X;
            }
        }
        public SliderControl(float min, float max, float initialValue) : 
            base("images/APKA DATA/SETTINGS/ADJUST SLIDER/slider_progress_outline.png")
        {
            MinimalValue = min;
            MaximalValue = max;
            InitialValue = CCMathHelper.Clamp(initialValue, MinimalValue, MaximalValue);
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            AddAssets();

            TouchListener = new CCEventListenerTouchAllAtOnce();
            TouchListener.OnTouchesBegan += HandleTouchesBegan;
            TouchListener.OnTouchesMoved += HandleTouchesMoved;
            TouchListener.OnTouchesEnded += HandleTouchesEnded;
            CCNode node = Parent;
            // Climbs parent links until it finds a CCLayer and registers the listener there, so
            // some ancestor must be a CCLayer.
            while (!(node is CCLayer)) { node = node.Parent; }
            node.AddEventListener(TouchListener);

            // Animates the bar from empty up to the current percentage over 0.1 s on first
            // display.
            CCProgressFromTo progress = new CCProgressFromTo(0.1f, 0, CurrentPercentageValue);
            SliderProgressStatus.RunAction(progress);
        }

        void AddAssets()
        {
            SliderProgressStatus = new CCProgressTimer("images/APKA DATA/SETTINGS/ADJUST SLIDER/slider_progress.png");
            SliderProgressStatus.Type = CCProgressTimerType.Bar;
            SliderProgressStatus.Position = ContentSize.Center;
            // A midpoint of (0,0) with a rate of (1,0) makes the bar grow horizontally from the
            // left edge only.
            SliderProgressStatus.Midpoint = new CCPoint(0, 0);
            SliderProgressStatus.BarChangeRate = new CCPoint(1, 0);
            SliderProgressStatus.Sprite.Color = GlobalVariables.CurrentPlayer.GetColor();
            SliderProgressStatus.Color = GlobalVariables.CurrentPlayer.GetColor();
            AddChild(SliderProgressStatus);

            SliderSprite = new CCSprite("images/APKA DATA/SETTINGS/ADJUST SLIDER/slider_outline");
            SliderSprite.PositionY = ContentSize.Height / 2;
            SliderSprite.PositionX = ContentSize.Width * CurrentPercentageValue / 100;
            AddChild(SliderSprite);

            SliderOutline = new PlayerColorSprite("images/APKA DATA/SETTINGS/ADJUST SLIDER/slider_inline.png");
            SliderOutline.Position = SliderSprite.ContentSize.Center;
            SliderSprite.AddChild(SliderOutline, 2);

            // Converts the clamped initial value to a percentage; with min 0, max 200 and initial
            // 50 this gives 25. PercentageLabel is still null at this point, which the setter's
            // null check allows for.
            CurrentPercentageValue = ((InitialValue - MinimalValue) / (MaximalValue - MinimalValue)) * 100;

            PercentageLabel = LabelCreator.CreateLabel(((int)CurrentPercentageValue).ToString(),
                "fonts/Montserrat-SemiBold.ttf", 20);
            PercentageLabel.PositionY = ContentSize.Height / 2;
            PercentageLabel.PositionX = ContentSize.Width + 100;
            AddChild(PercentageLabel);

            UpdatePlayerColor();
        }

        private void HandleTouchesBegan(List<CCTouch> touches, CCEvent touchEvent)
        {
            CCTouch touch = touches[0];
            if (touch != null)
            {
                // The hit test uses a 1 by 30 rectangle around the touch, so a tap up to 15 units
                // above or below the slider's box still counts.
                bool intersectsrect = this.BoundingBoxTransformedToWorld.IntersectsRect(
                    new CCRect(touch.Location.X - 0.5f, touch.Location.Y - 15, 1, 30));
                if (intersectsrect)
                {
                    IsTouchInside = true;
                    // Treats PositionX - ScaledContentSize.Width / 2 as the left edge and divides
                    // by ScaleX to get the local unscaled X. With PositionX 300, a scaled width of
                    // 200 and ScaleX 0.5, a touch at 250 gives (250 - 200) / 0.5 = 100.
                    float value = (touch.Location.X - (PositionX - (ScaledContentSize.Width / 2))) / ScaleX;
                    if (value >= 0 && value <= ContentSize.Width)
                    {
                        SliderSprite.PositionX = (touch.Location.X - (PositionX - (ScaledContentSize.Width / 2))) / ScaleX;
                        SliderOutline.Position = SliderSprite.ContentSize.Center;

                        CurrentPercentageValue = (SliderSprite.PositionX / ContentSize.Width) * 100;
                        PercentageLabel.Text = ((int)CurrentPercentageValue).ToString();
                    }
                    // Fires for any touch that hits the slider, even one whose X fell outside the
                    // range and left the value unchanged.
                    if (SlideStarted != null)
                    {
                        SlideStarted(this, null);
                    }
                }
            }
        }
        private void HandleTouchesMoved(List<CCTouch> touches, CCEvent touchEvent)
        {
            CCTouch touch = touches[0];
            if (touch != null)
            {
                // Only drags that began on the slider move it; positions past either end pin the
                // knob at 0 or 100 percent.
                if (IsTouchInside)
                {
                    float value = (touch.Location.X - (PositionX - (ScaledContentSize.Width / 2))) / ScaleX;
                    if (value >= 0 && value <= ContentSize.Width)
                    {
                        SliderSprite.PositionX = (touch.Location.X - (PositionX - (ScaledContentSize.Width / 2))) / ScaleX;
                        CurrentPercentageValue = (SliderSprite.PositionX / ContentSize.Width) * 100;
                    }
                    if (value >= ContentSize.Width)
                    {
                        SliderSprite.PositionX = ContentSize.Width;
                        CurrentPercentageValue = 100f;
                    } else if (value <= 0)
                    {
                        SliderSprite.PositionX = 0;
                        CurrentPercentageValue = 0f;
                    }
                    SliderOutline.Position = SliderSprite.ContentSize.Center;
                    PercentageLabel.Text = ((int)CurrentPercentageValue).ToString();
                    if (SlideMoved != null)
                    {
                        SlideMoved(this, null);
                    }
                }
            }
        }
        private void HandleTouchesEnded(List<CCTouch> touches, CCEvent touchEvent)
        {
            // Ends of touches that did not start on the slider are ignored and raise no event.
            if (!IsTouchInside)
            {
                return;
            }
            IsTouchInside = false;

            PercentageLabel.Text = ((int)CurrentPercentageValue).ToString();

            if (SlideEnded != null)
            {
                SlideEnded(this, null);
            }
        }

        /// <summary>
        /// Greys this sprite and every direct child except the label, bar included, and turns off
        /// touch handling. The inline sprite is a child of the knob rather than of this sprite, so
        /// it is greyed separately.
        /// </summary>
        public void Disable()
        {
            TouchListener.IsEnabled = false;
            this.Color = new CCColor3B(100, 100, 100);
            foreach (CCNode node in Children)
            {
                if (node != PercentageLabel)
                {
                    node.Color = this.Color;
                }
            }
            SliderOutline.Color = new CCColor3B(100, 100, 100);
        }

        public void Enable()
        {
            TouchListener.IsEnabled = true;
            this.Color = new CCColor3B(255, 255, 255);
            foreach (CCNode node in Children)
            {
                if (node != PercentageLabel)
                {
                    node.Color = this.Color;
                }
            }
            // The loop above has reset the bar to white, so the player colour is reapplied
            // afterwards.
            UpdatePlayerColor();
        }

        /// <summary>
        /// Reapplies the current player's colour to the inline sprite and to the bar's sprite.
        /// </summary>
        public void UpdatePlayerColor()
        {
            SliderOutline.UpdatePlayerColor();
            SliderProgressStatus.Sprite.Color = GlobalVariables.CurrentPlayer.GetColor();
            SliderProgressStatus.Sprite.UpdateColor();
        }
    }
}

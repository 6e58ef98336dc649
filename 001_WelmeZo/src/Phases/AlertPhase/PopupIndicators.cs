/*
 * Shows short banners that slide down from above the visible area, wait, slide back up and remove
 * themselves. Callers use the static Generate methods, which queue creation 0.1 s later and add
 * the node to GlobalVariables.IndicatorLayer. The node then builds its children in AddedToScene,
 * places itself above the top of the visible bounds and starts its move sequence. MessageIndicator
 * is a text bar tinted with the current player's color; CurrencyEarnedMessageIndicator shows a
 * "+amount" label with a currency icon on a drawn rectangle.
 */
using System;

using CocosSharp;

namespace WelmeZo
{
    public class MessageIndicator : CCNode
    {
        private float Duration;
        private string Text;

        private CCSprite BackgroundSprite;
        private CCSprite LeftHolderSprite;
        private CCSprite LeftHolderLightSprite;
        private CCSprite RightHolderSprite;
        private CCSprite RightHolderLightSprite;

        private CCLabel TextLabel;

        public MessageIndicator(string text, float duration)
        {
            Text = text;
            Duration = duration;
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            // One color tints the background and both holder lights, so all three follow the
            // current player.
            CCColor3B color = GlobalVariables.CurrentPlayer.GetColor();

            BackgroundSprite = new CCSprite("images/APKA DATA/POPUP INFO/backlight_new.png");
            BackgroundSprite.Position = this.ContentSize.Center;
            BackgroundSprite.Color = color;
            this.AddChild(BackgroundSprite);

            LeftHolderSprite = new CCSprite("images/APKA DATA/POPUP INFO/left_holder.png");
            this.AddChild(LeftHolderSprite);
            LeftHolderLightSprite = new CCSprite("images/APKA DATA/POPUP INFO/left_holder_light.png");
            // Each light image is a child of its holder and is centered in the holder's own space,
            // so it moves with the holder when the holder is positioned below.
            LeftHolderLightSprite.Position = LeftHolderSprite.ContentSize.Center;
            LeftHolderLightSprite.Color = color;
            LeftHolderSprite.AddChild(LeftHolderLightSprite);

            RightHolderSprite = new CCSprite("images/APKA DATA/POPUP INFO/right_holder.png");
            this.AddChild(RightHolderSprite);
            RightHolderLightSprite = new CCSprite("images/APKA DATA/POPUP INFO/right_holder_light.png");
            RightHolderLightSprite.Position = RightHolderSprite.ContentSize.Center;
            RightHolderLightSprite.Color = color;
            RightHolderSprite.AddChild(RightHolderLightSprite);

            TextLabel = LabelCreator.CreateLabel(Text, "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Center);
            TextLabel.Position = this.ContentSize.Center;
            this.AddChild(TextLabel);

            // The background is stretched horizontally to the text width plus 80: a 200-wide label
            // over a 560-wide source image gives 280 / 560 = 0.5.
            float width = TextLabel.ContentSize.Width + 80;
            float srcWidth = BackgroundSprite.ContentSize.Width;
            float scale = width / srcWidth;
            BackgroundSprite.ScaleX = scale;

            float holderDelta = 13;
            // ScaledContentSize.Center.X is half the stretched width, so the holders sit at both
            // ends, pulled inward by 13 times the scale; with a stretched width of 280 and a scale
            // of 0.5, the left holder lands at -140 + 6.5 = -133.5 and the right at 133.5.
            LeftHolderSprite.Position = new CCPoint(-BackgroundSprite.ScaledContentSize.Center.X + holderDelta * scale, this.ContentSize.Center.Y);
            RightHolderSprite.Position = new CCPoint(BackgroundSprite.ScaledContentSize.Center.X - holderDelta * scale, this.ContentSize.Center.Y);

            this.Position = new CCPoint(this.VisibleBoundsWorldspace.MidX, this.VisibleBoundsWorldspace.MaxY + 100);

            StartHideShow();
        }

        private void StartHideShow()
        {
            float delta = 0.75f;
            // The steps run in turn: 0.75 s to slide to 30 below the top edge, then a move to that
            // same point lasting Duration that only holds the banner still, then 0.75 s back up.
            // With the default duration of 1, the banner lasts 2.5 s before CCRemoveSelf takes it
            // out of its parent.
            CCMoveTo appear = new CCMoveTo(delta, new CCPoint(this.VisibleBoundsWorldspace.MidX, this.VisibleBoundsWorldspace.MaxY - 30));
            CCMoveTo stay = new CCMoveTo(Duration, new CCPoint(this.VisibleBoundsWorldspace.MidX, this.VisibleBoundsWorldspace.MaxY - 30));
            CCMoveTo disappear = new CCMoveTo(delta, new CCPoint(this.VisibleBoundsWorldspace.MidX, this.VisibleBoundsWorldspace.MaxY + 100));
            CCSequence sequence = new CCSequence(new CCFiniteTimeAction[] { appear, stay, disappear, new CCRemoveSelf() });
            this.RunAction(sequence);
        }

        public static void GenerateMessageIndicator(string text, float duration = 1f)
        {
            // Creation runs once after 0.1 s on ControlScreenLayer, so that layer must exist at
            // call time. IndicatorLayer is checked only when the callback fires; if it is null,
            // nothing is shown and no sound plays.
            GlobalVariables.ControlScreenLayer.ScheduleOnce((obj) =>
            {
                if (GlobalVariables.IndicatorLayer != null)
                {
                    GlobalVariables.AudioEngine.PlaySound("statusBarShow.mp3");
                    
                    MessageIndicator indicator = new MessageIndicator(text.ToUpper(), duration);
                    // Z order int.MaxValue draws the banner above every other child of the
                    // indicator layer.
                    GlobalVariables.IndicatorLayer.AddChild(indicator, int.MaxValue);
                }
            }, 0.1f);
        }
    }

    public class CurrencyEarnedMessageIndicator : CCSprite
    {
        private float Duration;
        private int Amount;
        
        private CCLabel TextLabel;
        private CCSprite CurrencySprite;
        private CCDrawNode DrawNode;

        public CurrencyEarnedMessageIndicator (int amount, float duration) : base("")
        {
            Amount = amount; 
            Duration = duration;
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();
            
            DrawNode = new CCDrawNode();
            this.AddChild(DrawNode);

            TextLabel = LabelCreator.CreateLabel("+" + Amount, "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Center);
            TextLabel.Position = this.ContentSize.Center;
            this.AddChild(TextLabel);

            CurrencySprite = new CCSprite("images/MissionSystemImages/CurrencyLogo.png");
            CurrencySprite.Scale = 0.1f;
            CurrencySprite.Position = new CCPoint(TextLabel.PositionX - TextLabel.ContentSize.Width / 2 - 40, TextLabel.PositionY);
            this.AddChild(CurrencySprite);

            float padding = 15;
            // Bounds are in this node's space around its origin: for a label W wide, the left edge
            // is -W - 65 and the width is 2W + 80. So W = 40 gives x = -105, width 160 and a right
            // edge at 55; the height is the label height plus 15 on each side.
            CCRect rect = new CCRect(-TextLabel.ContentSize.Center.X - padding - TextLabel.ContentSize.Center.X - 50, 
                                     -TextLabel.ContentSize.Center.Y - padding,
                                     TextLabel.ContentSize.Width + 2 * padding + TextLabel.ContentSize.Width + 50, 
                                     TextLabel.ContentSize.Height + 2 * padding);
            DrawNode.DrawRect(rect, CCColor4B.Black);

            this.Position = new CCPoint(this.VisibleBoundsWorldspace.MidX, this.VisibleBoundsWorldspace.MaxY + 100);

            StartHideShow();
        }

        private void StartHideShow()
        {
            float delta = 0.75f;
            CCMoveTo appear = new CCMoveTo(delta, new CCPoint(this.VisibleBoundsWorldspace.MidX, this.VisibleBoundsWorldspace.MaxY - 25));
            CCMoveTo stay = new CCMoveTo(Duration, new CCPoint(this.VisibleBoundsWorldspace.MidX, this.VisibleBoundsWorldspace.MaxY - 25));
            CCMoveTo disappear = new CCMoveTo(delta, new CCPoint(this.VisibleBoundsWorldspace.MidX, this.VisibleBoundsWorldspace.MaxY + 100));
            // Unlike MessageIndicator, which ends with CCRemoveSelf, this node also disposes
            // itself after leaving its parent, so it must not be reused once the sequence has
            // ended.
            CCCallFunc finish = new CCCallFunc(() =>
            {
                this.RemoveFromParent();
                this.Dispose();
            });
            CCSequence sequence = new CCSequence(new CCFiniteTimeAction[] { appear, stay, disappear, finish });
            this.RunAction(sequence);
        }

        public static void GenerateCurrencyIndicator(int amount, float duration = 1)
        {
            // The schedule is made on IndicatorLayer itself, so it must be non-null at call time;
            // the inner check covers it becoming null during the 0.1 s delay. No sound is played
            // here, and the node is added at the default z order.
            GlobalVariables.IndicatorLayer.ScheduleOnce((obj) =>
            {
                if (GlobalVariables.IndicatorLayer != null)
                {
                    CurrencyEarnedMessageIndicator indicator = new CurrencyEarnedMessageIndicator(amount, duration);
                    GlobalVariables.IndicatorLayer.AddChild(indicator);
                }
            }, 0.1f);
        }
    }
}

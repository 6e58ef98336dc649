/*
 * Builds a layered control sprite from nine children kept in a fixed-index array: player-coloured
 * base layers, an optional rotating shop circle with its icon, and top and bottom fire buttons.
 * The constructor only creates the children. AddedToScene centres them on the scaled content size,
 * stacks them and nudges some into place, so the button must join a scene before they show. The
 * properties and methods reach children by index, so each slot must keep its meaning. Recolouring
 * and the pulse effect act on those same children.
 */
using CocosSharp;

namespace WelmeZo
{
    public class ActionButton : CCSprite
    {
        const int WIDTH = 600;
        const int HEIGHT = 548;

        /// <summary>
        /// Fixed slots: 0 to 4 are base layers, 5 and 6 the shop circle and icon or empty
        /// placeholders, 7 and 8 the top and bottom fire buttons; the properties below depend on
        /// these indexes.
        /// </summary>
        CCSprite[] ChildSprites;
        bool ShopButtonEnabled;

        public ActionButton(bool shopButton = false, string file = "ACTION BUTTON/1 BLACK") : base(file)
        {
            ShopButtonEnabled = shopButton;
            ChildSprites = new CCSprite[9];
            ChildSprites[0] = new PlayerColorSprite("ACTION BUTTON/2 ALFA");
            ChildSprites[1] = new CCSprite("ACTION BUTTON/3 BLACK");
            ChildSprites[2] = new PlayerColorSprite("ACTION BUTTON/4 ALFA");
            ChildSprites[3] = new CCSprite("ACTION BUTTON/5 BLACK");
            ChildSprites[4] = new PlayerColorSprite("ACTION BUTTON/6 alfa");
            // Without a shop, empty sprites fill slots 5 and 6 so every later index lookup still
            // finds a node; with one, the shop circle turns a full 360 degrees every 10 seconds,
            // forever.
            if (shopButton)
            {
                PlayerColorSimpleButton shopButtonSprite = new PlayerColorSimpleButton("ACTION BUTTON/9 shop circle");
                shopButtonSprite.AddAction(new CCRepeatForever(new CCRotateBy(10, 360)));
                ChildSprites[5] = shopButtonSprite;
                ChildSprites[6] = new CCSprite("ACTION BUTTON/9 icon");
            }
            else
            {
                ChildSprites[5] = new CCSprite();
                ChildSprites[6] = new CCSprite();
            }
            ChildSprites[7] = new FireButton("ACTION BUTTON/7 alfa top selected", FireButtonType.Top);
            ChildSprites[8] = new FireButton("ACTION BUTTON/8 alfa bottom selected", FireButtonType.Bottom);
        }

 
        protected override void AddedToScene()
        {
            base.AddedToScene();

            for (int i = 0; i < ChildSprites.Length; i++)
            {
                CCSprite soon_child = ChildSprites[i];
                soon_child.Position = ScaledContentSize.Center;
                // Child z-orders run 10, 12, ... 26, so later slots draw above earlier ones.
                AddChild(soon_child, 10 + 2 * i);
            }

            ChildSprites[5].Position += new CCPoint(8, 8);
            // With a scaled height of 548 the top button moves up (int)(381.77 / 4) + 7 = 95 + 7 =
            // 102, and the bottom one down (int)(363.51 / 4) - 3 = 90 - 3 = 87.
            ChildSprites[7].PositionY += (int)(ScaledContentSize.Height * 0.6966666666666667 / 4.0) + 7;
            ChildSprites[8].PositionY -= (int)(ScaledContentSize.Height * 0.66333333333333333 / 4.0) - 3;
            ChildSprites[7].PositionX += 14;
            ChildSprites[8].PositionX += 13;

        }

        public FireButton TopButton { get { return (FireButton)ChildSprites[7]; } }
        public FireButton BottomButton { get { return (FireButton)ChildSprites[8]; } }
        public Button ShopButton
        {
            get
            {
                // Returns null when built without a shop, since slot 5 is then a plain sprite.
                if (ShopButtonEnabled && ChildSprites[5] is Button)
                    return (Button) ChildSprites[5];
                return null;
            }
        }

        public bool ShopVisible
        {
            get { return ChildSprites[6].Visible; }
            set { ChildSprites[6].Visible = value; }
        }

        public void UpdatePlayerColors()
        {
            foreach (CCSprite child in ChildSprites)
            {
                if (child is IVariableColor)
                {
                    ((IVariableColor)child).UpdatePlayerColor();
                }
            }
        }

        public override float Rotation
        {
            set
            {
                base.Rotation = value;
            }
        }

        public void SetPosition(CCRect visibleBounds)
        {
            // The centre goes at the visible width and half the visible height, e.g. 1920 by 1080
            // gives (1920, 540); the rectangle's minimum corner is not added.
            PositionX = visibleBounds.Size.Width;
            PositionY = visibleBounds.Size.Height / 2.0f;
        }

        public void StartPulsate()
        {
            CCFadeIn fadeIn = new CCFadeIn(0.8f);
            CCFadeOut fadeOut = new CCFadeOut(0.8f);
            // The top button fades in then out and the bottom one out then in, each step 0.8 s, so
            // over each 1.6 s cycle the two alternate.
            CCSequence pulsateOut = new CCSequence(fadeIn, fadeOut);
            CCSequence pulsateIn = new CCSequence(fadeOut, fadeIn);
            ChildSprites[7].RepeatForever(pulsateOut);
            ChildSprites[8].RepeatForever(pulsateIn);
            (ChildSprites[7] as FireButton).UpdatePlayerColor();
            (ChildSprites[8] as FireButton).UpdatePlayerColor();
        }

        public void StopPulsate()
        {
            ChildSprites[7].StopAllActions();
            // Opacity 0 leaves both fire buttons hidden until the next pulse starts.
            ChildSprites[7].Opacity = 0;
            ChildSprites[8].StopAllActions();
            ChildSprites[8].Opacity = 0;
        }
    }
}

/*
 * Draws an on-screen four-row keyboard and links it to the text field that creates it. The field
 * adds the keyboard under its own parent when it enters the scene, and listens for touches on its
 * nearest layer ancestor. A tap that starts and ends on the field slides the keyboard up and
 * enables its keys. A tap outside both field and keyboard slides it down and disables them. Case
 * switches to lower after each typed character and back to upper when the text becomes empty.
 */
using System;
using System.Collections.Generic;
using CocosSharp;

namespace WelmeZo
{
    public class Keyboard : CCLayer, IGameLayerInterface
    {
        /// <summary>
        /// Maps each created button to its key character. Letters are stored uppercase; lowercase
        /// is applied only when typing and redrawing.
        /// </summary>
        protected Dictionary<Button, char> KeyMap = new Dictionary<Button, char>();
        /// <summary>
        /// The two characters below '0' are special keys: '+' is the caps toggle and '-' is
        /// backspace.
        /// </summary>
        protected char[][] KeyNames = new[] { new[] { '1', '2', '3', '4', '5', '6', '7', '8', '9', '0' },
                                            new[] { 'Q', 'W', 'E', 'R', 'T', 'Y', 'U', 'I', 'O', 'P' },
                                            new[] { 'A', 'S', 'D', 'F', 'G', 'H', 'J', 'K', 'L' },
                                            new[] { '+','Z','X','C','V','B','N','M','-' }  };


        public CCRect Bounds;

        private CCDrawNode DrawNode;
        private bool FirstTime = true;

        private CCMoveTo scrollUp;
        private CCMoveTo scrollDown;

        private readonly int KEY_WIDTH;
        private const int KEY_HEIGHT = 60;
        private const int KEY_MARGIN = 10;
        private const int BACKGROUND_MARGIN = 40;
        private const int KEY_SIZE = 30;

        private bool Hidden = false;
        private bool LowerCase = false;
        private CCTexture2D CapsLockOff;
        private CCTexture2D CapsLockOn;

        private KeyboardTextField TextField;

        private Button next;

        public Keyboard(KeyboardTextField textfield)
        {
            TextField = textfield;
            DrawNode = new CCDrawNode();
            // Both targets come from the position at construction. Showing returns to that spot,
            // and hiding moves 330 px below it, just past the 320 px background height.
            scrollUp = new CCMoveTo(0.12f, this.Position);
            scrollDown = new CCMoveTo(0.12f, this.Position - new CCPoint(0, 330));
            // Ten keys share the width left after the margins; for example, a width of 1280 gives
            // (1280 - 20 - 160) / 10 = 110 px per key, using integer division.
            KEY_WIDTH = (GlobalVariables.CurrentWidth - (2*KEY_MARGIN) - (4*BACKGROUND_MARGIN) ) / KEY_MARGIN;
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();
            AddKeys();
            AddChild(DrawNode, -1);
        }

        private void AddKeys()
        {
            DrawNode.Color = CCColor3B.Black;
            float x = 0;
            float y = 0;

            float w = GlobalVariables.CurrentWidth;
            // Three row steps of 70, plus margins and one key height: 10 + 210 + 60 + 40 = 320.
            float h = KEY_MARGIN + (KeyNames.Length - 1) *70 + KEY_HEIGHT + BACKGROUND_MARGIN;

            h = h - y;

            Bounds = new CCRect(x,y,w,h);

            DrawNode.Color = new CCColor3B(32, 32, 32);
            DrawNode.DrawRect(Bounds);



            for (int i = 0; i < KeyNames.Length; i++)
            {



                // Rows are placed bottom-up from the end of the array, so the digit row (i = 0)
                // sits at y = 220 and the last row at y = 10.
                float y2 = KEY_MARGIN + (KeyNames.Length - i - 1) * 70; ;

                for (int j = 0; j < KeyNames[i].Length; ++j)
                {
                    // Centres each row on the node's midpoint. A 10-key row starts 5 key steps
                    // left of it and a 9-key row 4.5 steps left, so the shorter rows are staggered
                    // by half a key.
                    float x2 = BoundingBox.MidX + (j - KeyNames[i].Length / 2.0f) * (KEY_WIDTH + KEY_MARGIN);

                    DrawNode.Color = CCColor3B.Black;

                    CCRect r = new CCRect(x2 - 1, y2 - 1, KEY_WIDTH + 2, KEY_HEIGHT + 2);

                    DrawNode.DrawRect(r);

                    CCPoint pt = new CCPoint(x2, y2);


                    Button b;

                    if (KeyNames[i][j] < '0')
                    {
                        if (KeyNames[i][j] == '+')
                        {
                            CapsLockOn = new CCTexture2D("fonts/Updoot_glow");
                            CapsLockOff = new CCTexture2D("fonts/Updoot");
                            b = new Button(LowerCase ? CapsLockOff : CapsLockOn);
                            b.Click_ended += HandleCapsClick;

                        }
                        else
                        {
                            CCTexture2D texDel = new CCTexture2D("fonts/Undoot");

                            b = new Button(texDel);
                            b.Click_ended += HandleKeyClick;

                        }

                    }
                    else
                    {

                        CCTexture2D tex = new CCTexture2D(""+KeyNames[i][j], new CCSize(KEY_WIDTH, KEY_HEIGHT), CCTextAlignment.Center, CCVerticalTextAlignment.Center, "fonts/Monserat", KEY_SIZE);
                        b = new Button(tex);
                        b.Click_ended += HandleKeyClick;
                        
                    }

                    b.Position = pt;

                    AddChild(b);
                    KeyMap.Add(b, KeyNames[i][j]);
                }

            }
        }

        internal void DoShow()
        {
            // Keys are enabled on show and disabled on hide, so they do not react while slid down.
            RunAction(scrollUp);

            foreach (var key in KeyMap)
            {
                key.Key.Enable();
            }
        }

        internal void DoHide()
        {
            RunAction(scrollDown);

            foreach (var key in KeyMap)
            {
                key.Key.Disable();
            }
        }

        private void HandleCapsClick(object sender, EventArgs e)
        {
            if (Hidden) return;
            if (!(sender is Button)) throw new ArgumentException("Error: " + sender.GetType() + " not supported (Keyboard.cs)");

            // Toggles case by hand; the next typed character or backspace sets the case again.
            LowerCase = !LowerCase;
        
            Button b = sender as Button;
            CCTexture2D oldTex = b.Texture;

            b.Texture = LowerCase ? CapsLockOff : CapsLockOn;

            updateTextures(LowerCase);
        }

        private void HandleKeyClick(object sender, EventArgs e)
        {
            if (Hidden) return;
            if (!(sender is Button)) throw new ArgumentException("Error: " + sender.GetType() + " not supported (Keyboard.cs)");

            Button b = sender as  Button;
            char c = KeyMap[b];

            if (c == '-')
            {
                //remove last character

                if (TextField.GetRealText().Length > 0)
                {
                    // Backspace removes the last character of the real text, so placeholder text
                    // is never edited; on empty text nothing is removed.
                    TextField.Text = TextField.GetRealText().Remove((TextField.GetRealText().Length - 1), 1);
                }

                // Case returns to upper when the text becomes empty, so the first letter of a new
                // entry is capitalised.
                LowerCase = (TextField.GetRealText().Length > 0);

                updateTextures(LowerCase);
                return;
            }
            else if(LowerCase && c >= 'A')
            {
                // Only letters shift, because digits lie below 'A'; for example, 'Q' + 32 gives
                // 'q'.
                c = (char)(c + ('a' - 'A'));
            }

            // The assignment goes through the field's Text setter, which rejects text longer than
            // its limit, so the character is dropped once the cap is reached.
            TextField.Text = TextField.GetRealText() + c;
            
            LowerCase = true;
            updateTextures(LowerCase);

        }

        private void updateTextures(bool lower)
        {
            // 32 is the ASCII distance from an uppercase letter to its lowercase form; zero keeps
            // the stored uppercase.
            char c = lower? (char)(32): '\0';

            foreach (var key in KeyMap)
            {
                // Digits and the backspace key fall outside this range and keep their textures.
                // New letter textures are created on every call.
                if (key.Value >= 'A' && key.Value <= 'z')
                {
                    char newChar = ((char)(key.Value + c));
                    CCTexture2D tex = new CCTexture2D(""+newChar, new CCSize(KEY_WIDTH, KEY_HEIGHT), CCTextAlignment.Center, CCVerticalTextAlignment.Center, "fonts/Monserat", KEY_SIZE);
                    key.Key.Texture = tex;
                }
                else if (key.Value == '+')
                {
                    key.Key.Texture = LowerCase ? CapsLockOff : CapsLockOn;
                }
            }
        }

        #region IGameLayer Interface

        public void PopIn()
        {
            
        }

        /// <summary>
        /// Disposes every key button, empties the map and detaches the keyboard. EndEdit and
        /// disposal of the owning field both call it.
        /// </summary>
        public void PopOut()
        {
            foreach(var entry in KeyMap)
            {
                entry.Key.Dispose();
            }

            KeyMap.Clear();

            RemoveFromParent();
        }

        public void Reset()
        {
            
        }

        #endregion
    }
    public class KeyboardTextField : CCTextField, IDisposable
    {
        protected Keyboard mKeyboard;

        protected int MaxCharCount;

        /// <summary>
        /// Text longer than MaxCharCount leaves the old text in place and plays a sound instead.
        /// </summary>
        public override string Text
        {
            get
            {
                return base.Text;
            }

            set
            {
                if (value.Length <= MaxCharCount)
                {
                    base.Text = value;
                }
                else
                {
                    GlobalVariables.AudioEngine.PlaySound("exit.mp3"); //beep
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
           
            base.Dispose(disposing);

            // Removes the keyboard along with the field; this expects AddedToScene to have created
            // it.
            mKeyboard.PopOut();
           
        }

        public override bool Visible
        {
            get
            {
                return base.Visible;
            }

            set
            {
                base.Visible = value;
                if (mKeyboard != null) mKeyboard.Visible = value;
            }
        }

        public string GetRealText()
        {
            // Text equal to the placeholder counts as empty, so edits never build on placeholder
            // text.
            if (Text == PlaceHolderText)
            {
                return "";
            }

            return Text;
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            mKeyboard = new Keyboard(this);

            // The keyboard is added to the field's parent rather than to the field. It is
            // positioned on its own and drawn at z-order 20000.
            Parent.AddChild(mKeyboard, 20000);

            CCEventListenerTouchOneByOne touchListener = new CCEventListenerTouchOneByOne();
            touchListener.OnTouchBegan += OnTouchBegan;
            touchListener.OnTouchEnded += OnTouchEnded;

            CCNode toFind = Parent;
            // Walks up to the nearest CCLayer ancestor to attach the listener. If there is none,
            // no listener is added and touches never show or hide the keyboard.
            while (toFind != null && !(toFind is CCLayer))
            {
                toFind = toFind.Parent;
            }

            toFind?.AddEventListener(touchListener);
        }

        public new void EndEdit()
        {
            base.EndEdit();

            mKeyboard.PopOut();
        }

        private void OnTouchEnded(CCTouch touch, CCEvent arg2)
        {
            // The hit area is 500 by 100 px, extending downward from the field's position.
            CCRect rect = new CCRect(PositionX, PositionY - 100, 500, 100);
            
            // Both the start and the end of the touch must be inside, so a drag that leaves the
            // field does nothing.
            if (rect.ContainsPoint(touch.StartLocation) && rect.ContainsPoint(touch.Location))
            {
                mKeyboard.DoShow();
            }
            // Given that the user pressed outside the bounds
            else if (!rect.ContainsPoint(touch.StartLocation)
                && !rect.ContainsPoint(touch.Location)
                && !mKeyboard.Bounds.ContainsPoint(touch.StartLocation)
                && !mKeyboard.Bounds.ContainsPoint(touch.Location)
                )
            {
                mKeyboard.DoHide();
            }
        }

        private bool OnTouchBegan(CCTouch arg1, CCEvent arg2)
        {
            // Returning true claims the touch so that OnTouchEnded is delivered for it.
            return true;
        }

        public KeyboardTextField(string text, string fontName, float fontSize, int maxCharCount = 100) : base(text, fontName, fontSize, CCLabelFormat.SystemFont)
        {
                MaxCharCount = maxCharCount;
        }
    }
}

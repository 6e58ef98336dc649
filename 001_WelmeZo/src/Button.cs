/*
 * A sprite that works as a touch button. Once it is in a scene, it attaches its touch listener to
 * the nearest ancestor layer. It tints grey while pressed, raises Click_started on a touch-down
 * inside its world bounds, and raises Click_ended when a touch that began inside also ends inside.
 * Click sounds go through the shared audio engine. Disable and Enable switch the listener and tint
 * unless ForibidenAction is set. An optional move handler cancels a click when the finger moves
 * too far in one step.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using CocosSharp;
using WelmeZo.Droid;
namespace WelmeZo
{
    public class Button : CCSprite
    {
        public CCColor3B ButtonOriginColor { get; set; } = new CCColor3B(255, 255, 255);
        public bool EnableColorChange { get; set; } = true;

        /// <summary>
        /// Set the first time Click_started fires and never cleared, so from then on the release
        /// sound is skipped.
        /// </summary>
        private bool ClickBeginDefined;
        //needed for disabling/ re- enabling buttons.
        public bool ForibidenAction { get; set; }


        /// <summary>
        /// Created in the constructors; its handlers are only wired in AddedToScene, so touches do
        /// nothing before the button joins a scene.
        /// </summary>
        protected CCEventListenerTouchAllAtOnce TouchListener;

        public Button(string spriteName) :
            base(spriteName, (CCRect?)null)
        {
            TouchListener = new CCEventListenerTouchAllAtOnce();
        }

        public Button(CCTexture2D texture)
        {
            TouchListener = new CCEventListenerTouchAllAtOnce();
            Texture = texture;
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            // Starts the button in its unpressed colour.
            ChangeVisualRest();

            TouchListener.OnTouchesBegan = HandleTouchesBegan;
            TouchListener.OnTouchesEnded = HandleTouchesEnded;


            // Walks up the parents until it reaches a CCLayer, so the button must sit somewhere
            // beneath a layer for touches to reach it.
            CCNode parent = Parent;

            while (!(parent is CCLayer))
            {
                parent = parent.Parent;
            }

            parent.AddEventListener(TouchListener);
        }

        /// <summary>
        /// Uses the same grey as the pressed look; does nothing while ForibidenAction is true.
        /// </summary>
        public virtual void Disable()
        {
            if (!ForibidenAction)
            {
                TouchListener.IsEnabled = false;
                Color = new CCColor3B(100, 100, 100);
            }
        }

        public virtual void Enable()
        {
            if (!ForibidenAction)
            {
                TouchListener.IsEnabled = true;
                Color = ButtonOriginColor;
            }
        }

        string SoundEffect = "Click.mp3";
        public void SetSound(string sound)
        {
            // The extension is appended, so SetSound("Beep") plays "Beep.mp3".
            SoundEffect = sound + ".mp3";
        }

        protected virtual bool IsTouchInside(CCPoint point)
        {
            // Uses world-space bounds, so the point must be in world coordinates, as touch
            // locations are.
            return BoundingBoxTransformedToWorld.ContainsPoint(point);
        }

        public event EventHandler Click_started;

        public event EventHandler Click_ended;

        public event EventHandler FalseClickHandle;

        /// <summary>
        /// Records whether the current touch began inside; a long move or a completed click clears
        /// it.
        /// </summary>
        bool isInside;
        bool ButtonIsPressed;

        void HandleTouchesBegan(List<CCTouch> touches, CCEvent touchEvent)
        {
                if (Visible)
                {
                    var touch = touches.FirstOrDefault();
                    touch = touches[0];
                    // A touch at the zero point is ignored entirely.
                    if (touch != null && touch.Location != CCPoint.Zero)
                    {
                        bool isTouchInside = IsTouchInside(touch.Location);
                        if (isTouchInside)
                        {
                            isInside = true;
                        }
                        else
                        {
                            isInside = false;
                        }
                        // The press sound plays only when a Click_started handler is attached.
                        if (isTouchInside && Click_started != null)
                        {
                            Click_started(this, null);
                            ClickBeginDefined = true;
                            if (!String.IsNullOrEmpty(SoundEffect))
                            {
                                GlobalVariables.AudioEngine.PlaySound(SoundEffect);
                            }
                        }

                        if (isTouchInside && Visible)
                        {
                            if (EnableColorChange)
                            {
                                ChangeVisualPressed();
                            }
                            // Tells the touch-end handler that it must restore the rest colour.
                            ButtonIsPressed = true;

                        }
                    }

                }
           
        }
        protected virtual void ChangeVisualPressed()
        {

            Color = new CCColor3B(100, 100, 100);
        }

        protected virtual void ChangeVisualRest()
        {

            Color = ButtonOriginColor;
        }

        public new void Dispose()
        {
            base.Dispose();
            TouchListener.Dispose();
        }

        void HandleTouchesMovedCancel(List<CCTouch> touches, CCEvent touchEvent)
        {
            CCTouch touch;
            touch = touches.FirstOrDefault();

            // Delta is the movement since the previous touch event, so a single step of length 10
            // cancels the click, while many small steps do not.
            if (touch.Delta.Length > 9f)
            {
                isInside = false;
            }

        }

        void HandleTouchesEnded(List<CCTouch> touches, CCEvent touchEvent)
        {
                if (Visible)
                {
                    var touch = touches.FirstOrDefault();
                    var location = touches[0].LocationOnScreen;
                    if (touch != null)
                    {
                        if (ButtonIsPressed)
                        {
                            // The rest colour comes back wherever the touch ends, inside or
                            // outside.
                            ChangeVisualRest();

                            ButtonIsPressed = false;
                        }


                        bool isTouchInside = IsTouchInside(touch.Location);

                        // Fires only if the touch both began and ended inside. The release sound
                        // plays only if no press sound has played.
                        if (isTouchInside && Click_ended != null && isInside)
                        {
                            Click_ended(this, null);
                            isInside = false;

                            if (!string.IsNullOrEmpty(SoundEffect) && !ClickBeginDefined)
                            {
                                GlobalVariables.AudioEngine.PlaySound(SoundEffect);
                            }
                            return;
                        }
                        else if ((FalseClickHandle != null) & isTouchInside && isInside)
                        {
                            FalseClickHandle(this, null);
                        }

                    }
                }
            }
           


        public void EnableOnMoveCancelTouch()
        {
            // Move cancelling is off until this is called. Each call adds the handler again.
            TouchListener.OnTouchesMoved += HandleTouchesMovedCancel;
        }

        public static AutoStartButton GetAutoStartButton(CCRect boundsWordlspace, bool start = true)
        {
            // Centres the button horizontally in the given bounds, 72 units above their bottom
            // edge.
            return new AutoStartButton(start, "LAUNCH BUTTON/1 BLACK") { Position = new CCPoint(boundsWordlspace.MidX, boundsWordlspace.MinY + 72) };
        }
    }
}

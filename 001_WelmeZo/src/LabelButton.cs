/*
 * Turns a text label into a tappable button that reads only the first touch of each event. On
 * entering a scene it climbs to the nearest CCLayer ancestor and registers an all-at-once touch
 * listener there. A press inside the label's world bounds greys the label and raises Click_started
 * with a click sound. The release restores white and raises Click_ended when both press and
 * release were inside, or FalseClickHandle when the press began inside but no click was raised.
 * Disable and Enable switch the listener and the tint together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CocosSharp;

namespace WelmeZo
{
    public class LabelButton:CCLabel
    {
        /// <summary>
        /// These events are raised with null EventArgs, and only when a handler is attached.
        /// </summary>
        public event EventHandler Click_started;

        public event EventHandler Click_ended;

        public event EventHandler Click_cancelled;

        public event EventHandler FalseClickHandle;
        private bool ClickBeginDefined;

        private CCEventListenerTouchAllAtOnce TouchListener;

        /// <summary>
        /// True when the last press began inside the label.
        /// </summary>
        private bool isTouchInside;

        /// <summary>
        /// Like isTouchInside, but cleared once Click_ended fires or a move cancels the press, so
        /// one release raises at most one click.
        /// </summary>
        private bool isInside;

        private bool ButtonIsPressed;

        private string SoundEffect = "Click.mp3";

        /// <summary>
        /// The listener exists from construction but gets its handlers and its layer only in
        /// AddedToScene.
        /// </summary>
        public LabelButton(string str, string fntFile, float size):base(str, fntFile, size)
        {
            TouchListener = new CCEventListenerTouchAllAtOnce();

        }

        protected override void AddedToScene()
        {
            base.AddedToScene();
         
            TouchListener.OnTouchesBegan = HandleTouchesBegan;

            TouchListener.OnTouchesMoved += HandleTouchesMovedColorToNormal;

            TouchListener.OnTouchesEnded = HandleTouchesEnded;

            TouchListener.OnTouchesCancelled = HandleTouchCancelled;
            // The button must sit below a CCLayer, since the listener is registered on that layer.
            var parent = Parent;
            while(!(parent is CCLayer))
            {
                parent = parent.Parent;
            }
            parent.AddEventListener(TouchListener);

        }

        public virtual void  Disable()
        {
            TouchListener.IsEnabled = false;
            // Same grey as the pressed tint.
            Color = new CCColor3B(100, 100, 100);
        }

        public virtual void Enable()
        {
            TouchListener.IsEnabled = true;
            Color = new CCColor3B(255, 255, 255);
        }

        void HandleTouchesBegan(List<CCTouch> touches, CCEvent touchEvent)
        {
            if (Visible)
            {
                var singleTouch = touches.FirstOrDefault();
                // For a non-empty list, both lines pick the same first touch.
                singleTouch = touches[0];
                if (singleTouch != null)
                {
                    isTouchInside = BoundingBoxTransformedToWorld.ContainsPoint(singleTouch.Location);
                    if (isTouchInside)
                    {
                        isInside = true;
                    }
                    else
                    {
                        isInside = false;
                    }

                    // The sound plays only when Click_started has a subscriber; the grey tint
                    // below does not depend on one.
                    if (isTouchInside && Click_started != null)
                    {
                        Click_started(this, null);
                        ClickBeginDefined = true;
                        if (!string.IsNullOrEmpty(SoundEffect))
                        {
                            GlobalVariables.AudioEngine.PlaySound(SoundEffect);
                        }
                    }
                    if (isTouchInside && Visible)
                    {
                        Color = new CCColor3B(100, 100, 100);
                        ButtonIsPressed = true;
                    }
                }
            }
        }

        /// <summary>
        /// Attached only through enableOnMoveCancelTouch. Clearing both flags on any move means the
        /// release raises neither Click_ended nor FalseClickHandle.
        /// </summary>
        private void HandleTouchesMovedCancel(List<CCTouch> touches, CCEvent touchEvent)
        {
            isTouchInside = false;
            isInside = false;
        }

        void HandleTouchesMovedColorToNormal(List<CCTouch> touches, CCEvent touchEvent)
        {
            var singleTouch = touches.FirstOrDefault();
            bool isNewTouchInside = BoundingBoxTransformedToWorld.ContainsPoint(singleTouch.Location);
        }

        void HandleTouchesEnded(List<CCTouch> touches, CCEvent touchEvent)
        {
            if (Visible)
            {
                var singleTouch = touches.FirstOrDefault();
                var point = touches[0].LocationOnScreen;

                if (singleTouch != null)
                {
                    if (ButtonIsPressed)
                    {
                        // White is restored before the inside test, so a press dragged off the
                        // label still clears its grey tint on release.
                        Color = new CCColor3B(255, 255, 255);
                        ButtonIsPressed = false;
                    }

                    bool isTouchEndInside = BoundingBoxTransformedToWorld.ContainsPoint(singleTouch.Location);
                    // Both the release point and the press must be inside; a press inside followed
                    // by a release outside falls through to FalseClickHandle.
                    if (isTouchEndInside && Click_ended != null && isInside)
                    {
                        Click_ended(this, null);
                        isInside = false;
                        if (!string.IsNullOrEmpty(SoundEffect))
                        {
                            GlobalVariables.AudioEngine.PlaySound(SoundEffect);
                        }
                    }
                    else if (FalseClickHandle != null && isTouchInside && isInside)
                    {
                        // Reached when the press began inside but the release was outside, or when
                        // Click_ended has no subscriber.
                        FalseClickHandle(this, null);
                    }
                }
            }
        }

        void HandleTouchCancelled(List<CCTouch> touches, CCEvent touchEvent)
        {
            if (Click_cancelled != null)
            {
                Click_cancelled(this, null);
            }
			//description: 
			//we have to handle this event because when we move finger from button than ios cancels touches. 
			//if not handled than senderlabel is incorrect. spotted in pairing on iPad
        }
		
		// spot de performai, da se vklyuchva samo kogato e nujno
		public void enableOnMoveCancelTouch()
		{
			// Each call appends another copy, but since the handler only clears flags, repeated
			// copies behave like one.
			TouchListener.OnTouchesMoved += HandleTouchesMovedCancel;
		}
    }
}

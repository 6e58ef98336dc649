/*
 * Renders a touch-driven stick as three sprites that move together within a radius of a center
 * point: a dark background, a player-colored knob, and a ring that spins once every 10 seconds. It
 * turns the knob's offset into yaw and throttle numbers. AddedToScene must run before any touch or
 * visibility call, because it creates the sprites on the parent, captures the rest position and
 * registers the touch listener against the knob. A touch first checks the calibration button, may
 * move the center under the finger, then clamps the knob; release records end values and recenters
 * it. GetPositionX applies a dead zone, while GetPositionY runs through a curve table the
 * constructors build.
 */
using System;
using Android.Bluetooth;
using CocosSharp;
using WelmeZo.Localization;

namespace WelmeZo
{
    public class Joystick : CCSprite
    {
        protected CCSprite JoystickBackground;

        protected PlayerColorSprite JoystickWhite;
        protected PlayerColorSprite JoystickRotatingWhite;
        protected JoystickCalibrationButton CalibrationButton;
        /// <summary>
        /// When exactly one of EnableX and EnableY is true, the knob is locked to that axis; with
        /// both true or both false it moves freely in two dimensions.
        /// </summary>
        public bool EnableX { get; set; }
        public bool EnableY { get; set; }
        /// <summary>
        /// When set, any touch counts as inside the stick and Y travels ±Radius around the center;
        /// otherwise Y only travels from the center up to 2 × Radius, so throttle cannot drop below
        /// its resting value.
        /// </summary>
        public bool EnableBidirectionalThrottle { get; set; }

        /// <summary>
        /// Half of the horizontal travel: X is clamped to center ± Radius, and that span is mapped
        /// onto 0..255.
        /// </summary>
        protected float Radius;

        public CCEventListenerTouchOneByOne TouchListener;
        protected bool IsTouchInside;
        /// <summary>
        /// Rest position, captured in AddedToScene before this sprite is shifted up; the knob
        /// returns here on release.
        /// </summary>
        protected CCPoint OriginPoint;
        /// <summary>
        /// Current center for clamping and value calculation; it equals OriginPoint unless
        /// MoveOnTouch moved it under the finger.
        /// </summary>
        protected CCPoint TemporaryOriginPoint;
        protected bool MoveOnTouch;
        protected bool FalseTouch;
        protected bool IsInLeftHalf;
        protected bool enableSlot;
        /// <summary>
        /// Also shows or hides this sprite itself, and SetVisible consults it.
        /// </summary>
        public bool EnableSlot
        {
            get
            {
                return enableSlot;
            }
            set
            {
                Visible = value;
                enableSlot = value;
            }
        }
        public bool EnableCalibrationButton
        {
            get;
            set;
        }
        /// <summary>
        /// Reads and writes the button created in AddedToScene, so the joystick must be in a scene
        /// first.
        /// </summary>
        public bool CalibrationButtonVisible
        {
            get
            {
                return CalibrationButton.Visible;
            }
            set
            {
                CalibrationButton.Visible = value;
            }
        }

        /// <summary>
        /// Filled on touch release from GetPositionX and GetPositionY, each clamped to 0..255
        /// before the byte cast.
        /// </summary>
        protected JoystickValue JoystickEndValues;

        /// <summary>
        /// Set when a touch starts on the calibration button; move and end handling skip that
        /// touch, and the end handler clears the flag.
        /// </summary>
        protected bool CalibrationButtonClicked;

        /// <summary>
        /// Eleven points of the throttle curve, one per 10% of input, in the range 1000..2048,
        /// built once by CalculateThrottleValues.
        /// </summary>
        private readonly int[] LookUpThrottleRC = new int[11];

        /// <summary>
        /// The table is built here because GetPositionY reads it on every throttle query; the
        /// listener is created now but only registered in AddedToScene.
        /// </summary>
        public Joystick(bool moveOnTouch = false, float radius = 127):base("images/ld/drazka.png")
        {
            Radius = radius;
            MoveOnTouch = moveOnTouch;
            CalculateThrottleValues();
            TouchListener = new CCEventListenerTouchOneByOne();
            TouchListener.OnTouchBegan = OnTouchBegan;
            TouchListener.OnTouchMoved += OnTouchMoved;
            TouchListener.OnTouchEnded += OnTouchEnded;
        }

        /// <summary>
        /// Same setup with radius 127, MoveOnTouch left false and the default sprite constructor.
        /// </summary>
        public Joystick()
        {
            Radius = 127;
            CalculateThrottleValues();
            TouchListener = new CCEventListenerTouchOneByOne();
            TouchListener.OnTouchBegan += OnTouchBegan;
            TouchListener.OnTouchMoved += OnTouchMoved;
            TouchListener.OnTouchEnded += OnTouchEnded;
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();
            // Both centers are taken before PositionY is raised below, so the stick sprites sit at
            // the original spot while this sprite sits a third of its height higher.
            OriginPoint = Position;
            TemporaryOriginPoint = Position;
            JoystickBackground = new CCSprite("JOYSTICK/1 black");
            JoystickBackground.Position = Position;
            // The stick sprites are siblings on the parent, not children of this sprite, so moving
            // them does not move this one.
            Parent.AddChild(JoystickBackground,0);
            JoystickWhite = new PlayerColorSprite("JOYSTICK/2 white");
            JoystickWhite.Position = Position;
            Parent.AddChild(JoystickWhite,0);
            JoystickRotatingWhite = new PlayerColorSprite("JOYSTICK/3 white constant rotating");
            JoystickRotatingWhite.Position = Position;
            Parent.AddChild(JoystickRotatingWhite,0);
            JoystickRotatingWhite.AddAction(new CCRepeatForever(new CCRotateBy(10,360)));

            CalibrationButton = new JoystickCalibrationButton();
            // As a child of the knob the button travels with it; it starts hidden until
            // CalibrationButtonVisible is set.
            CalibrationButton.Position = new CCPoint(65, JoystickWhite.ContentSize.Center.Y);
            JoystickWhite.AddChild(CalibrationButton);
            CalibrationButton.Visible = false;
            PositionY += ContentSize.Height / 3;
            // Binding the listener to the knob makes the knob the event's CurrentTarget, which
            // OnTouchMoved checks.
            Parent.AddEventListener(TouchListener,JoystickWhite );
            GlobalVariables.ControlCocosSharpScene.Resume();
        }

        /// <summary>
        /// Always returns true, claiming every touch so that moved and ended events follow. A hit
        /// on a visible calibration button opens the yaw calibration layer above everything else
        /// and blocks the rest of that touch.
        /// </summary>
        protected bool OnTouchBegan(CCTouch touch, CCEvent touchEvent)
        {
            var location = touch.Location;
            if(CalibrationButton.Visible)
            {
                CalibrationButtonClicked = CalibrationButton.BoundingBoxTransformedToWorld.ContainsPoint(location);
                if (CalibrationButtonClicked)
                {
                    GlobalVariables.ControlCocosSharpScene.AddChild(new YawCalibrationLayer(), int.MaxValue);
                    return true;
                }
            }

            // Reset for each touch; it ends true only when the center was moved under the finger.
            IsInLeftHalf = false;
            if (EnableBidirectionalThrottle)
            {
                IsTouchInside = true;
            }
            else
            {
                IsTouchInside = JoystickWhite.BoundingBoxTransformedToWorld.ContainsPoint(location);
            }

            if (IsTouchInside)
            {
                if (MoveOnTouch)
                {
                    // With MoveOnTouch, the center jumps to the touch only inside a zone: more
                    // than 100 left of the screen middle, over 50 from the left edge, 150 below
                    // the top and 100 above the bottom.
                    if (location.X < Parent.VisibleBoundsWorldspace.MidX - 100)
                    {
                        if (location.X > Parent.VisibleBoundsWorldspace.MinX + 50)
                        {
                            if (location.Y < Parent.VisibleBoundsWorldspace.MaxY - 150)
                            {
                                if (location.Y > Parent.VisibleBoundsWorldspace.MinY + 100)
                                {
                                    TemporaryOriginPoint = location;
                                    MoveToPoint(location);
                                    IsInLeftHalf = true;
                                    IsTouchInside = true;
                                }

                            }
                        }

                    }

                }

                var x = CCMathHelper.Clamp(location.X, TemporaryOriginPoint.X - Radius, TemporaryOriginPoint.X + Radius);
                float y = 0;

                if (EnableBidirectionalThrottle)
                {
                    y = CCMathHelper.Clamp(location.Y, TemporaryOriginPoint.Y - Radius, TemporaryOriginPoint.Y + Radius);
                }
                else
                {
                    y = CCMathHelper.Clamp(location.Y, TemporaryOriginPoint.Y, TemporaryOriginPoint.Y + 2 * Radius);
                }
                // The knob is placed on touch begin only after such a move; otherwise it first
                // moves in OnTouchMoved. After a move the clamp returns the touch point itself,
                // since that point is the new center.
                if (IsInLeftHalf)
                {
                    if (EnableX && !EnableY)
                    {
                        JoystickWhite.Position = new CCPoint(x, TemporaryOriginPoint.Y);
                        JoystickBackground.Position = JoystickWhite.Position;
                        JoystickRotatingWhite.Position = JoystickWhite.Position;
                    }
                    else if (!EnableX && EnableY)
                    {
                        JoystickWhite.Position = new CCPoint(TemporaryOriginPoint.X, y);
                        JoystickBackground.Position = JoystickWhite.Position;
                        JoystickRotatingWhite.Position = JoystickWhite.Position;
                    }
                    else
                    {
                        JoystickWhite.Position = new CCPoint(x, y);
                        JoystickBackground.Position = JoystickWhite.Position;
                        JoystickRotatingWhite.Position = JoystickWhite.Position;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// A drag counts only if it started within the knob's scaled half-width plus 20 of the
        /// center and the event targets the knob; for example, a knob scaled to 160 wide accepts
        /// starts closer than 100.
        /// </summary>
        protected void OnTouchMoved(CCTouch touch, CCEvent touchEvent)
        {
            if(CalibrationButtonClicked)
            {
                return;
            }
            CCPoint location = touch.Location;
            CCPoint startLocation = touch.StartLocation;
            bool goodTouch = CCPoint.Distance(startLocation, TemporaryOriginPoint) < JoystickWhite.ScaledContentSize.Width / 2 + 20;
            CCSprite sprite = touchEvent.CurrentTarget as CCSprite;
            if (sprite == JoystickWhite && goodTouch)
            {
                // Example with Radius 127 and bidirectional throttle off: a finger 300 above the
                // center gives y = center + 254, and a finger below it gives y = center.
                var x = CCMathHelper.Clamp(location.X, TemporaryOriginPoint.X - Radius, TemporaryOriginPoint.X + Radius);
                float y = 0;

                if (EnableBidirectionalThrottle)
                {
                    y = CCMathHelper.Clamp(location.Y, TemporaryOriginPoint.Y - Radius, TemporaryOriginPoint.Y + Radius);
                }
                else
                {
                    y = CCMathHelper.Clamp(location.Y, TemporaryOriginPoint.Y, TemporaryOriginPoint.Y + 2 * Radius);
                }

                if (goodTouch)
                {
                    if (EnableX && !EnableY)
                    {
                        JoystickWhite.Position = new CCPoint(x, TemporaryOriginPoint.Y);
                        JoystickBackground.Position = JoystickWhite.Position;
                        JoystickRotatingWhite.Position = JoystickWhite.Position;
                    }
                    else if (!EnableX && EnableY)
                    {
                        JoystickWhite.Position = new CCPoint(TemporaryOriginPoint.X, y);
                        JoystickBackground.Position = JoystickWhite.Position;
                        JoystickRotatingWhite.Position = JoystickWhite.Position;
                    }
                    else
                    {
                        JoystickWhite.Position = new CCPoint(x, y);
                        JoystickBackground.Position = JoystickWhite.Position;
                        JoystickRotatingWhite.Position = JoystickWhite.Position;

                    }
                }
            }
        }


        /// <summary>
        /// End values are read before recentering because GetPositionX and GetPositionY use the
        /// knob's current position. The same start-distance test as in OnTouchMoved filters out
        /// touches that began away from the knob.
        /// </summary>
        protected void OnTouchEnded(CCTouch touch, CCEvent touchEvent)
        {
            if(!CalibrationButtonClicked)
            {
                bool goodTouch = CCPoint.Distance(touch.StartLocation, TemporaryOriginPoint) < JoystickWhite.ScaledContentSize.Width / 2 + 20;
                if (goodTouch)
                {
                    // GetPositionY can return more than 255 (up to 261 through the throttle
                    // curve), so the clamp keeps the byte cast in range.
                    JoystickEndValues.Yaw = (byte)CCMathHelper.Clamp(GetPositionX(), 0, 255);
                    JoystickEndValues.Throttle = (byte)CCMathHelper.Clamp(GetPositionY(), 0, 255);
                    if (MoveOnTouch)
                    {
                        MoveToPoint(OriginPoint);
                    }
                    else
                    {
                        JoystickWhite.Position = OriginPoint;
                        JoystickBackground.Position = JoystickWhite.Position;
                        JoystickRotatingWhite.Position = JoystickWhite.Position;
                    }
                }
            }
            // Cleared for every ending touch, so the next one starts fresh.
            CalibrationButtonClicked = false;
        }

        /// <summary>
        /// Same recentering as a touch release, but without recording end values.
        /// </summary>
        public void ReturnJoystickToDefault(){
            if (MoveOnTouch)
            {
                MoveToPoint(OriginPoint);
            }
            else
            {
                JoystickWhite.Position = OriginPoint;
                JoystickBackground.Position = JoystickWhite.Position;
                JoystickRotatingWhite.Position = JoystickWhite.Position;
            }
        }

        /// <summary>
        /// Maps an offset of -Radius..Radius to 0..255; with Radius 127, offset 0 gives 127.5,
        /// truncated to 127.
        /// </summary>
        public int GetPositionX()
        {
            float x = JoystickWhite.PositionX - TemporaryOriginPoint.X;
            x = (x + Radius) * (255f / (2 * Radius));
            var intX = (int)x;
            int deadzone = 30;
            // A band of 30 either side of 127 reads as center. Values beyond it shift 30 toward
            // the center so the output stays continuous: 158 gives 128, 255 gives 225, and 0 gives
            // 30.
            if (Helpers.IsBetween(intX,127-deadzone,127+deadzone))
            {
                return 127;
            }else if (intX > 127 + deadzone)
            {
                return intX - deadzone;
            }else if (intX < 127 - deadzone)
            {
                return intX + deadzone;
            }
            return intX;
        }

        public int GetPositionY(bool limitFromPlayerOptions = true)
        {
            float y = JoystickWhite.PositionY - TemporaryOriginPoint.Y;
            // Maps -Radius..Radius to 0..255 with rounding; offset 0 gives 127.5, which Math.Round
            // takes to 128.
            if (EnableBidirectionalThrottle)
            {
                y = (y + Radius) * (255 / (2 * Radius));
                return (int)Math.Round(y);
            }

            // An offset of 0..2 × Radius is scaled to the player's MaximalThrottle, or to 255 when
            // the limit is off, then shaped by GetRealThrottle.
            if(limitFromPlayerOptions)
            {
                y *= GlobalVariables.CurrentPlayer.MaximalThrottle / (2 * Radius); 
            }
            else
            {
                y *= 255f / (2 * Radius);
            }


            return GetRealThrottle((int)Math.Round(y));

        }

        /// <summary>
        /// The same 0.05-second move is added to all three sprites. TemporaryOriginPoint changes at
        /// once, so clamping uses the new center while the sprites are still sliding.
        /// </summary>
        protected void MoveToPoint(CCPoint newPosition)
        {
            var move = new CCMoveTo(0.05f, newPosition);
            JoystickBackground.AddAction(move);
            JoystickWhite.AddAction(move);
            JoystickRotatingWhite.AddAction(move);
            TemporaryOriginPoint = newPosition;
        }

        /// <summary>
        /// Builds a curve in hundredths of a percent that is flat around 68% and steep at both
        /// ends: i 0 gives 0, i 7 gives 6840 and i 10 gives 10000. It then rescales the curve to
        /// 1000..2048.
        /// </summary>
        private void CalculateThrottleValues()
        {
            int DeclinationUL = 68;
            int Curvature = 80; // curvature (top rate) percentage
            int MinThrottle = 1000; //min and max 
            int MaxThrottle = 2048;

            for (int i = 0; i < 11; i++)
            {
                // delta is the distance from 68%, and target is the span on that side (68 below,
                // 32 above), so delta/target reaches ±1 at the ends. Example for i 0: 80·4624/4624
                // + 20 = 100, so 6800 − 68·100 = 0.
                int delta = 10 * i - DeclinationUL;
                int target = DeclinationUL;
                if (delta > 0)
                {
                    target = 100 - target;
                }
                LookUpThrottleRC[i] = 100 * DeclinationUL + delta * ((Curvature * (delta * delta)) / (target * target) + 100 - Curvature);
            }
            for (int i = 0; i < 11; i++)
            {
                // Rescaling examples: 0 becomes 1000, 6840 becomes 1716, and 10000 becomes 2048.
                LookUpThrottleRC[i] = MinThrottle + ((MaxThrottle - MinThrottle) * LookUpThrottleRC[i]) / 10000;
            }
        }

        /// <summary>
        /// Input 0..250 maps onto 1000..2000, with larger values clamped. The result is spread over
        /// 0..2559 in ten 256-wide segments, interpolated linearly in the table and converted back
        /// by (value − 1000) / 4. The index stays 0..9, so index + 1 stays within the 11 entries.
        /// Example with 255: 2020 clamps to 2000, which gives segment 9 at offset 255; 1844 +
        /// 255·204/256 = 2047, returned as 261.
        /// </summary>
        private int GetRealThrottle(int inputThrottle)
        {
            inputThrottle = inputThrottle * 4 + 1000;
            int MinThrottle = 1000; //min and max 
            int MaxThrottle = 2000;
            int useThrottle = CCMathHelper.Clamp(inputThrottle, MinThrottle, MaxThrottle);
            useThrottle = (useThrottle - MinThrottle) * 2559 / (MaxThrottle - MinThrottle);
            int index = useThrottle / 256;
            int middlePoint = LookUpThrottleRC[index] + ((useThrottle - index * 256) * (LookUpThrottleRC[index + 1] - LookUpThrottleRC[index])) / 256;
            middlePoint = (middlePoint - 1000) / 4;
            return middlePoint;
        }

        /// <summary>
        /// This sprite is shown only while EnableSlot is on; the three stick sprites follow status
        /// regardless.
        /// </summary>
        public void SetVisible(bool status)
        {
            if(EnableSlot)
            {
                Visible = status;
            }
            else
            {
                Visible = false;
            }
            JoystickWhite.Visible = status;
            JoystickBackground.Visible = status;
            JoystickRotatingWhite.Visible = status;
        }
    }
}

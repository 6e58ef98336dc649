using System;
using System.Collections.Generic;
using CocosSharp;

namespace WelmeZo
{
    /// <summary>
    /// The IR base as the tutorial scenes draw it: the base picture with the ring of LEDs on its top in the base
    /// color, the turn-on button (right, where the right hand points) and the power-up button (left) marked when
    /// Visible, and the animations the tutorials run on it.
    /// pHeight is the vertical radius of the LED ring: the top of the base is seen at an angle, so the ring is
    /// an ellipse twice as wide as high.
    /// </summary>
    public class BaseCircle : CCNode
    {
        const int LedCount = 12;
        const int HitShotTag = 4321;
        const float PulseTime = 0.75f;
        const float PowerUpRoundTime = 1.2f;
        const float FlashTime = 0.1f;

        static Random Rnd = new Random();

        public CCSprite TurnOnButton { get; private set; }
        public CCSprite PowerUpButton { get; private set; }

        CCSprite BaseSprite;
        CCSprite GlowSprite;
        List<CCSprite> RingLedsList = new List<CCSprite>();

        CCColor3B BaseColor;
        CCColor3B RingColor;
        float RingRadiusX;
        float RingRadiusY;

        bool Pulsate;
        bool PowerUpAnimation;
        bool BaseConquerHit;
        bool BaseConquerShooting;
        bool ShootToLeft;
        float AnimationTime;
        float FlashTimeLeft;

        public BaseCircle(CCColor3B color, string image, float pHeight = 75)
        {
            BaseColor = color;
            RingColor = color;
            RingRadiusX = pHeight * 2;
            RingRadiusY = pHeight;

            BaseSprite = new CCSprite(image);
            AddChild(BaseSprite, 0);

            GlowSprite = new CCSprite("TUTORIALS/BASIC/base_glow.png");
            GlowSprite.Color = BaseColor;
            AddChild(GlowSprite, 1);

            for (int i = 0; i < LedCount; i++)
            {
                CCSprite led = new CCSprite("TUTORIALS/BASIC/base_led.png");
                led.Position = LedPosition(i);
                led.Scale = 0.5f;
                led.Color = RingColor;
                AddChild(led, 2);
                RingLedsList.Add(led);
            }

            TurnOnButton = new CCSprite("TUTORIALS/BASIC/base_button_on.png");
            TurnOnButton.Position = new CCPoint(RingRadiusX + 60, -pHeight);
            TurnOnButton.Visible = false;
            AddChild(TurnOnButton, 3);

            PowerUpButton = new CCSprite("TUTORIALS/BASIC/base_button_powerup.png");
            PowerUpButton.Position = new CCPoint(-RingRadiusX - 60, -pHeight);
            PowerUpButton.Visible = false;
            AddChild(PowerUpButton, 3);
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            // The buttons to press pulse
            TurnOnButton.RepeatForever(new CCScaleTo(0.5f, 1.15f), new CCScaleTo(0.5f, 1f));
            PowerUpButton.RepeatForever(new CCScaleTo(0.5f, 1.15f), new CCScaleTo(0.5f, 1f));

            Schedule(UpdateRing, 0.02f);
        }

        CCPoint LedPosition(int index)
        {
            double angle = index * 2 * Math.PI / LedCount;
            return new CCPoint((float)(Math.Sin(angle) * RingRadiusX), (float)(Math.Cos(angle) * RingRadiusY));
        }

        /// <summary>
        /// The base switches to a new color: its light and its ring.
        /// </summary>
        public void ChangeColor(CCColor3B newColor)
        {
            BaseColor = newColor;
            RingColor = newColor;
            UpdateRing(0);
        }

        /// <summary>
        /// Only the ring of LEDs changes its color (the base conquer base shows who holds it this way).
        /// </summary>
        public void SetRingColor(CCColor3B newColor)
        {
            RingColor = newColor;
            UpdateRing(0);
        }

        /// <summary>
        /// The base is on: its ring pulses between half and full brightness.
        /// </summary>
        public void StartAnimation()
        {
            Pulsate = true;
        }

        /// <summary>
        /// The base carries a power-up: a light runs round its ring.
        /// </summary>
        public void StartPowerUpAnimation()
        {
            PowerUpAnimation = true;
            AnimationTime = 0;
        }

        /// <summary>
        /// The drone in front of the base shoots it: shots fly into the ring and it flashes on each hit.
        /// </summary>
        public void StartBaseConquerHit()
        {
            BaseConquerHit = true;
            Schedule(ScheduleHitShot, 0.6f);
        }

        public void StopBaseConquerHit()
        {
            BaseConquerHit = false;
            Unschedule(ScheduleHitShot);
            FlashTimeLeft = 0;

            foreach (CCNode child in new List<CCNode>(Children))
            {
                if (child.Tag == HitShotTag)
                {
                    child.RemoveFromParent(true);
                }
            }
        }

        /// <summary>
        /// The base fires back: shots in its color leave it towards the drone, left and right in turn.
        /// </summary>
        public void StartBaseConquerShooting()
        {
            BaseConquerShooting = true;
            Schedule(ScheduleBaseShot, 0.8f);
        }

        void ScheduleHitShot(float delta)
        {
            if (!BaseConquerHit)
            {
                return;
            }

            CCPoint target = LedPosition(Rnd.Next(LedCount));
            CCPoint start = new CCPoint(target.X * 0.5f, -RingRadiusY * 4);

            CCSprite shot = CreateShot(start, target);
            AddChild(shot, 10, HitShotTag);

            CCSpawn flight = new CCSpawn(new CCMoveTo(0.3f, target), new CCScaleTo(0.3f, 0.4f));
            CCCallFunc hit = new CCCallFunc(() =>
            {
                if (BaseConquerHit)
                {
                    FlashTimeLeft = FlashTime;
                }
            });
            shot.RunAction(new CCSequence(flight, hit, new CCRemoveSelf()));
        }

        void ScheduleBaseShot(float delta)
        {
            if (!BaseConquerShooting)
            {
                return;
            }

            ShootToLeft = !ShootToLeft;
            CCPoint target = new CCPoint((ShootToLeft ? -2 : 2) * RingRadiusX, -RingRadiusY * 5);

            CCSprite shot = CreateShot(CCPoint.Zero, target);
            shot.Color = BaseColor;
            AddChild(shot, 10);

            CCSpawn flight = new CCSpawn(new CCMoveTo(0.5f, target), new CCScaleTo(0.5f, 1.5f), new CCFadeOut(0.5f));
            shot.RunAction(new CCSequence(flight, new CCRemoveSelf()));
        }

        CCSprite CreateShot(CCPoint start, CCPoint target)
        {
            CCSprite shot = new CCSprite("TUTORIALS/MULTIPLAYER/BATTLE/laser_right.png");
            shot.Position = start;
            shot.Scale = 0.6f;
            // The laser picture points right; rotation is clockwise
            shot.Rotation = -(float)(Math.Atan2(target.Y - start.Y, target.X - start.X) * 180 / Math.PI);
            return shot;
        }

        void UpdateRing(float delta)
        {
            AnimationTime += delta;
            if (FlashTimeLeft > 0)
            {
                FlashTimeLeft -= delta;
            }

            float pulse = Pulsate ? 0.5f + 0.5f * Math.Abs((AnimationTime % (2 * PulseTime)) / PulseTime - 1) : 1f;

            for (int i = 0; i < RingLedsList.Count; i++)
            {
                RingLedsList[i].Color = FlashTimeLeft > 0 ? CCColor3B.White : Dim(RingColor, PowerUpAnimation ? PowerUpBrightness(i) : pulse);
            }
            GlowSprite.Color = Dim(BaseColor, pulse);
        }

        // The running light: full at its head, fading along its tail
        float PowerUpBrightness(int index)
        {
            float head = AnimationTime / PowerUpRoundTime * LedCount % LedCount;
            float behind = (head - index + LedCount) % LedCount;
            return Math.Max(0.3f, 1f - behind * 0.2f);
        }

        static CCColor3B Dim(CCColor3B color, float brightness)
        {
            return new CCColor3B((byte)(color.R * brightness), (byte)(color.G * brightness), (byte)(color.B * brightness));
        }
    }
}

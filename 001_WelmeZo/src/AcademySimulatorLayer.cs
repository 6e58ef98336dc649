/*
 * Base layer for the drone academy simulator. It draws a background tinted with the player's
 * color, a launch pad and a top-down drone with four propellers, then flies the drone with a
 * simple point-mass model. Takeoff scales the drone up and starts the props. Once that animation
 * ends, UpdatePosition runs every 0.01 s from the global pitch and roll. Each step turns tilt into
 * thrust, subtracts quadratic drag and integrates velocity and position, and the level ends when
 * the drone would leave the screen margin. X, Y, VX and VY are state shared with subclasses
 * through the virtual methods.
 */
using System;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
    public abstract class AcademySimulatorLayer : LevelLayer
    {
        /// <summary>
        /// Drone position in layer pixels. UpdatePosition integrates into these and SetPosition
        /// copies them to the sprite, so they must stay in step with Drone.Position.
        /// </summary>
        protected float X;
        protected float Y;

        protected float Angle;

        protected CCSprite Background;
        protected CCSprite BackgroundGlow;

        protected CCSprite Drone;
        protected DroneAcademyBase Base;

        protected CCSprite PropLT;
        protected CCSprite PropRT;
        protected CCSprite PropLB;
        protected CCSprite PropRB;

        protected CCSprite DroneGlow;
        protected CCSprite DroneCone;

        /// <summary>
        /// Velocity in meters per second. UpdatePosition converts it to pixels per step with
        /// pixelToMeter and dt.
        /// </summary>
        protected double VX;
        protected double VY;

        public bool IsRotatingProps { get; private set; }

        /// <summary>
        /// When one of these is false, UpdatePosition leaves that axis's velocity unchanged, so an
        /// axis disabled while at rest never moves.
        /// </summary>
        public bool XAxisEnabled { get; set; } = true;
        public bool YAxisEnabled { get; set; } = true;

        #region DroneModel

        protected const double m = 0.07; // kg
		protected const double thrust = 9.81 * m ; // (1g)*m
		/// <summary>
		/// Used as pixels per meter: a velocity of 1 m/s moves the drone 800 × 0.01 = 8 px per
		/// step.
		/// </summary>
		protected const float pixelToMeter = 800;
		/// <summary>
		/// baseScale is the grounded size of the drone and pad; droneScale is the larger airborne
		/// size reached on takeoff and undone by AutoLand.
		/// </summary>
		protected const float baseScale = 0.48f;
		protected const float droneScale = 0.60f;


        /// <summary>
        /// Margin in pixels inside the visible bounds; a move that would cross it ends the level in
        /// UpdatePosition.
        /// </summary>
        protected const float border = 20;

        /// <summary>
        /// s and ro feed the drag term R = v²·s·ro/2, which is about 0.174·v² newtons.
        /// </summary>
        protected const double s = 0.27f; // m^2

        protected const double ro = 1.29f; // kg/m^3

        #endregion

        public AcademySimulatorLayer()
        {
            VX = 0;
            VY = 0;

            Angle = 0;
        }

        #region Overrides

        /// <summary>
        /// AddBackground is called before the base implementation, and AddAssets relies on
        /// Background and BackgroundGlow already existing when it positions them.
        /// </summary>
        protected override void AddedToScene()
        {
            AddBackground();
            base.AddedToScene();
        }

        #endregion

        #region CCGraphics

        protected void AddBackground()
        {
            // Background

            Background = new CCSprite("Background/bgSimulator");
            Background.Scale = 0.5f;
            AddChild(Background);

            // Background Glow
 
            BackgroundGlow = new CCSprite("Background/bgGlow");
            BackgroundGlow.Scale = 0.5f;
            BackgroundGlow.Color = GlobalVariables.CurrentPlayer.GetColor();
            AddChild(BackgroundGlow);

            // On 16:10 screens both background sprites get scale 0.555 instead of the 0.5 set
            // above.
            if (GlobalVariables.ScreenResolution == Resolution.Res16x10)
            {
                Background.Scale = 0.555f;
                BackgroundGlow.Scale = 0.555f;
            }
        }

        protected override void AddAssets()
        {
            Background.Position = VisibleBoundsWorldspace.Center;
            BackgroundGlow.Position = VisibleBoundsWorldspace.Center;

            // The drone starts centered on the screen, on top of the base pad.
            X = VisibleBoundsWorldspace.MidX;
            Y = VisibleBoundsWorldspace.MidY;

            Base = new DroneAcademyBase();
            Base.Position = new CCPoint(X, Y);
            AddChild(Base);

            Drone = new CCSprite("TopDroneNoProp.png");
            Drone.Position = new CCPoint(X, Y);
            Drone.Scale = baseScale;
            // Z order 20 keeps the drone above the base pad, which is added at the default order.
            AddChild(Drone, 20);

            // Half the drone's content size is its center in local coordinates; the cone, glow and
            // props are offset from that point.
            float PropWidth = Drone.ContentSize.Width / 2;
            float PropHeight = Drone.ContentSize.Height / 2;

            // Cone
            DroneCone = new CCSprite("droneCone.png");
            DroneCone.Rotation = 180;
            DroneCone.Scale = 2;

            // Rotated 180 degrees and raised by half its scaled height, the cone extends from the
            // drone center toward the top. It starts hidden.
            DroneCone.Position = new CCPoint(PropWidth - 5, PropHeight + DroneCone.ScaledContentSize.Height / 2);
            DroneCone.Visible = false;

            Drone.AddChild(DroneCone, -10000);
            // ZOrder is then lowered further so the cone draws beneath the drone body.
            DroneCone.ZOrder = -200000;

            // Glow

            DroneGlow = new CCSprite("droneglow2.png");
            DroneGlow.Position = new CCPoint(PropWidth, PropHeight);
            DroneGlow.Color = GlobalVariables.CurrentPlayer.GetColor();
            Drone.AddChild(DroneGlow);

            // Props

            PropLB = new CCSprite("TopProp.png");
            // Props sit about 58–59 px from the center on each diagonal, in the drone's local
            // space, so they scale with the drone.
            PropLB.Position = new CCPoint(PropWidth - 59, PropHeight - 57.75f);
            Drone.AddChild(PropLB, 1);

            PropLT = new CCSprite("TopProp.png");
            PropLT.Position = new CCPoint(PropWidth - 59, PropHeight + 59.5f);
            Drone.AddChild(PropLT, 1);

            PropRB = new CCSprite("TopProp.png");
            PropRB.Position = new CCPoint(PropWidth + 58.25f, PropHeight - 57.75f);
            Drone.AddChild(PropRB, 1);

            PropRT = new CCSprite("TopProp.png");
            PropRT.Position = new CCPoint(PropWidth + 58.25f, PropHeight + 58.25f);
            Drone.AddChild(PropRT, 1);

            Base.Scale = baseScale;

            base.AddAssets();
        }

        protected override void AddButtons()
        {
            base.AddButtons();

            // Both buttons come from the same factory; the second call passes false, and its click
            // goes to the virtual HandleAutoLandClick.
            AutoStartButton = Button.GetAutoStartButton(VisibleBoundsWorldspace);
            AutoStartButton.Click_ended += HandleAutoTakeoffClick;

            AddChild(AutoStartButton);

            AutoLandButton = Button.GetAutoStartButton(VisibleBoundsWorldspace, false);
            AutoLandButton.Click_ended += HandleAutoLandClick;

            AddChild(AutoLandButton);
        }

        #endregion

        #region EventHandlers

        protected virtual void HandleAutoTakeoffClick(object sender, EventArgs args)
        {
            // The elastic ease makes the drone overshoot and then settle at droneScale over 1 s.
            CCFiniteTimeAction ScaleTo = new CCScaleTo(1, droneScale);
            ScaleTo = new CCEaseElasticOut(ScaleTo);

            Drone.AddAction(ScaleTo);

            StartAllProp();

            // Resetting the shared tilt values means the drone starts with zero thrust when
            // movement begins.
            GlobalVariables.pitch = 0;
            GlobalVariables.roll = 0;

            // Movement does not start here. ScheduleTakeOffCheck polls every 0.1 s and waits for
            // the scale action to finish first.
            Schedule(ScheduleTakeOffCheck, 0.1f);

            AutoStartButton.Disable();
        }

        /// <summary>
        /// Each prop turns once per 0.35 s, forever. The diagonal pair LT/RB spins clockwise and
        /// the pair LB/RT spins counter-clockwise.
        /// </summary>
        public void StartAllProp()
        {
            var PropRotateCW = new CCRotateBy(0.35f, 360);
            var PropRotateCCW = new CCRotateBy(0.35f, -360);

            PropLB.RepeatForever(PropRotateCCW);
            PropLT.RepeatForever(PropRotateCW);
            PropRB.RepeatForever(PropRotateCW);
            PropRT.RepeatForever(PropRotateCCW);

            IsRotatingProps = true;
        }

        protected void ScheduleMovement(float delta)
        {
            // The global pitch value is passed as roll, which UpdatePosition turns into vertical
            // thrust; the global roll value drives horizontal thrust.
            double roll = GlobalVariables.pitch;
            double pitch = GlobalVariables.roll;

            UpdatePosition(roll, pitch);
        }

        private void ScheduleTakeOffCheck(float delta)
        {
            // Zero running actions means the takeoff scale has finished. Movement is then
            // scheduled every 0.01 s and this check removes itself.
            if (Drone.NumberOfRunningActions == 0)
            {
                Schedule(ScheduleMovement, 0.01f);
                Unschedule(ScheduleTakeOffCheck);
            }
        }

        protected virtual void HandleAutoLandClick(object sender, EventArgs args)
        {

        }

        #endregion

        #region Actions

        public override void PopIn()
        {
        }

        public override void PopOut()
        {
            // Removes the layer with cleanup and then disposes it, so it cannot be reused
            // afterwards.
            RemoveFromParent(true);
            Dispose();
        }

        /// <summary>
        /// Runs one fixed 0.01 s physics step. Example: from rest with a tilt of π/2, thrust of
        /// 0.07·9.81 ≈ 0.687 N gives 9.81 m/s², so velocity becomes 0.098 m/s and the drone moves
        /// 0.78 px. Drag of about 0.174·v² equals the thrust near 1.99 m/s, which caps speed at
        /// about 16 px per step.
        /// </summary>
        protected virtual void UpdatePosition(double newRoll, double newPitch)
        {
            // 1. Create Forces

            double ThrustY = Math.Sin(newRoll) * thrust;
            double ThrustX = Math.Sin(newPitch) * thrust;

            double FX = ThrustX;
            double FY = ThrustY;

            // Math.Sign keeps the drag opposite to the direction of motion, since v² is always
            // positive.
            double Rx = Math.Sign(VX) * (VX * VX) * s * ro / 2f;
            double Ry = Math.Sign(VY) * (VY * VY) * s * ro / 2f;

            FX -= Rx;
            FY -= Ry;

            // 2. Generate Acceleration

            double AX = FX / m;
            double AY = FY / m;

            // 3. Update Velocity

            double dt = 1 / 100f;

            if (XAxisEnabled)
                VX = VX + AX * dt;

            if (YAxisEnabled)
                VY = VY + AY * dt;

            // 4. Update Position

            if (X + (VX * dt * pixelToMeter) >= VisibleBoundsWorldspace.MinX + border)
            {
                if (X + (VX * dt * pixelToMeter) <= VisibleBoundsWorldspace.MaxX - border)
                {
                    if (Y + (VY * dt * pixelToMeter) >= VisibleBoundsWorldspace.MinY + border)
                    {
                        if (Y + (VY * dt * pixelToMeter) <= VisibleBoundsWorldspace.MaxY - border)
                        {
                            X += (float)(VX * dt * pixelToMeter);
                            Y += (float)(VY * dt * pixelToMeter);

                            SetPosition(X, Y);

                            return;
                        }
                    }
                }
            }
            // Crash path: velocity is cleared, an explosion sound plays, all scheduled callbacks
            // stop so no further steps run, the level ends with int.MaxValue and the props halt.
            // The drone stays at its last valid position.
            VX = 0;
            VY = 0;

            GlobalVariables.AudioEngine.PlaySound("Explosion_2.mp3");

            UnscheduleAll();
            EndLevel(int.MaxValue, true, false);
            StopAllProp();

            SetPosition(X, Y);
        }

        /// <summary>
        /// Keeps the sprite and X, Y consistent. Overrides must preserve this, because the physics
        /// reads X and Y, not the sprite.
        /// </summary>
        protected virtual void SetPosition(float xx, float yy)
        {
            Drone.Position = new CCPoint(xx, yy);

            X = xx;
            Y = yy;
        }

        /// <summary>
        /// Straight-line distance in pixels between the drone and base centers, in layer space.
        /// </summary>
        protected float Distance()
        {
            CCVector2 a = new CCVector2(Drone.Position);
            CCVector2 b = new CCVector2(Base.Position);
            return CCVector2.Distance(a, b);
        }

        /// <summary>
        /// Moves the drone to the landing point over moveTime, then shrinks it back to baseScale
        /// over 2 s. ScheduleStopProp stops the props once both steps finish.
        /// </summary>
        protected void AutoLand(float landX, float landY, float moveTime)
        {
            float flyTime = 2f;

            var MoveTo = new CCMoveTo(moveTime, new CCPoint(landX, landY));
            var ScaleTo = new CCScaleTo(flyTime, baseScale);

            var landSequence = new CCSequence(MoveTo, ScaleTo);

            Drone.RunActions(landSequence);

            Schedule(ScheduleStopProp, 0.1f);
        }

        protected void ScheduleStopProp(float delta)
        {
            // Polls every 0.1 s; when the landing sequence has ended it stops the props and
            // unschedules itself.
            if (Drone.NumberOfRunningActions == 0)
            {
                StopAllProp();
                Unschedule(ScheduleStopProp);
            }
        }

        public virtual void StopAllProp()
        {
            PropLB.StopAllActions();
            PropLT.StopAllActions();
            PropRB.StopAllActions();
            PropRT.StopAllActions();

            IsRotatingProps = false;
        }

        protected void StartAutolandPulsate()
        {
            StartPulsatingEffect();
        }

        /// <summary>
        /// Stops every action on the button, including any pulsation, and restores its normal
        /// scale.
        /// </summary>
        protected void StopAutolandPulsate()
        {
            AutoLandButton.StopAllActions();
            AutoLandButton.Scale = 1f;
        }


        #endregion
    }
}

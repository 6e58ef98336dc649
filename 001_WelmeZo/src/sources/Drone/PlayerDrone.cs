using System;
using System.Collections.Generic;
using System.Linq;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
    /// <summary>
    /// This class represents players drone object that can be controlled via phones inertial measurement unit values (tilt in device x and y axis) 
    /// </summary>
    public class PlayerDrone : CCSprite
    {
        /// <summary>
        /// This represents scale of drone when it is playing level
        /// </summary>
        public float BaseScale { get; set; }
        /// <summary>
        /// This field contains scale state of drone 
        /// </summary>
        public float DroneScale { get; set; }
        /// <summary>
        /// This field represents healt status of Drone, in case that it is zero drone is destroyed and level is failed
        /// </summary>
        public int DroneHealth { get; private set; } = 100;
        /// <summary>
        /// This field represents current score of drone. Score is added by destroying enemies and balloons. Score is saved on database if its higher score that drone has achieved this far
        /// </summary>
        public int DroneScore { get; private set; }

        /// <summary>
        /// These fields represent bumpers of drone
        /// </summary>
        protected DroneBumper LeftBumper, RightBumper;
        /// <summary>
        /// This field represents rotation angle of drone when it is playing level
        /// </summary>
        public float RotationAngle { get; set; }
        /// <summary>
        /// These fields represent all parts of drone spirte including frame, individual props and shadow
        /// </summary>
        protected CCSprite DroneShadowSprite, PropLTSprite, PropRTSprite, PropLBSprite, PropRBSprite, DroneGlowSprite, DroneShieldSprite;
        /// <summary>
        /// This fields represent movement y axis and x axis of drone
        /// </summary>
        protected float DronePositionX, DronePositionY, DroneRotationAngle;
        /// <summary>
        /// This field represents speed in level of drones bumpers, because in level environments are moving
        /// </summary>
        public float BumperMoveSpeed { get; set; }
        /// <summary>
        /// This field represents all shots that drone have been fired
        /// </summary>
        public List<Shot> PlayerShotsList { get; private set; }
        /// <summary>
        /// This field represent if drone has shield power up active. When power up is active Drone can't rescieve damage
        /// </summary>
        public bool ShieldOn { get; set; }
        // Movement physics variables
        double m = 0.07; //weight of drone in kg
        /// <summary>
        /// With m at 0.07, a full tilt (sine of 1) and zero speed gives an acceleration of 0.6867 /
        /// 0.07 = 9.81 before drag.
        /// </summary>
        double thrust = 0.6867000000000001;
        /// <summary>
        /// s and ro only feed the drag term v * |v| * s * ro / 2, so 1 m/s costs 0.27 * 1.29 / 2 =
        /// 0.174 of force.
        /// </summary>
        double s = 0.27f;
        /// <summary>
        /// vx and vy carry over between movement ticks, so StartUpdates and ResetDrone zero them to
        /// drop any earlier momentum.
        /// </summary>
        double vx = 0, vy = 0, ro = 1.29f;
        /// <summary>
        /// This field represents level of pixels that drone has moved by meters
        /// </summary>
        float PixelToMeter = 800;
        /// <summary>
        /// This field repesensts limit of drone movement. Drone can't pass this limit
        /// </summary>
        float Border = 20;
        /// <summary>
        /// This field represents offset of Drone shadow movement. Shadow moves light direction.
        /// </summary>
        float ShadowMove = 75;


        /// <summary>
        /// This field presents drone health bar
        /// </summary>
        HealthBar DroneHealthBar;
        /// <summary>
        /// This field is true if drone control is in endless mode
        /// </summary>
        bool DroneControlAutoShooting = true;
        /// <summary>
        /// These field represents friends that player can have thanks to friends power up. Friends are same kind of filter as drone, and are controlled by filter control.
        /// So all changes that are done in Drone filters are done to filters too
        /// </summary>
        FriendPowerUp Friend1, Friend2;

        /// <summary>
        /// These fields represent active power ups state of drone. Every time drone pick power up time is added or counter is set to 0 in case of limited power ups
        /// </summary>
        int ShieldTimer, FriendTimer, AutoShootTimer;

        /// <summary>
        /// This field represents state of front led in case of endless mode
        /// </summary>
        bool FrontLedStatus;
        /// <summary>
        /// Constructor for player drone, it also adds health bar as param
        /// </summary>
        /// <param name="newDroneHealthBar"></param>
        public PlayerDrone(HealthBar newDroneHealthBar) : base("DroneNoBumper.png")
        {
            // This list is created only here and then only added to or trimmed; AddFriendPowerUp
            // hands this same instance to the friends.
            PlayerShotsList = new List<Shot>();
            DroneHealthBar = newDroneHealthBar;
        }
        /// <summary>
        /// This function is called when drone is added to scene. It sets all parts of drone to their servise origin in connection to drone
        /// </summary>
        protected override void AddedToScene()
        {
            // RotationAngle and BaseScale must be set before the drone is added to a scene,
            // because they are applied only here.
            base.AddedToScene();
            Rotation = RotationAngle;
            Scale = BaseScale;
            //Drone shoud always remember its current position, so it does not have to ask all times
            DronePositionX = this.PositionX;
            DronePositionY = this.PositionY;
            // Bumpers are centered on screen
            float x = ContentSize.Width / 2.0f;
            float y = ContentSize.Height / 2.0f;
            // Drone filter parts offsets are set
            LeftBumper = new DroneBumper("LeftBumper.png");
            LeftBumper.Position = new CCPoint(x, y);
            AddChild(LeftBumper, 0);
            RightBumper = new DroneBumper("RightBumper.png");
            RightBumper.Position = new CCPoint(x, y);
            AddChild(RightBumper, 0);
            // Drone shadow
            DroneShadowSprite = new CCSprite("DroneShadow.png");
            DroneShadowSprite.Position = new CCPoint(x, y);
            DroneShadowSprite.Opacity = 0;
            // At z -100 the shadow draws below the body, and it stays invisible until take-off
            // raises its opacity.
            AddChild(DroneShadowSprite, -100);
            // Drone glow
            DroneGlowSprite = new CCSprite("droneglow2.png");
            DroneGlowSprite.Position = new CCPoint(x, y);
            // GlobalVariables.CurrentPlayer must be set before the drone is added to a scene, or
            // the glow cannot be tinted.
            DroneGlowSprite.Color = GlobalVariables.CurrentPlayer.GetColor();
            AddChild(DroneGlowSprite, 0);
            // Drone props
            PropLBSprite = new CCSprite("TopProp.png");
            // The props sit about 58 to 59 px from the centre at z 1, so they draw above the body
            // and bumpers.
            PropLBSprite.Position = new CCPoint(x - 59.0f, y - 57.75f);
            AddChild(PropLBSprite, 1);
            PropLTSprite = new CCSprite("TopProp.png");
            PropLTSprite.Position = new CCPoint(x - 59.0f, y + 59.5f);
            AddChild(PropLTSprite, 1);
            PropRBSprite = new CCSprite("TopProp.png");
            PropRBSprite.Position = new CCPoint(x + 58.25f, y - 57.75f);
            AddChild(PropRBSprite, 1);
            PropRTSprite = new CCSprite("TopProp.png");
            PropRTSprite.Position = new CCPoint(x + 58.25f, y + 58.25f);
            AddChild(PropRTSprite, 1);
            // Drone shield
            DroneShieldSprite = new CCSprite("images/DroneAndBaseImages/ShieldVisual.png");
            // At z 10 the shield draws above every other part. It stays hidden until StartShield.
            DroneShieldSprite.Scale = 1.5f;
            DroneShieldSprite.Position = new CCPoint(x, y);
            AddChild(DroneShieldSprite, 10);
            DroneShieldSprite.Visible = false;
        }
        /// <summary>
        /// This function is called to begin drone take off animation and decide when controls should be enabled for player
        /// </summary>
        public void StartAutoTakeOff()
        {
            GlobalVariables.imu.FirstTouchDiff();
            // Animate and scale drone
            CCFiniteTimeAction scale = new CCScaleTo(2.0f, DroneScale);
            // The elastic ease overshoots and settles on DroneScale after 2 s. The take-off check
            // below waits for this action.
            scale = new CCEaseElasticOut(scale);
            this.AddAction(scale);
            // Animate drone shadow
            CCFiniteTimeAction moveShadow = new CCMoveBy(2.0f, new CCPoint(ShadowMove * 10.0f / 4.0f, -ShadowMove * 10.0f / 4.0f));
            moveShadow = new CCEaseElasticOut(moveShadow);
            DroneShadowSprite.Opacity = 100;
            CCFiniteTimeAction scaleShadow = new CCScaleTo(2.0f, 0.6f);
            scaleShadow = new CCEaseElasticOut(scaleShadow);
            CCSpawn spawn = new CCSpawn(moveShadow, scaleShadow);
            DroneShadowSprite.AddAction(spawn);
            // Now start rotation to part of drone
            CCRotateBy first = new CCRotateBy(0.35f, 360.0f);
            CCRotateBy first2 = new CCRotateBy(0.35f, -360.0f);
            PropLBSprite.RepeatForever(first2);
            PropLTSprite.RepeatForever(first);
            PropRBSprite.RepeatForever(first);
            PropRTSprite.RepeatForever(first2);
            // Schedule function to immediatly check if animation is no longer executing
            Schedule(ScheduleTakeOffCheck, 0.1f);
        }

        public void StartDroneAutoShooting()
        {
            // This fires every 0.5 s until it is unscheduled, for example by UnscheduleAll in
            // DestroyDrone.
            Schedule(ScheduleDroneControlAutoShooting, 0.5f);
        }


        /// <summary>
        /// This function checks if drone is finished with taking off and gives you control to it
        /// </summary>
        /// <param name="delta"></param>
        private void ScheduleTakeOffCheck(float delta)
        {
            //If number of running actions is 0 it means that drone has taken off (drone is doing only take off animation), so it schedules movement and shot removing
            if (NumberOfRunningActions == 0)
            {
                // NumberOfRunningActions counts only actions on this node. The shadow and the
                // endlessly spinning props run on children, so only the 2 s scale action delays
                // this.
                Schedule(ScheduleMovement, 0.01f);
                Schedule(ScheduleShotRemoving, 1.0f);
                Schedule(ScheduleBumperMove, 0.01f);
                // Removing the check keeps the three schedules from being registered again every
                // 0.1 s.
                Unschedule(ScheduleTakeOffCheck);
            }
        }

        /// <summary>
        /// This function is called to start drone updates like player movement, gravity, controls etc
        /// </summary>
        /// <param name="origin"></param>
        public void StartUpdates(CCPoint origin)
        {
            // Because drone takes off at the start it has to be set to certain position
            vx = 0;
            // This skips the take-off animation, so it starts the same three schedules that the
            // take-off check would.
            vy = 0;
            DronePositionX = origin.X;
            DronePositionY = origin.Y;
            DroneHealth = 100;
            Schedule(ScheduleMovement, 0.01f);
            Schedule(ScheduleShotRemoving, 1.0f);
            Schedule(ScheduleBumperMove, 0.01f);
        }

        /// <summary>
        /// This function schedules movement of drone and checks if Bluetooth connection with drone is active to decide inputs to gather
        /// </summary>
        /// <param name="delta"></param>
        private void ScheduleMovement(float delta)
        {
            // Drone endless flying control with galaxy phone
            if (GlobalVariables.EndlessDroneControl)
            {
                // If drone is connected via Bluetooth
                if (App.BluetoothLE.Connected)
                {
                    // Update drone inertial measurement unit
                    App.BLEMessage.MSPquery(108);

                    // Calculate roll and pitch and update position based on radians representation
                    double roll = (double)App.BLEMessage.MwGui.angy * Math.PI / 180;
                    // The Bluetooth angles arrive in degrees. angy becomes roll and the negated
                    // angx becomes pitch, both in radians.
                    double pitch = -(double)App.BLEMessage.MwGui.angx * Math.PI / 180;
                    UpdatePosition(roll, pitch);
                }
                //If drone is disconnected turn of endless flying control with phone
                else
                    GlobalVariables.EndlessDroneControl = false;
            }
            // If galaxy tab control select (gets its values in GameLayer) update position based on its control
            else
                UpdatePosition(GlobalVariables.pitch, GlobalVariables.roll);
        }
        /// <summary>
        /// This function updates position of drone based on IMU - inertial measurement unit roll and pitch (provided in radians) 
        /// If drone has reached its movement limits drone is stopped on axis where this has accoured
        /// </summary>
        /// <param name="newRoll"></param>
        /// <param name="newPitch"></param>
        protected virtual void UpdatePosition(double newRoll, double newPitch)
        {
            // Roll is y axis movement of drone, range values is from -1 to 1 so it has to be multiplied by thrust!
            double ry = Math.Sin(newRoll) * thrust;
            // Pitch is x axis movement of drone, range values is from -1 to 1 so it has to be muliplied by thrust!
            double rx = Math.Sin(newPitch) * thrust;

            // Values are translated from in drone movesment space to on screen global space
            double Fx = ry * Math.Cos(DroneRotationAngle * Math.PI / 180) - rx * Math.Sin(DroneRotationAngle * Math.PI / 180);
            // With DroneRotationAngle at 0, Fx = ry and Fy = rx: roll pushes along screen x and
            // pitch along screen y.
            double Fy = ry * Math.Sin(DroneRotationAngle * Math.PI / 180) + rx * Math.Cos(DroneRotationAngle * Math.PI / 180);
            // Based on physics fromulas velocity and impact of wind is calculated and added to force
            double windImpactX = Math.Sign(vx) * vx * vx * s * ro / 2;
            // Sign(v) * v * v squares the speed but keeps its sign, so the drag always works
            // against the motion.
            double windImpactY = Math.Sign(vy) * vy * vy * s * ro / 2;
            // Drag equals the full thrust at v * v = 0.6867 / 0.174 ≈ 3.94, so the top speed is
            // about 1.99 m/s, or about 15.9 px per tick.
            Fx = Fx - windImpactX;
            Fy = Fy - windImpactY;
            // Acceleration and Velocity and distance is calculated based on physics formula here
            double accelerationX = Fx / m;
            // Dividing by the mass of 0.07 means a force of 0.07 gives an acceleration of 1.
            double accelerationY = Fy / m;
            // The step is fixed at 0.01 and ignores the real frame delta, so when ticks come
            // slower than every 0.01 s the drone moves slower in real time.
            double dt = 0.01f;
            vx = vx + (accelerationX * dt);
            // Each axis is then tested against the visible bounds shrunk by Border (20 px). A step
            // that would cross them zeroes that axis's velocity and keeps the old position.
            vy = vy + (accelerationY * dt);
            // Check boundaries and update drone movement position X
            if (DronePositionX + (vx * dt * PixelToMeter) < VisibleBoundsWorldspace.MinX + Border)
                vx = 0;
            else if (DronePositionX + (vx * dt * PixelToMeter) > VisibleBoundsWorldspace.MaxX - Border)
                vx = 0;
            else
                DronePositionX += (float)(vx * dt * PixelToMeter);
            // Check boundaries and update drone movement position Y
            if (DronePositionY + (vy * dt * PixelToMeter) < VisibleBoundsWorldspace.MinY + Border)
                vy = 0;
            else if (DronePositionY + (vy * dt * PixelToMeter) > VisibleBoundsWorldspace.MaxY - Border)
                vy = 0;
            else
                DronePositionY += (float)(vy * dt * PixelToMeter);
            // Update drone position
            SetPosition(DronePositionX, DronePositionY);
        }
        /// <summary>
        /// This function is called to update position of drone based on offset values (xx, yy)
        /// </summary>
        /// <param name="xx"></param>
        /// <param name="yy"></param>
        protected virtual void SetPosition(float xx, float yy)
        {
            //Set drone position, and also take this value as new drone position
            this.Position = new CCPoint(xx, yy);
            // SetPosition is virtual, so any override must still update the cache, or the next
            // UpdatePosition integrates from a stale point.
            DronePositionX = xx;
            DronePositionY = yy;
            // If Friends are spawned update also their movement so they are always in relative position (inline) with drone
            if (Friend1 != null)
                Friend1.Position = new CCPoint(xx - 100, yy + 100);
            // These offsets match the positions AddFriendPowerUp spawns the friends at, so the
            // friends never jump when the drone moves.
            if (Friend2 != null)
                Friend2.Position = new CCPoint(xx - 100, yy - 100);
        }
        /// <summary>
        /// This function is called from evernwhere where drone is damaged or healed based on damage represented in integer argument
        /// </summary>
        /// <param name="damage"></param>
        public void DroneHit(int damage)
        {
            // Because shielp power up could be active which do not let drone rescieve damage, this check has to be here
            if (!ShieldOn)
            {
                // Drone flash red if drone is damaged, it doesnt flash for healing.
                DroneHealthBar.ChangeHealthBarState(DroneHealth, damage);
                // The bar gets the health before the change. Negative damage heals, and zero still
                // calls the bar.
                DroneHealth -= damage;
                if (damage > 0)
                {
                    // Only real damage flashes red, never healing.
                    DroneDevice.SetDroneEffect(new PlainColorLedEffect(0.2f, CCColor3B.Red));
                }
            }
            // If there is no damage recieving change healthbar to represent healing
            else if (damage < 0)
            {
                // While the shield is on, positive damage is ignored entirely but healing still
                // applies.
                DroneHealthBar.ChangeHealthBarState(DroneHealth, damage);
                DroneHealth -= damage;
            }

            // If player drone health goes above 100, set it to 100
            if (DroneHealth > 100)
                DroneHealth = 100;
            // If player drone health goes under 0, set it to 0
            else if (DroneHealth <= 0)
            {
                DroneHealth = 0;
                // Returning here leaves the bumpers as they are at death. Below, health of exactly
                // 66 or 33 neither removes nor restores a bumper.
                DroneDevice.SetDroneEffect(new PlainColorLedEffect(0.2f, CCColor3B.Red));
                //Drone Level is failed stop preccessing here, no need to check bumers
                return;
            }
            // If drone bumpers are on and health goes to or under 66 percent, remove left bumper
            if (LeftBumper.IsOn && DroneHealth < 66)
                RemoveLeftBumper();
            // If drone bumpers are off and health goes above 66 percent, add left bumper
            if (!LeftBumper.IsOn && DroneHealth > 66)
                AddLeftBumper();
            // If right bumper is on and health goes to or under 33 percent, remove right bumper
            if (RightBumper.IsOn && DroneHealth < 33)
                RemoveRightBumper();
            // If drone bumpers are off and health goes above 33 percent, add right bumper
            if (!RightBumper.IsOn && DroneHealth > 33)
                AddRightBumper();
        }
        /// <summary>
        /// This function removes left bumper from drone with animation
        /// </summary>
        private void RemoveLeftBumper()
        {
            // Check if its on
            if (LeftBumper.IsOn)
            {
                //Animate it, by grabing last screen state of drone rotation, scale and position between parent and drone filter part
                Random random = new Random();
                // The bumper moves to the drone's parent with the drone's current rotation, scale
                // and position, so it does not jump when it leaves the drone.
                CCFiniteTimeAction scale = new CCScaleTo(1.0f, BaseScale);
                // Next(100) returns 0 to 99, so the left bumper drifts up to 99 px left and up
                // over 1 s.
                CCFiniteTimeAction move = new CCMoveBy(1.0f, new CCPoint(-random.Next(100), random.Next(100)));
                CCSpawn spawn = new CCSpawn(scale, move);
                // The cleanup flag stops any running bumper actions before the bumper is moved.
                // This needs the drone to have a parent.
                LeftBumper.RemoveFromParent(true);
                LeftBumper.Rotation = RotationAngle;
                LeftBumper.Scale = DroneScale;
                LeftBumper.Position = this.Position;
                this.Parent.AddChild(LeftBumper, 0);
                // Once IsOn is false, ScheduleBumperMove also slides the bumper left with the
                // level.
                LeftBumper.AddAction(spawn);
                // Because its being animated after timer its time to turn off bumper. Bumper will be added again when drone has recovered.
                LeftBumper.IsOn = false;
            }
        }
        /// <summary>
        /// This function schedules bumper move in case that bumper is being animated, so its moving with whole level. Bumpers crash on boundaries of level and are visable only if player is looking at them so in no way they should
        /// be visible on some other level.
        /// </summary>
        /// <param name="delta"></param>
        private void ScheduleBumperMove(float delta)
        {
            // Only detached bumpers drift, using the real delta: at a speed of 100 and a delta of
            // 0.01 that is 1 px per tick.
            if (!LeftBumper.IsOn)
                LeftBumper.PositionX -= BumperMoveSpeed * delta;
            if (!RightBumper.IsOn)
                RightBumper.PositionX -= BumperMoveSpeed * delta;
        }

        /// <summary>
        /// This function removes right bumper from drone with animation
        /// </summary>
        private void RemoveRightBumper()
        {
            // Check if its on
            if (RightBumper.IsOn)
            {
                //Animate it, by grabing last screen state of drone rotation, scale and position between parent and drone filter part
                Random random = new Random();
                CCFiniteTimeAction scale = new CCScaleTo(1.0f, BaseScale);
                // The right bumper drifts left and down, mirroring the left one.
                CCFiniteTimeAction move = new CCMoveBy(1.0f, new CCPoint(-random.Next(100), -random.Next(100)));
                CCSpawn spawn = new CCSpawn(scale, move);
                RightBumper.RemoveFromParent(true);
                RightBumper.Rotation = RotationAngle;
                RightBumper.Scale = DroneScale;
                RightBumper.Position = this.Position;
                this.Parent.AddChild(RightBumper, 0);
                RightBumper.AddAction(spawn);
                // Because its being animated after timer its time to turn off bumper. Bumper will be added again when drone has recovered.
                RightBumper.IsOn = false;
            }
        }

        /// <summary>
        /// This fucntion is used to add left bumper back to drone
        /// </summary>
        private void AddLeftBumper()
        {
            //If bumper is off is adds it
            if (!LeftBumper.IsOn)
            {
                // Setting IsOn first stops ScheduleBumperMove from moving it again.
                LeftBumper.IsOn = true;
                // Positions, rotation and scale is adjusted for drone bumper turning into drone bumper
                LeftBumper.RemoveFromParent(true);
                // As a child it takes on the drone's transform again, so the values copied at
                // detach are reset to the centre, scale 1 and no rotation.
                LeftBumper.Position = ContentSize.Center;
                LeftBumper.Scale = 1.0f;
                LeftBumper.Rotation = 0.0f;
                AddChild(LeftBumper, 0);
            }
        }
        /// <summary>
        /// This fucntion is used to add right bumper back to drone
        /// </summary>
        private void AddRightBumper()
        {
            //If bumper is off is adds it
            if (!RightBumper.IsOn)
            {
                RightBumper.IsOn = true;
                // Positions, rotation and scale is adjusted for drone bumper turning into drone bumper
                RightBumper.RemoveFromParent(true);
                RightBumper.Position = ContentSize.Center;
                RightBumper.Scale = 1.0f;
                RightBumper.Rotation = 0.0f;
                AddChild(RightBumper, 0);
            }
        }

        /// <summary>
        /// This function checks if drone "is dead" or level is failed
        /// </summary>
        /// <returns></returns>
        public bool IsDead()
        {
            // DroneHit clamps health at 0, so this turns true exactly when health reaches 0.
            return DroneHealth <= 0;
        }
        /// <summary>
        /// This function adds value (can be positive and negative) to drone score and does not let drone score go under zero
        /// </summary>
        /// <param name="awardScore"></param>
        public void IncrementScore(int awardScore)
        {
            DroneScore += awardScore;
            // A negative award can lower the score but never below 0.
            if (DroneScore < 0)
                DroneScore = 0;
        }
        /// <summary>
        /// This function is called to shoot based on damage variable which is also integer, negative numbers lead to friendly fired shots, positive number lead to hostile shots
        /// </summary>
        /// <param name="damage"></param>
        public void Shoot(int damage)
        {
            string image;
            // Only damage 1 uses the green sprite; every other value, including negative ones,
            // uses the red one.
            if (damage == 1)
                image = "greenshot.png";
            else
                image = "redshot.png";
            Shot shoot = new Shot(image, true, damage);
            shoot.Position = this.Position;
            // Shots go on the drone's parent, not the drone, so they keep flying straight when the
            // drone moves.
            this.Parent.AddChild(shoot, 0);
            // Tracked here for removal; the friends read this same list.
            PlayerShotsList.Add(shoot);
        }
        /// <summary>
        /// This function removes shots that are laying behind drone screen boundaries
        /// </summary>
        /// <param name="delta"></param>
        private void ScheduleShotRemoving(float delta)
        {
            // Remove all shots that are outside of boundaries, its optimalised in such way that every second all shots are checked as every frame is too much
            for (int i = PlayerShotsList.Count - 1; i >= 0; i--)
            {
                // The loop runs backwards so RemoveAt does not shift entries still to be checked.
                // Only shots over 100 px past the right edge are removed, and at up to 900 px/s a
                // shot can fly that much further before the next one-second check.
                if ((PlayerShotsList[i].PositionX > Parent.VisibleBoundsWorldspace.MaxX + 100))
                {
                    PlayerShotsList[i].RemoveFromParent(true);
                    // The shot is detached before it is disposed, and it leaves the list last so
                    // the index stays valid.
                    PlayerShotsList[i].Dispose();
                    PlayerShotsList.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// This function is called to stop drone props from rotating giving drone static look
        /// </summary>
        public void StopRotatingProps()
        {
            // This stops every action on the props, not only the spin. They stay still until the
            // next StartAutoTakeOff.
            PropLBSprite.StopAllActions();
            PropLTSprite.StopAllActions();
            PropRBSprite.StopAllActions();
            PropRTSprite.StopAllActions();
        }
        /// <summary>
        /// RESET - This function if called before any new level would begin or would be revisited to reset all drone defaults. It resets visability, score, health, scale, bumpers, etc.
        /// </summary>
        /// <param name="origin"></param>
        public void ResetDrone(CCPoint origin)
        {
            // Scale goes back to BaseScale so the next take-off can grow to DroneScale again.
            this.Scale = BaseScale;
            this.Position = origin;
            DronePositionX = origin.X;
            DronePositionY = origin.Y;
            DroneShadowSprite.Opacity = 0;
            // The shadow is recentred to undo the relative move from take-off.
            DroneShadowSprite.Position = ContentSize.Center;
            StopRotatingProps();
            this.Visible = true;
            DroneScore = 0;
            DroneHealth = 100;
            // Schedules are not touched here, so movement starts again only through
            // StartAutoTakeOff or StartUpdates.
            vx = 0;
            vy = 0;
            // The shared tilt is cleared so the first tick after the reset does not push with an
            // old value.
            GlobalVariables.roll = 0;
            GlobalVariables.pitch = 0;
            DroneControlAutoShooting = true;
            // Bumpers are reattached whether they were on the drone or drifting on the parent.
            LeftBumper.RemoveFromParent(true);
            LeftBumper.IsOn = true;
            LeftBumper.Position = ContentSize.Center;
            LeftBumper.Scale = 1.0f;
            LeftBumper.Rotation = 0.0f;
            AddChild(LeftBumper, 0);
            RightBumper.RemoveFromParent(true);
            RightBumper.IsOn = true;
            RightBumper.Position = ContentSize.Center;
            RightBumper.Scale = 1.0f;
            RightBumper.Rotation = 0.0f;
            AddChild(RightBumper, 0);
        }
        /// <summary>
        /// This function is called when drone is destroyed to Unschedule all functions, turn off front led in case that its on and stop rotating drone props. Because drone is still present on some other layers (per example levelselect)
        /// Basiclaly drone is still active executing functions that player should not see in this layer, so it means its disabled to be used further until its reset again
        /// </summary>
        public void DestroyDrone()
        {
            this.Visible = false;
            StopRotatingProps();
            // UnscheduleAll stops movement, shot removal and every power-up timer. The LED is
            // switched off first in case a pulse was still running.
            DroneControlAutoShooting = false;
            App.BLEMessage.SetFrontLed(0);
            UnscheduleAll();
            // The friends live on the parent, so hiding the drone would not hide them.
            RemoveFriendPowerUp();
        }
        /// <summary>
        /// This function is called to start auto shooting of drone with power up
        /// </summary>
        public void StartAutoShooting()
        {
            // Execute function immediately and unschedule if its already scheduled (if power up is restarted in action for example)
            Unschedule(ScheduleAutoShooting);
            // 40 ticks count down and the tick at 0 still fires, so this gives 41 shots over about
            // 10.25 s.
            AutoShootTimer = 40;
            Schedule(ScheduleAutoShooting, 0.25f);
        }
        /// <summary>
        /// This function executes drone shooting and waiting functions until power up time elapses
        /// </summary>
        /// <param name="delta"></param>
        private void ScheduleAutoShooting(float delta)
        {
            // Shoot
            Shoot(1);
            // If endless mode is in play is also execute front led for pilot awareness
            if (GlobalVariables.EndlessDroneControl)
            {
                // In endless mode the 0.5 s shooting pauses while the power-up fires, and it is
                // restarted when the timer runs out.
                Unschedule(ScheduleDroneControlAutoShooting);
                Schedule(ScheduleFrontLed, 0.1f);
            }

            // Play music for auto shoot
            GlobalVariables.AudioEngine.PlaySystemSound("CannonLight.mp3");
            // Wait for power up timer to elapse
            if (AutoShootTimer > 0)
                AutoShootTimer--;
            else
            {
                // Stop executing function
                Unschedule(ScheduleAutoShooting);
                // If endless mode is in play restart execution of drone control shooting
                if (GlobalVariables.EndlessDroneControl)
                    Schedule(ScheduleDroneControlAutoShooting, 0.5f);
            }
        }

        /// <summary>
        /// This function schedules drone shooting in case of endless mode with phone
        /// </summary>
        /// <param name="delta"></param>
        private void ScheduleDroneControlAutoShooting(float delta)
        {
            // Fire and play music
            Shoot(1);
            GlobalVariables.AudioEngine.PlaySystemSound("CannonLight.mp3");
            // Execute front led that signalizes pilots that drone is shooting
            Schedule(ScheduleFrontLed, 0.1f);
            if (!DroneControlAutoShooting)
                Unschedule(ScheduleAutoShooting);
        }

        /// <summary>
        /// This function schedules front led if drone is performing auto shooting event so phone controller gets feedback that drone is performing action
        /// </summary>
        /// <param name="delta"></param>
        private void ScheduleFrontLed(float delta)
        {
            // Simpl toggle
            if (GlobalVariables.EndlessDroneControl && FrontLedStatus)
            {
                // In endless mode one pulse lasts one interval: the first tick turns the LED on,
                // the next tick 0.1 s later turns it off and stops.
                App.BLEMessage.SetFrontLed(0);
                FrontLedStatus = false;
                Unschedule(ScheduleFrontLed);
            }
            else
            {

                App.BLEMessage.SetFrontLed(1);
                FrontLedStatus = true;
            }
        }
        /// <summary>
        /// This functions starts shield power up for drone, and adds shield sprite to drone
        /// </summary>
        public void StartShield()
        {
            // Unscheduling first makes another pickup restart the countdown from 7.
            Unschedule(ScheduleShield);
            DroneShieldSprite.Visible = true;
            // In case of turtorial where speeching is required
            Speaker.speak(AppResources.ShieldActivated);
            // Seven one-second decrements plus the final tick keep the shield on for about 8 s.
            ShieldTimer = 7;
            ShieldOn = true;
            Schedule(ScheduleShield, 1.0f);
        }
        /// <summary>
        /// This function schedules shield of driuone to perform until its elapsed. After that drone shield sprite is removed
        /// </summary>
        /// <param name="delta"></param>
        private void ScheduleShield(float delta)
        {
            //Wait for one second to decrement shield sprite
            if (ShieldTimer > 0)
                ShieldTimer--;
            else
            {
                // In case of turtorial where speeching is required
                Speaker.speak(AppResources.ShieldDeactivated);
                Unschedule(ScheduleShield);
                // Damage is blocked until exactly this point, when the sprite is hidden as well.
                ShieldOn = false;
                DroneShieldSprite.Visible = false;
            }
        }

        /// <summary>
        /// This function is called to add friend power up to drone. This power up spawns 2 friends
        /// </summary>
        public void AddFriendPowerUp()
        {
            // Unscheduled in case of restart
            Unschedule(ScheduleFriendPowerUp);
            // If friends are present remove them in case of restart of power up
            if (Friend1 != null)
            {
                // Earlier friends are removed first so a restart never leaves extra friends on the
                // parent.
                Friend1.RemoveFromParent(true);
                Friend1 = null;
            }
            // Pass shots List to make it as reference for friends comparison when shooting, so they wont shoot away on their own little island
            Friend1 = new FriendPowerUp(PlayerShotsList);
            Friend1.Position = new CCPoint(this.PositionX - 100, this.PositionY + 100);
            // At z 20 friends draw above shots, which use z 5.
            this.Parent.AddChild(Friend1, 20);
            // If friends are present remove them in case of restart of power up
            if (Friend2 != null)
            {
                Friend2.RemoveFromParent(true);
                Friend2 = null;
            }
            // Pass shots List to make it as reference for friends comparison when shooting, so they wont shoot away on their own little island
            Friend2 = new FriendPowerUp(PlayerShotsList);
            Friend2.Position = new CCPoint(this.PositionX - 100, this.PositionY - 100);
            this.Parent.AddChild(Friend2, 20);
            // Twenty decrements plus the final tick keep the friends for about 21 s.
            FriendTimer = 20;
            Schedule(ScheduleFriendPowerUp, 1.0f);
        }
        /// <summary>
        /// This function schedules timer for power up to be executed. After timer elapse power up is removed
        /// </summary>
        /// <param name="delta"></param>
        private void ScheduleFriendPowerUp(float delta)
        {
            if (FriendTimer > 0)
                FriendTimer--;
            else
            {
                Unschedule(ScheduleFriendPowerUp);
                RemoveFriendPowerUp();
            }
        }
        /// <summary>
        /// This function checks if drone has friends for power up and deletes them
        /// </summary>
        private void RemoveFriendPowerUp()
        {
            if (Friend1 != null)
            {
                Friend1.RemoveFromParent(true);
                // Nulling the field stops SetPosition moving a removed friend and makes repeat
                // calls do nothing.
                Friend1 = null;
            }
            if (Friend2 != null)
            {
                Friend2.RemoveFromParent(true);
                Friend2 = null;
            }
        }

        /// <summary>
        /// This function is called where all power ups are set to default state (canceleing all actions and timers for power ups)
        /// </summary>
        public void RemoveAllPowerUps()
        {
            ShieldTimer = 0;
            FriendTimer = 0;
            AutoShootTimer = 0;
            // ScheduleFriendPowerUp stays scheduled; with FriendTimer at 0, its next tick
            // unschedules itself and finds no friends.
            Unschedule(ScheduleShield);
            Unschedule(ScheduleAutoShooting);
            RemoveFriendPowerUp();
            ShieldOn = false;
            DroneShieldSprite.Visible = false;
            // Both bumpers come back whatever DroneHealth is.
            AddLeftBumper();
            AddRightBumper();
        }
    }
}

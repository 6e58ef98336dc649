/*
 * An enemy sprite whose health, reward, shot odds and glow tint come from eight-entry tables
 * indexed by its DroneTypes value, copied in the constructor. Once added to a parent, it builds
 * its bumpers, shadow, glow and four spinning propellers as children, starts a shooting timer and
 * takes its speed from the parent game. Callers own the two lists it is given: it appends each
 * shot it fires to one, and appends its detached bumpers and finally itself to the other. DroneHit
 * lowers lives and sheds bumpers, IsDead reads the result, and StartDroneFall plays the death
 * sequence.
 */
using System;
using System.Collections.Generic;
using CocosSharp;

namespace WelmeZo
{
    public class EnemyDrone : CCSprite
    {
        private DroneTypes DroneTypeValue;
        private CCColor3B DroneColor;

        private DroneBumper LeftBumper;
        private DroneBumper RightBumper;

        public CCSprite droneShadow;

        private CCSprite PropLTSprite;
        private CCSprite PropRTSprite;
        private CCSprite PropLBSprite;
        private CCSprite PropRBSprite;
        private CCSprite DroneGlowSprite;
        /// <summary>
        /// CurrentLives starts equal to MaxLives and is only lowered; IsDead treats zero or below
        /// as dead.
        /// </summary>
        private int CurrentLives;
        public int MaxLives;

        public List<Shot> DroneShotsList { get; private set; }
        public List<CCSprite> DeadEnemyObjectsList { get; private set; }

		public int DroneReward { get; private set; }

        public bool FormationDrone { get; set; }
                
		public float DroneScale { get; set; } = 0.48f;
		public float BaseScale { get; set; } = 0.4f;
        /// <summary>
        /// Offset factor for the shadow: 10 * 75 / 4 gives 187.5 local units on each axis.
        /// </summary>
        private float ShadowMove = 75f;
        public float DroneRotation { get; set; } = -90;
        /// <summary>
        /// True while ScheduleHorizontalMovement steps PositionY upward, false while it steps
        /// downward.
        /// </summary>
        private bool HorizontalMove = true;
        /// <summary>
        /// Remaining X travel for the distance-limited movement, counted down each tick toward
        /// zero.
        /// </summary>
        private float VerticalDistanceMove;

        private readonly Random RandomGenerator	= new Random();

		/// <summary>
		/// The four tables below and ColorArray are parallel: entry n belongs to the drone type
		/// whose enum value is n, so a value outside 0..7 makes SetDroneParameters throw.
		/// Probabilities are percentages compared against Random.Next(100).
		/// </summary>
		private readonly int[] HealthCharArray	= { 6, 3, 6, 3, 5, 2, 4, 1 };
		private readonly int[] PowerProbArray	= { 85, 50, 25, 80, 10, 60, 40, 100 };
		private readonly int[] ShotProbArray	= { 85, 50, 100, 35, 90, 60, 70, 100 };
		private readonly int[] RewardScoreArray	= { 10, 10, 10, 10, 10, 10, 10, 10 };

		private readonly CCColor3B[] ColorArray = 
        {
            CCColor3B.Red,
            CCColor3B.Magenta,
            CCColor3B.Orange,
            CCColor3B.Yellow,
            new CCColor3B(0, 255, 255),
            CCColor3B.Green,
            CCColor3B.Blue,
            new CCColor3B(128, 0, 128)
        };

        private int DroneShotProbability;
        private int DronePowerProbability;

        public float DroneMoveSpeed { get; set; } = 3f;

        public EnemyDrone(DroneTypes newType, List<Shot> newShotsList, List<CCSprite> newDeadEnemyObjectsList) : base("DroneNoBumper.png")
        {
            // The lists are the caller's own instances, so shots and debris added here are visible
            // to whoever passed them in.
            DroneShotsList = newShotsList; 
            DeadEnemyObjectsList = newDeadEnemyObjectsList;

            SetDroneParameters(newType);
        }

        /// <summary>
        /// Children are built here rather than in the constructor because ContentSize and Parent
        /// are read. The parent must be an EndlessGame, otherwise the cast on the last line yields
        /// null and reading PixelMoveSpeed throws.
        /// </summary>
        protected override void AddedToScene()
        {
            base.AddedToScene();

			Scale = DroneScale;
			Rotation = DroneRotation;

            var textureCenterX = ContentSize.Width / 2f;
            var textureCenterY = ContentSize.Height / 2f;

            LeftBumper = new DroneBumper("LeftBumper.png")
            {
                Position = new CCPoint(textureCenterX, textureCenterY)
            };

            AddChild(LeftBumper);

            RightBumper = new DroneBumper("RightBumper.png")
            {
                Position = new CCPoint(textureCenterX, textureCenterY)
            };

            AddChild(RightBumper);

            droneShadow = new CCSprite("DroneShadow.png")
            {
                Position = new CCPoint(textureCenterX, textureCenterY),
                Opacity = 100
            };
            // Z order -100 draws the shadow beneath the hull texture; the lines below shift it
            // 187.5 units left and up in local space, before the drone's own scale and rotation
            // apply.
            AddChild(droneShadow, -100);
            droneShadow.Scale = 0.6f;
            droneShadow.PositionX -= 10f * ShadowMove / 4f;
            droneShadow.PositionY += 10f * ShadowMove / 4f;

            DroneGlowSprite = new CCSprite("droneglow2.png")
            {
                Position = new CCPoint(textureCenterX, textureCenterY),
                Color = DroneColor
            };
            AddChild(DroneGlowSprite);

            PropLBSprite = new CCSprite("TopProp.png")
            {
                Position = new CCPoint(textureCenterX - 59, textureCenterY - 57.75f)
            };
            // Propellers use z 1 so they draw above the children added without an explicit z
            // order.
            AddChild(PropLBSprite, 1);

            PropLTSprite = new CCSprite("TopProp.png")
            {
                Position = new CCPoint(textureCenterX - 59, textureCenterY + 59.5f)
            };
            AddChild(PropLTSprite, 1);

            PropRBSprite = new CCSprite("TopProp.png")
            {
                Position = new CCPoint(textureCenterX + 58.25f, textureCenterY - 57.75f)
            };
            AddChild(PropRBSprite, 1);

            PropRTSprite = new CCSprite("TopProp.png")
            {
                Position = new CCPoint(textureCenterX + 58.25f, textureCenterY + 58.25f)
            };
            AddChild(PropRTSprite, 1);

            StartRotatingProps();
			// Rolls every 0.75 seconds; ScheduleShooting decides on each roll whether a shot
			// actually appears.
			StartShooting(0.75f);

			// Speed in units per second becomes the parent's PixelMoveSpeed plus 100, replacing
			// the 3f default.
			DroneMoveSpeed = (Parent as EndlessGame).PixelMoveSpeed + 100;
        }

        /// <summary>
        /// Copies one column of the parallel tables into the instance; current and maximum lives
        /// start equal.
        /// </summary>
        private void SetDroneParameters(DroneTypes type)
        {
            DroneTypeValue = type;

            int droneIndex = (int)type;

            CurrentLives = HealthCharArray[droneIndex];
            MaxLives = HealthCharArray[droneIndex];

            DroneReward = RewardScoreArray[droneIndex];

            DroneShotProbability = ShotProbArray[droneIndex];
            DronePowerProbability = PowerProbArray[droneIndex];

            DroneColor = ColorArray[droneIndex];
        }

		/// <summary>
		/// Each CCRotateBy turns a full circle in 0.35 seconds; diagonally opposite props share a
		/// direction, so left-top and right-bottom spin one way and the other pair the reverse.
		/// </summary>
		private void StartRotatingProps()
		{
			var rotateRight = new CCRotateBy(0.35f, 360);
			var rotateLeft  = new CCRotateBy(0.35f, -360);

			PropLBSprite.RepeatForever(rotateLeft);
			PropLTSprite.RepeatForever(rotateRight);
			PropRBSprite.RepeatForever(rotateRight);
			PropRTSprite.RepeatForever(rotateLeft);
		}

        public void StopRotatingProps()
        {
            PropLBSprite.StopAllActions();
            PropLTSprite.StopAllActions();
            PropRBSprite.StopAllActions();
            PropRTSprite.StopAllActions();
        }

        /// <summary>
        /// Bumpers are chosen by the lives before damage is subtracted: a lethal hit strips both, a
        /// non-lethal hit from full health drops the right one, and the left goes once lives are at
        /// or below (MaxLives / 3) * 2 in integer division. Example, MaxLives 6, damage 1: at 6 the
        /// right drops, at 5 nothing changes, at 4 (4 &lt;= 4) the left drops, leaving 3. With
        /// MaxLives 1 the threshold is 0, so only a lethal hit removes the left.
        /// </summary>
        public void DroneHit(int damage)
        {
            if (damage >= CurrentLives)
            {
                RemoveLeftBumper();
                RemoveRightBumper();
            }
            else if (LeftBumper.IsOn && CurrentLives <= (MaxLives / 3) * 2)
            {
                RemoveLeftBumper();
            }
            else if (RightBumper.IsOn)
            {
                RemoveRightBumper();
            }

            CurrentLives -= damage;
        }

        public bool IsDead()
        {
            return CurrentLives <= 0;
        }

        /// <summary>
        /// Sets lives to zero so IsDead reports true, then over one second spins the drone by a
        /// random angle from -360 to 359 degrees, drifts it by -100 to 99 units on each axis and
        /// shrinks it to BaseScale. Shadow and glow are removed and every schedule is cancelled,
        /// which halts shooting and movement; the drone is not removed from its parent here but is
        /// handed to DeadEnemyObjectsList.
        /// </summary>
        public void StartDroneFall()
        {
            CurrentLives = 0;

            GlobalVariables.AudioEngine.PlaySystemSound("Explosion_4.mp3");

            CCFiniteTimeAction rotate = new CCRotateBy(1f, RandomGenerator.Next(-360, 360));
            CCFiniteTimeAction moveTo = new CCMoveBy(1f, new CCPoint(RandomGenerator.Next(-100, 100), RandomGenerator.Next(-100, 100)));
            CCFiniteTimeAction scaleTo = new CCScaleTo(1f, BaseScale);

            CCSpawn spawnActions = new CCSpawn(rotate, moveTo, scaleTo);
            AddAction(spawnActions);

            var explosion = new CCParticleExplosion(Position, CCEmitterMode.Gravity)
            {
                TotalParticles = 50,
                Color = CCColor3B.Yellow,
                AutoRemoveOnFinish = true,
                EndColorVar = new CCColor4F(CCColor4B.Yellow),
                StartColor = new CCColor4F(CCColor4B.Yellow)
            };

            ZOrder = 3;

            droneShadow.RemoveFromParent();
            DroneGlowSprite.RemoveFromParent();

            StopRotatingProps();
            UnscheduleAll();

            DeadEnemyObjectsList.Add(this);
        }

        /// <summary>
        /// Moves the bumper out of the drone into the drone's parent so it can fall away on its
        /// own: its Position becomes the drone's parent-space position, rotation and scale are set
        /// to the drone's defaults, and over one second it shrinks to BaseScale while drifting 0 to
        /// 99 units toward negative X and negative Y. Once IsOn is false, further calls do nothing,
        /// so repeated hits do not add it to the list again.
        /// </summary>
        private void RemoveLeftBumper()
        {
            if (LeftBumper.IsOn)
            {
                CCFiniteTimeAction scaleTo = new CCScaleTo(1f, BaseScale);
                CCFiniteTimeAction moveTo = new CCMoveBy(1f, new CCPoint(-RandomGenerator.Next(100), -RandomGenerator.Next(100)));

                CCSpawn spawnActions = new CCSpawn(scaleTo, moveTo);

                LeftBumper.RemoveFromParent();
                LeftBumper.Rotation = -90;
                LeftBumper.Scale = DroneScale;
                LeftBumper.Position = Position;

                Parent.AddChild(LeftBumper);
                LeftBumper.AddAction(spawnActions);

                LeftBumper.IsOn = false;

                DeadEnemyObjectsList.Add(LeftBumper);
            }
        }

        /// <summary>
        /// Same as RemoveLeftBumper except the drift goes toward positive Y.
        /// </summary>
        private void RemoveRightBumper()
        {
            if (RightBumper.IsOn)
            {
                CCFiniteTimeAction scaleTo = new CCScaleTo(1f, BaseScale);
                CCFiniteTimeAction moveTo = new CCMoveBy(1f, new CCPoint(-RandomGenerator.Next(100), RandomGenerator.Next(100)));

                CCSpawn spawnActions = new CCSpawn(scaleTo, moveTo);

                RightBumper.RemoveFromParent();
                RightBumper.Rotation = -90;
                RightBumper.Scale = DroneScale;
                RightBumper.Position = Position;

                Parent.AddChild(RightBumper);
                RightBumper.AddAction(spawnActions);

                RightBumper.IsOn = false;

                DeadEnemyObjectsList.Add(RightBumper);
            }
        }

        public void StartHorizontalMovement()
        {
            Schedule(ScheduleHorizontalMovement, 0.01f);
        }

        public void StopHorizontalMovement()
        {
            Unschedule(ScheduleHorizontalMovement);
        }

        /// <summary>
        /// Steps PositionY by 2 units per tick regardless of delta and reverses once the drone is
        /// within 75 units of the top or bottom of the parent's visible bounds.
        /// </summary>
        private void ScheduleHorizontalMovement(float delta)
        {
            if (HorizontalMove)
            {
                PositionY += 2;
            }
            else
            {
                PositionY -= 2;
            }

            if (PositionY > Parent.VisibleBoundsWorldspace.MaxY - 75)
            {
                HorizontalMove = !HorizontalMove;
            }

            if (PositionY < Parent.VisibleBoundsWorldspace.MinY + 75)
            {
                HorizontalMove = !HorizontalMove;
            }
        }

        public void StartVerticalMovement()
        {
            Schedule(ScheduleVerticalMovement, 0.01f);
        }

        /// <summary>
        /// Moves toward negative X like the open-ended version but stops after covering the given
        /// distance; StopVerticalMovement does not cancel this variant.
        /// </summary>
        public void StartVerticalMovement(float distance)
        {
            VerticalDistanceMove = distance;
            Schedule(ScheduleVerticalMovementByDistance, 0.01f);
        }

        public void StopVerticalMovement()
        {
            Unschedule(ScheduleVerticalMovement);
        }

        /// <summary>
        /// Scaled by delta, so DroneMoveSpeed is in units per second toward negative X.
        /// </summary>
        private void ScheduleVerticalMovement(float delta)
        {
            PositionX -= DroneMoveSpeed * delta;
        }

        /// <summary>
        /// Example: distance 500 at 200 units per second with 0.01 second ticks moves 2 units a
        /// tick and stops after 250 ticks; the last step can overshoot by less than one step, and a
        /// distance of zero or less stops on the first tick without moving.
        /// </summary>
        private void ScheduleVerticalMovementByDistance(float delta)
        {
            if (VerticalDistanceMove > 0)
            {
                PositionX -= DroneMoveSpeed * delta;
                VerticalDistanceMove -= DroneMoveSpeed * delta;
            }
            else
            {
                Unschedule(ScheduleVerticalMovementByDistance);
            }
        }

        public void StartShooting(float frequency)
        {
            Schedule(ScheduleShooting, frequency);
        }

        private void StopShooting()
        {
            Unschedule(ScheduleShooting);
        }

        /// <summary>
        /// Random.Next(100) yields 0 to 99, so a table value of 85 fires on 85 of 100 rolls and 100
        /// always fires. A second roll against the power table picks the red shot built with 3 or
        /// the green one built with 1. Shots are added to the drone's parent rather than the drone,
        /// so they ignore its rotation and scale and stay in the scene if it is removed.
        /// </summary>
        private void ScheduleShooting(float delta)
		{
            if (RandomGenerator.Next(100) < DroneShotProbability)
            {
                Shot shot;

                if (RandomGenerator.Next(100) < DronePowerProbability)
                {
                    shot = new Shot("redshot.png", false, 3);

                    GlobalVariables.AudioEngine.PlaySystemSound("CannonHeavy.mp3");
                }  
                else
                {
                    shot = new Shot("greenshot.png", false, 1);

                    GlobalVariables.AudioEngine.PlaySystemSound("CannonLight.mp3");
                }

                shot.Position = Position;
                Parent.AddChild(shot);

                DroneShotsList.Add(shot);
			}
		}

        /// <summary>
        /// Drops this drone's references to the caller's lists before base disposal; the lists
        /// themselves are left intact.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            DeadEnemyObjectsList = null;
            DroneShotsList = null;
            base.Dispose(disposing);
        }
    }
}

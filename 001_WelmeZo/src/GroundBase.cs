/*
 * Draws a ground base as a tinted ring sprite with twelve LEDs, whose brightness pulses between
 * 50% and 100% of its type colour, and applies that type's effect to the player drone once it
 * comes within 100 units. The constructor stores the drone and a shared enemy list. AddedToScene
 * builds the sprites, colours them and starts the pulse timer, so BaseScale and the type must be
 * set before the node is added. The game calls ProcessBaseInRange repeatedly, and it acts only
 * while the drone is in range and the base is active.
 */
using System;
using System.Collections.Generic;
using CocosSharp;

namespace WelmeZo
{
	public class GroundBase : CCSprite
	{
		/// <summary>
		/// Filled once in AddedToScene, and recoloured together by ChangeRingColor.
		/// </summary>
		List<CCSprite> CircleLedsSpriteList;
		/// <summary>
		/// Pivot and starting point for placing the LEDs, in the base sprite's local coordinates;
		/// the first LED sits 20 units straight above the pivot.
		/// </summary>
		CCPoint MidLedPosition;
		CCPoint FirstLedPosition;
		/// <summary>
		/// Direction of the pulse: true while brightening towards 100, false while dimming towards
		/// 50.
		/// </summary>
		bool Pulsate;
		int PulsatePercentage = 50;
		public float BaseScale { get; set; }
		float RangeRadius = 100;
		BaseTypes BaseType;
		/// <summary>
		/// The same list instance the caller passed in, so clearing it in the KillAll case also
		/// empties the caller's list.
		/// </summary>
		public List<EnemyDrone> EnemyDronesList { get; private set; }
        PlayerDrone TargetDrone;
		CCSprite BaseSprite;
		bool IsActive;
		/// <summary>
		/// Lets the expanding effect sprite be spawned at most once per base, even for types that
		/// stay active.
		/// </summary>
		bool PowerUpAvaible = true;
		CCColor3B BaseColor;

		public GroundBase(BaseTypes newBaseType, PlayerDrone newDrone, List<EnemyDrone> newEnemyDronesList)
			: base("BaseRange.png")
		{
			BaseType = newBaseType;
			TargetDrone = newDrone;
			CircleLedsSpriteList = new List<CCSprite>();
			MidLedPosition = new CCPoint(63.5f, 58.75f);
			FirstLedPosition = new CCPoint(63.5f, 78.75f);
			EnemyDronesList = newEnemyDronesList;
			IsActive = true;
		}

		protected override void AddedToScene()
		{
			base.AddedToScene();
			// BaseScale is read here, not in the constructor, so it has to be assigned before the
			// base joins the scene.
			Scale = BaseScale * 1.53f;
			BaseSprite = new CCSprite("baseHealth.png");
			BaseSprite.Position = ContentSize.Center;
			AddChild(BaseSprite, int.MinValue);
			float ang = -30;
			for (int i = 0; i < 12; i++)
			{
				CCSprite circleLedSprite = new CCSprite("baseLed.png");
				// Each step turns the first LED position by -30 degrees (converted to radians)
				// around the pivot, so twelve steps place the LEDs evenly around a full circle.
				circleLedSprite.Position = CCPoint.RotateByAngle(FirstLedPosition, MidLedPosition, (float)(i * ang * Math.PI / 180));
				BaseSprite.AddChild(circleLedSprite, 0);
				CircleLedsSpriteList.Add(circleLedSprite);
			}
			SetBaseColor();
			StartPulsate();
		}

		void SetBaseColor()
		{
			// Only these six types have a colour; SetBaseType alone does not recolour, because
			// this runs only from AddedToScene.
			switch (BaseType)
			{
				case BaseTypes.AutoShooting:
					BaseColor = CCColor3B.Orange;
					break;
				case BaseTypes.Friends:
					BaseColor = CCColor3B.Yellow;
					break;
				case BaseTypes.Healer:
					BaseColor = CCColor3B.Green;
					break;
				case BaseTypes.KillAll:
					BaseColor = CCColor3B.Magenta;
					break;
				case BaseTypes.Killer:
					BaseColor = CCColor3B.Red;
					break;
				case BaseTypes.Shield:
					BaseColor = CCColor3B.Blue;
					break;
			}
			ChangeRingColor(BaseColor);
			this.Color = BaseColor;
		}

		public void SetBaseType(BaseTypes newType)
		{
			BaseType = newType;
		}

		public void ChangeRingColor(CCColor3B newColor)
		{
			foreach (CCSprite circleLed in CircleLedsSpriteList)
			{
				circleLed.Color = newColor;
			}
		}

		void StartPulsate()
		{
			// Runs every 0.01 s, so a full swing from 50 to 100 and back takes about 100 ticks,
			// roughly one second.
			Schedule(SchedulePulsate, 0.01f);
		}

		void SchedulePulsate(float delta)
		{
			if (Pulsate)
			{
				if (PulsatePercentage < 100)
				{
					PulsatePercentage++;
				}
				else
				{
					Pulsate = false;
				}
			}
			else
			{
				if (PulsatePercentage > 50)
				{
					PulsatePercentage--;
				}
				else
				{
					Pulsate = true;
				}
			}
			// Integer scaling of each channel, e.g. a channel of 255 at 75% gives 255 * 75 / 100 =
			// 191; the largest product is 25500, so the int arithmetic cannot overflow before the
			// byte cast.
			byte newR = (byte)(BaseColor.R * PulsatePercentage / 100);
			byte newG = (byte)(BaseColor.G * PulsatePercentage / 100);
			byte newB = (byte)(BaseColor.B * PulsatePercentage / 100);
			CCColor3B newColor = new CCColor3B(newR, newG, newB);
			this.Color = newColor;
		}

		public bool IsInRange()
		{
			var distance = CCPoint.Distance(this.Position, TargetDrone.Position);
			// Strict comparison of both Position values, so a drone exactly 100 units away is out
			// of range.
			return distance < RangeRadius;
		}

		public void ProcessBaseInRange()
		{
			if (IsInRange() && IsActive)
			{
				// Fallback sprite, used if BaseType matches none of the cases below.
				CCSprite newBaseSprite = new CCSprite();
				switch (BaseType)
				{
					case BaseTypes.Healer:
						// Healer and Killer never clear IsActive, so they heal or damage by 5 on
						// every call while the drone stays in range.
						TargetDrone.DroneHit(- 5);
						GlobalVariables.AudioEngine.PlaySystemSound("Charged.mp3");
						Speaker.speak(Localization.Resx.AppResources.Repairing);
						newBaseSprite = new CCSprite("images/HDGraphic/BaseEffects/healing.png");
						break;
					case BaseTypes.Killer:
						TargetDrone.DroneHit(5);
						newBaseSprite = new CCSprite("images/HDGraphic/BaseEffects/killing.png");
						break;
					case BaseTypes.AutoShooting:
						TargetDrone.StartAutoShooting();
						Speaker.speak(Localization.Resx.AppResources.AutoshootingEnabled);
						IsActive = false;
						newBaseSprite = new CCSprite("images/HDGraphic/BaseEffects/autoshoot.png");
						break;
					case BaseTypes.Friends:
						TargetDrone.AddFriendPowerUp();
						Speaker.speak(Localization.Resx.AppResources.SquadronReinforcement);
						IsActive = false;
						newBaseSprite = new CCSprite("images/HDGraphic/BaseEffects/reinforcement.png");
						break;
					case BaseTypes.Shield:
						TargetDrone.StartShield();
						IsActive = false;
						newBaseSprite = new CCSprite("images/HDGraphic/BaseEffects/shield.png");
						break;
					case BaseTypes.KillAll:
						// Each enemy is rewarded and sent falling first; the list is cleared only
						// after the loop, because changing it during foreach would throw.
						foreach (EnemyDrone enemyDrone in EnemyDronesList)
						{
							TargetDrone.IncrementScore(enemyDrone.DroneReward);
							enemyDrone.StartDroneFall();
						}
						EnemyDronesList.Clear();
						Speaker.speak(Localization.Resx.AppResources.AllDronesDestroyed);
						IsActive = false;
						newBaseSprite = new CCSprite("images/HDGraphic/BaseEffects/killall.png");
						break;
				}
				// Effect sprite scales to 3 while fading out over 2 s, then removes itself; it is
				// added to Parent, so the base needs a parent by now.
				if (PowerUpAvaible)
				{
					newBaseSprite.Position = this.Position;
					newBaseSprite.Rotation = 90;
					CCScaleTo scale = new CCScaleTo(2, 3);
					CCFadeOut fadeOut = new CCFadeOut(2);
					CCSpawn spawn = new CCSpawn(fadeOut, scale);
					CCSequence seq = new CCSequence(spawn, new CCRemoveSelf());
					Parent.AddChild(newBaseSprite, 1000);
					newBaseSprite.AddAction(seq);
					PowerUpAvaible = false;
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			// Drops the drone reference before disposal; after this, IsInRange would throw on the
			// null drone.
			TargetDrone = null;
			base.Dispose(disposing);
		}
	}
}

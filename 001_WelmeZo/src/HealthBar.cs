/*
 * Shows a drone's health as a horizontal green bar drawn over a red background, under a glow
 * tinted in the current player's colour. Health is tracked as integer points, clamped between 0
 * and MaxHealth. HitChange converts those points into the bar's percentage. The sprites are
 * created only in AddedToScene, so every method that touches the bar, except ChangeHealthBarState,
 * expects the node to be in a scene already. Each change plays a 0.3 s progress animation from the
 * old percentage to the new one.
 */
using System;
using CocosSharp;

namespace WelmeZo
{
    public class HealthBar : CCNode
    {
        CCSprite BackgroundSprite;
        CCSprite RedBackgroundSprite;
        CCProgressTimer DroneLifeProgressTimer;
        CCSprite GlowSprite;
		public float Health
		{
			get
			{
				// Raw bar percentage from 0 to 100, independent of CurrentHealth.
				return DroneLifeProgressTimer.Percentage;
			}
			set
			{
				DroneLifeProgressTimer.Percentage = value;
			}
		}

        public int MaxHealth { get; private set; }
        int currentHealth;
		public int CurrentHealth
		{
			get
			{
				return currentHealth;
			}
			set
			{
				// MaxHealth must already be set for the clamp to work, which is why the
				// constructor assigns it first.
				currentHealth = CCMathHelper.Clamp(value, 0, MaxHealth);
			}
		}

        /// <summary>
        /// Percent per health point, e.g. maxHealth 50 gives 2, so 25 points show as 50%; a
        /// maxHealth of 0 makes it positive infinity.
        /// </summary>
        float HitChange;

        public HealthBar(int maxHealth = 100)
        {
            MaxHealth = maxHealth;
            CurrentHealth = maxHealth;
            HitChange = 100f / MaxHealth;
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();
            AddComponents();
        }

        void AddComponents()
        {
            BackgroundSprite = new CCSprite("images/APKA DATA/HEALTHBAR/healthbar_background.png");
            BackgroundSprite.Position = ContentSize.Center;
            AddChild(BackgroundSprite, 0);

            RedBackgroundSprite = new CCSprite("images/APKA DATA/HEALTHBAR/healthbar_red.png");
            RedBackgroundSprite.Position = ContentSize.Center;
            AddChild(RedBackgroundSprite, 0);

            DroneLifeProgressTimer = new CCProgressTimer("images/APKA DATA/HEALTHBAR/healthbar_green.png");
            DroneLifeProgressTimer.Type = CCProgressTimerType.Bar;
            // Anchoring the midpoint at the left and changing only x makes the green bar shrink
            // from the right edge towards the left.
            DroneLifeProgressTimer.Midpoint = new CCPoint(0, 0);
            DroneLifeProgressTimer.BarChangeRate = new CCPoint(1, 0);
            DroneLifeProgressTimer.Percentage = 100;
            DroneLifeProgressTimer.Position = ContentSize.Center;
            AddChild(DroneLifeProgressTimer, 0);

            GlowSprite = new CCSprite("images/APKA DATA/HEALTHBAR/healthbar_glow");
            GlowSprite.Position = ContentSize.Center;
            GlowSprite.Color = GlobalVariables.CurrentPlayer.GetColor();
            AddChild(GlowSprite, 0);
        }

        public void ChangeHealthBarState(float current, float change)
        {
            if (DroneLifeProgressTimer != null)
            {
                CCFiniteTimeAction changeHealth = new CCProgressFromTo(0.3f, current, current - change);
                DroneLifeProgressTimer.AddAction(changeHealth);
                // The percentage is set to current at once, and the queued action then moves it
                // from current down to current minus change.
                Health = current;
            }
        }

        public void Reset()
        {
            DroneLifeProgressTimer.Percentage = 100;
            Health = 100;
            CurrentHealth = MaxHealth;
            // Adds a 0.3 s action from full to full, which keeps the bar at 100%.
            ChangeHealth(0);
        }

        public void ChangeHealth(int lives = -1)
        {
            // Example with MaxHealth 100 and 40 points: the default -1 animates 40% to 39%; at 0
            // points the clamp holds the value, so it animates 0% to 0%.
            var currentPercentage = CurrentHealth * HitChange;
            CurrentHealth += lives;
            CCFiniteTimeAction changeHealth = new CCProgressFromTo(0.3f, currentPercentage, CurrentHealth * HitChange);
            DroneLifeProgressTimer.AddAction(changeHealth);
        }

        public void SetHealth(int health)
        {
            var previewsHealth = CurrentHealth;
            // The setter clamps the target first, so the animation ends at the clamped value and
            // not at the requested one.
            CurrentHealth = health;
            CCFiniteTimeAction changeHealth = new CCProgressFromTo(0.3f, previewsHealth * HitChange, CurrentHealth * HitChange);
            DroneLifeProgressTimer.AddAction(changeHealth);
        }
    }
}

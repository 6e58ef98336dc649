/*
 * Holds the plain data that describes one battle level: the player's stats, the one real enemy
 * with its movement model, and up to three virtual enemies. Each characteristic class carries only
 * auto-properties with default values, so a generator can create one and override just the numbers
 * it needs. EnemyScreenLayer reads these objects, treats a null virtual-enemy slot as an absent
 * enemy, and sets LevelID to the level number minus one.
 */
namespace WelmeZo
{
    public class ARGameSetup
    {

        public ARPlayerCharacteristic Player;
        /// <summary>
        /// Zero-based: EnemyScreenLayer stores level 1 as 0.
        /// </summary>
        public int LevelID { get; set; }
        public ARRealEnemyCharacteristic RealEnemy { get; set; }
        public MovementModel EnemyMovementModel { get; set; }

        /// <summary>
        /// Each of the three virtual slots may be null, meaning that enemy is not in the level.
        /// </summary>
        public ARVirtualEnemyCharacteristic VirtualEnemy1 { get; set; }

        public ARVirtualEnemyCharacteristic VirtualEnemy2 { get; set; }

        public ARVirtualEnemyCharacteristic VirtualEnemy3 { get; set; }

    }

    public class ARVirtualEnemyCharacteristic
    {
        public string Texture { get; set; } = "rocket3.png";

        public string Model { get; set; } = "Models/1.obj";

        /// <summary>
        /// The enemy card shows this directly as a 0–100 bar percentage, so the default fills half
        /// of the bar.
        /// </summary>
        public int Health { get; set; } = 50;

        /// <summary>
        /// Enemy cards display this as MovementSpeed / 10 * 100 percent, so the default of 2 shows
        /// as 20.
        /// </summary>
        public float MovementSpeed { get; set; } = 2;

        /// <summary>
        /// Also used directly as the weapon bar's percentage on the enemy card, so the default
        /// shows as 10.
        /// </summary>
        public int ShotDamage { get; set; } = 10;

        public int ShotProbability { get; set; } = 10;

        public int ShotCount { get; set; } = 1;

        public float TimeBetweenShot { get; set; } = 0.5f;

        public int MissChance { get; set; } = 20;

        public int HealthToShow { get; set; } = 50;
    }

    public class ARRealEnemyCharacteristic
    {
        public int Health { get; set; } = 100;

        public int LighShotDamage { get; set; } = 10;

        public int LightShotProbability { get; set; } = 20;

        public int HeavyShotDamage { get; set; } = 20;

        public int HeavyShotProbability { get; set; } = 25;

        public int MissChance { get; set; } = 30;

        public int FastShootingProbability { get; set; } = 10;
        public int FastShootingShotCount { get; set; } = 3;
        public float FastShootingTimeBetweenShots { get; set; } = 0.25f;

        public int FastShootingShotDamage { get; set; } = 5;

        public float ShieldDuration { get; set; } = 2;

        public int ShieldProbability { get; set; } = 10;

        public int MovementSpeed { get; set; } = 100;
    }


    public class ARPlayerCharacteristic
    {
        public int Health { get; set; } = 100;

        public int LightShotDamage { get; set; } = 10;

        public int HeavyShotDamage { get; set; } = 20;

        public float ShieldDuration { get; set; } = 1;

        public float ShieldCooldown { get; set; } = 2;

        /// <summary>
        /// Both flags default to false, so heavy shot and shield stay off unless a setup turns them
        /// on.
        /// </summary>
        public bool EnableHeavyShot { get; set; }

        public bool EnableShield { get; set; }
    }


}

/*
 * Supplies the fixed setup for each of ten AR game levels: player stats, real enemy stats, an
 * enemy movement model and up to three virtual enemies drawn from three rocket presets. GetLevel
 * is the only public member and maps a level number to one of the private Level properties. Each
 * getter builds new objects on every read, so a caller can change a returned setup without
 * affecting later calls. The horizontal movement models read GlobalVariables.CurrentPlayer when
 * GetLevel runs, so the current player must be set first.
 */
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;

using CocosSharp;

namespace WelmeZo
{
    /// <summary>
    /// Difficulty rises in steps. The player gains shields from Level 4 and heavy shots from Level
    /// 6, and the real enemy gains shields from Level 4 and fast shooting from Level 6. There are
    /// no virtual enemies in Level 1, one in Levels 2 to 4, two in 5 to 7 and three in 8 to 10,
    /// cycling Rocket1, Rocket2 and Rocket3 within each group.
    /// </summary>
    public static class ARGameLevelGenerator
    {
        /// <summary>
        /// Lightest rocket preset: the lowest Health (20) and ShotDamage (10) but the highest
        /// MovementSpeed (6) of the three. It is used in Levels 2, 5 and 8.
        /// </summary>
        private static ARVirtualEnemyCharacteristic Rocket1
        {
            get
            {
                ARVirtualEnemyCharacteristic characteristic = new ARVirtualEnemyCharacteristic();
                characteristic.Texture = "images/APKA DATA/ENEMIES/rocket1.png";
                // Texture and Model give the image and model file paths for this preset; each
                // preset has its own pair.
                characteristic.Model = "Models/1.obj";
                characteristic.Health = 20;
                characteristic.MovementSpeed = 6;
                characteristic.ShotDamage = 10;
                characteristic.ShotProbability = 20;
                characteristic.ShotCount = 1;
                characteristic.TimeBetweenShot = 0.5f;
                characteristic.MissChance = 30;
                characteristic.HealthToShow = 50;

                return characteristic;
            }
        }

        /// <summary>
        /// Middle rocket preset: Health 30, ShotDamage 12 and MovementSpeed 4, with ShotProbability
        /// 25 and MissChance 25. It is used in Levels 3, 6 and 9.
        /// </summary>
        private static ARVirtualEnemyCharacteristic Rocket2
        {
            get
            {
                ARVirtualEnemyCharacteristic characteristic = new ARVirtualEnemyCharacteristic();
                characteristic.Texture = "images/APKA DATA/ENEMIES/rocket2.png";
                characteristic.Model = "Models/2.obj";
                characteristic.Health = 30;
                characteristic.MovementSpeed = 4f;
                characteristic.ShotDamage = 12;
                characteristic.ShotProbability = 25;
                characteristic.ShotCount = 1;
                characteristic.TimeBetweenShot = 0.5f;
                characteristic.MissChance = 25;
                characteristic.HealthToShow = 50;

                return characteristic;
            }
        }

        /// <summary>
        /// Heaviest rocket preset: Health 40 and ShotDamage 15 with the lowest MovementSpeed, 2. It
        /// is used in Levels 4, 7 and 10. ShotCount, TimeBetweenShot and HealthToShow are the same
        /// in all three presets.
        /// </summary>
        private static ARVirtualEnemyCharacteristic Rocket3
        {
            get
            {
                ARVirtualEnemyCharacteristic characteristic = new ARVirtualEnemyCharacteristic();
                characteristic.Texture = "images/APKA DATA/ENEMIES/rocket3.png";
                characteristic.Model = "Models/4.obj";
                characteristic.Health = 40;
                characteristic.MovementSpeed = 2;
                characteristic.ShotDamage = 15;
                characteristic.ShotProbability = 30;
                characteristic.ShotCount = 1;
                characteristic.TimeBetweenShot = 0.5f;
                characteristic.MissChance = 25;
                characteristic.HealthToShow = 50;

                return characteristic;
            }
        }

        /// <summary>
        /// Opening level, and also what GetLevel returns for any number it does not match. No
        /// virtual enemy slot is set here, so only the real enemy fights.
        /// </summary>
        private static ARGameSetup Level1
        {
            get
            {
                ARGameSetup characteristic = new ARGameSetup();
                
                characteristic.Player = new ARPlayerCharacteristic();
                characteristic.Player.Health = 100;
                characteristic.Player.LightShotDamage = 15;
                // Player shields stay off through Level 3 and heavy shots through Level 5.
                // HeavyShotDamage and the shield timings are filled in regardless.
                characteristic.Player.EnableHeavyShot = false;
                characteristic.Player.HeavyShotDamage = 20;
                characteristic.Player.EnableShield = false;
                characteristic.Player.ShieldCooldown = 2;
                characteristic.Player.ShieldDuration = 1;

                characteristic.RealEnemy = new ARRealEnemyCharacteristic();
                characteristic.RealEnemy.Health = 100;
                characteristic.RealEnemy.LighShotDamage = 10;
                characteristic.RealEnemy.LightShotProbability = 20;
                characteristic.RealEnemy.MissChance = 40;
                // Every special move of the real enemy has probability 0 in this level. The
                // fast-shooting values are set anyway: a count of 2 through Level 5, with damage 5
                // and interval 0.25 in every level.
                characteristic.RealEnemy.HeavyShotProbability = 0;
                characteristic.RealEnemy.ShieldProbability = 0;
                characteristic.RealEnemy.ShieldDuration = 0;
                characteristic.RealEnemy.FastShootingProbability = 0;
                characteristic.RealEnemy.FastShootingShotCount = 2;
                characteristic.RealEnemy.FastShootingShotDamage = 5;
                characteristic.RealEnemy.FastShootingTimeBetweenShots = 0.25f;
                // Speed 0 goes with StationaryMovementModel; on the enemy description card it
                // shows as a full movement bar, (200 - 0) / 2 = 100.
                characteristic.RealEnemy.MovementSpeed = 0;

                characteristic.EnemyMovementModel = new StationaryMovementModel();

                return characteristic;
            }
        }

        /// <summary>
        /// First level with a moving real enemy and a virtual enemy. Player health rises to 110,
        /// while the enemy keeps Level 1's stats apart from its speed.
        /// </summary>
        private static ARGameSetup Level2
        {
            get
            {
                ARGameSetup characteristic = new ARGameSetup();

                characteristic.Player = new ARPlayerCharacteristic();
                characteristic.Player.Health = 110;
                characteristic.Player.LightShotDamage = 15;
                characteristic.Player.EnableHeavyShot = false;
                characteristic.Player.HeavyShotDamage = 20;
                characteristic.Player.EnableShield = false;
                characteristic.Player.ShieldCooldown = 2;
                characteristic.Player.ShieldDuration = 1;

                characteristic.RealEnemy = new ARRealEnemyCharacteristic();
                characteristic.RealEnemy.Health = 100;
                characteristic.RealEnemy.LighShotDamage = 10;
                characteristic.RealEnemy.LightShotProbability = 20;
                characteristic.RealEnemy.MissChance = 40;
                characteristic.RealEnemy.HeavyShotProbability = 0;
                characteristic.RealEnemy.ShieldProbability = 0;
                characteristic.RealEnemy.ShieldDuration = 0;
                characteristic.RealEnemy.FastShootingProbability = 0;
                characteristic.RealEnemy.FastShootingShotCount = 2;
                characteristic.RealEnemy.FastShootingShotDamage = 5;
                characteristic.RealEnemy.FastShootingTimeBetweenShots = 0.25f;
                characteristic.RealEnemy.MovementSpeed = 100;

                // The second argument equals RealEnemy.MovementSpeed here and in each later level.
                // The description card reads only MovementSpeed, so the two values are set
                // separately and both must be changed to keep them equal.
                characteristic.EnemyMovementModel = new HorizontalMovementModel(GlobalVariables.CurrentPlayer, 100);

                characteristic.VirtualEnemy1 = Rocket1;

                return characteristic;
            }
        }

        /// <summary>
        /// Player light shot damage goes to 16. The enemy's health goes to 110, its light shot
        /// damage to 11 and its light shot probability to 25.
        /// </summary>
        private static ARGameSetup Level3
        {
            get
            {
                ARGameSetup characteristic = new ARGameSetup();

                characteristic.Player = new ARPlayerCharacteristic();
                characteristic.Player.Health = 115;
                characteristic.Player.LightShotDamage = 16;
                characteristic.Player.EnableHeavyShot = false;
                characteristic.Player.HeavyShotDamage = 20;
                characteristic.Player.EnableShield = false;
                characteristic.Player.ShieldCooldown = 2;
                characteristic.Player.ShieldDuration = 1;

                characteristic.RealEnemy = new ARRealEnemyCharacteristic();
                characteristic.RealEnemy.Health = 110;
                characteristic.RealEnemy.LighShotDamage = 11;
                characteristic.RealEnemy.LightShotProbability = 25;
                characteristic.RealEnemy.MissChance = 40;
                characteristic.RealEnemy.HeavyShotProbability = 0;
                characteristic.RealEnemy.ShieldProbability = 0;
                characteristic.RealEnemy.ShieldDuration = 0;
                characteristic.RealEnemy.FastShootingProbability = 0;
                characteristic.RealEnemy.FastShootingShotCount = 2;
                characteristic.RealEnemy.FastShootingShotDamage = 5;
                characteristic.RealEnemy.FastShootingTimeBetweenShots = 0.25f;
                // Enemy MovementSpeed drops by 5 per level, from 100 in Level 2 to 75 in Level 7.
                // It stays at 75 in Level 8, then falls to 70 and 65.
                characteristic.RealEnemy.MovementSpeed = 95;

                characteristic.EnemyMovementModel = new HorizontalMovementModel(GlobalVariables.CurrentPlayer, 95);

                characteristic.VirtualEnemy1 = Rocket2;

                return characteristic;
            }
        }

        /// <summary>
        /// Both sides gain shields from this level on: the player's EnableShield becomes true, and
        /// the real enemy gets ShieldProbability 10 with ShieldDuration 1.
        /// </summary>
        private static ARGameSetup Level4
        {
            get
            {
                ARGameSetup characteristic = new ARGameSetup();

                characteristic.Player = new ARPlayerCharacteristic();
                characteristic.Player.Health = 120;
                characteristic.Player.LightShotDamage = 16;
                characteristic.Player.EnableHeavyShot = false;
                characteristic.Player.HeavyShotDamage = 20;
                characteristic.Player.EnableShield = true;
                characteristic.Player.ShieldCooldown = 2;
                characteristic.Player.ShieldDuration = 1;

                characteristic.RealEnemy = new ARRealEnemyCharacteristic();
                characteristic.RealEnemy.Health = 110;
                characteristic.RealEnemy.LighShotDamage = 11;
                characteristic.RealEnemy.LightShotProbability = 25;
                // Enemy MissChance is 40 in Levels 1 to 3, 30 in Levels 4 to 6, 20 in 7 and 8, 15
                // in 9 and 10 in Level 10.
                characteristic.RealEnemy.MissChance = 30;
                characteristic.RealEnemy.HeavyShotProbability = 0;
                characteristic.RealEnemy.ShieldProbability = 10;
                characteristic.RealEnemy.ShieldDuration = 1;
                characteristic.RealEnemy.FastShootingProbability = 0;
                characteristic.RealEnemy.FastShootingShotCount = 2;
                characteristic.RealEnemy.FastShootingShotDamage = 5;
                characteristic.RealEnemy.FastShootingTimeBetweenShots = 0.25f;
                characteristic.RealEnemy.MovementSpeed = 90;

                characteristic.EnemyMovementModel = new HorizontalMovementModel(GlobalVariables.CurrentPlayer, 90);

                characteristic.VirtualEnemy1 = Rocket3;

                return characteristic;
            }
        }

        /// <summary>
        /// First level with two virtual enemies. Each slot reads Rocket1 on its own and so gets a
        /// separate object.
        /// </summary>
        private static ARGameSetup Level5
        {
            get
            {
                ARGameSetup characteristic = new ARGameSetup();

                characteristic.Player = new ARPlayerCharacteristic();
                characteristic.Player.Health = 125;
                characteristic.Player.LightShotDamage = 17;
                characteristic.Player.EnableHeavyShot = false;
                characteristic.Player.HeavyShotDamage = 20;
                characteristic.Player.EnableShield = true;
                characteristic.Player.ShieldCooldown = 2;
                characteristic.Player.ShieldDuration = 1;

                characteristic.RealEnemy = new ARRealEnemyCharacteristic();
                characteristic.RealEnemy.Health = 120;
                characteristic.RealEnemy.LighShotDamage = 15;
                characteristic.RealEnemy.LightShotProbability = 25;
                characteristic.RealEnemy.MissChance = 30;
                characteristic.RealEnemy.HeavyShotProbability = 0;
                characteristic.RealEnemy.ShieldProbability = 12;
                characteristic.RealEnemy.ShieldDuration = 1;
                characteristic.RealEnemy.FastShootingProbability = 0;
                characteristic.RealEnemy.FastShootingShotCount = 2;
                characteristic.RealEnemy.FastShootingShotDamage = 5;
                characteristic.RealEnemy.FastShootingTimeBetweenShots = 0.25f;
                characteristic.RealEnemy.MovementSpeed = 85;

                characteristic.EnemyMovementModel = new HorizontalMovementModel(GlobalVariables.CurrentPlayer, 85);

                characteristic.VirtualEnemy1 = Rocket1;
                characteristic.VirtualEnemy2 = Rocket1;

                return characteristic;
            }
        }

        /// <summary>
        /// Heavy shots unlock for the player, with HeavyShotDamage raised to 25. The real enemy
        /// starts fast shooting with probability 10: three shots of damage 5 with a time between
        /// shots of 0.25.
        /// </summary>
        private static ARGameSetup Level6
        {
            get
            {
                ARGameSetup characteristic = new ARGameSetup();

                characteristic.Player = new ARPlayerCharacteristic();
                // Player Health is 100 here, below Level 5's 125, so the player card's shield bar
                // shows 50 instead of 62.5.
                characteristic.Player.Health = 100;
                characteristic.Player.LightShotDamage = 17;
                characteristic.Player.EnableHeavyShot = true;
                characteristic.Player.HeavyShotDamage = 25;
                characteristic.Player.EnableShield = true;
                characteristic.Player.ShieldCooldown = 2;
                characteristic.Player.ShieldDuration = 1;

                characteristic.RealEnemy = new ARRealEnemyCharacteristic();
                characteristic.RealEnemy.Health = 130;
                characteristic.RealEnemy.LighShotDamage = 12;
                characteristic.RealEnemy.LightShotProbability = 30;
                characteristic.RealEnemy.MissChance = 30;
                characteristic.RealEnemy.HeavyShotProbability = 0;
                characteristic.RealEnemy.ShieldProbability = 14;
                characteristic.RealEnemy.ShieldDuration = 1;
                characteristic.RealEnemy.FastShootingProbability = 10;
                characteristic.RealEnemy.FastShootingShotCount = 3;
                characteristic.RealEnemy.FastShootingShotDamage = 5;
                characteristic.RealEnemy.FastShootingTimeBetweenShots = 0.25f;
                characteristic.RealEnemy.MovementSpeed = 80;

                characteristic.EnemyMovementModel = new HorizontalMovementModel(GlobalVariables.CurrentPlayer, 80);

                characteristic.VirtualEnemy1 = Rocket2;
                characteristic.VirtualEnemy2 = Rocket2;

                return characteristic;
            }
        }

        /// <summary>
        /// Same structure as Level 6, with higher player health (135) and light shot damage (18).
        /// The enemy has MissChance 20, ShieldProbability 16 and FastShootingProbability 13, and is
        /// joined by two Rocket3 enemies.
        /// </summary>
        private static ARGameSetup Level7
        {
            get
            {
                ARGameSetup characteristic = new ARGameSetup();

                characteristic.Player = new ARPlayerCharacteristic();
                characteristic.Player.Health = 135;
                characteristic.Player.LightShotDamage = 18;
                characteristic.Player.EnableHeavyShot = true;
                characteristic.Player.HeavyShotDamage = 25;
                characteristic.Player.EnableShield = true;
                characteristic.Player.ShieldCooldown = 2;
                characteristic.Player.ShieldDuration = 1;

                characteristic.RealEnemy = new ARRealEnemyCharacteristic();
                characteristic.RealEnemy.Health = 130;
                characteristic.RealEnemy.LighShotDamage = 13;
                characteristic.RealEnemy.LightShotProbability = 30;
                characteristic.RealEnemy.MissChance = 20;
                characteristic.RealEnemy.HeavyShotProbability = 0;
                characteristic.RealEnemy.ShieldProbability = 16;
                characteristic.RealEnemy.ShieldDuration = 1;
                characteristic.RealEnemy.FastShootingProbability = 13;
                characteristic.RealEnemy.FastShootingShotCount = 3;
                characteristic.RealEnemy.FastShootingShotDamage = 5;
                characteristic.RealEnemy.FastShootingTimeBetweenShots = 0.25f;
                characteristic.RealEnemy.MovementSpeed = 75;

                characteristic.EnemyMovementModel = new HorizontalMovementModel(GlobalVariables.CurrentPlayer, 75);

                characteristic.VirtualEnemy1 = Rocket3;
                characteristic.VirtualEnemy2 = Rocket3;

                return characteristic;
            }
        }

        /// <summary>
        /// First level that fills all three virtual enemy slots, each with its own Rocket1 object.
        /// </summary>
        private static ARGameSetup Level8
        {
            get
            {
                ARGameSetup characteristic = new ARGameSetup();

                characteristic.Player = new ARPlayerCharacteristic();
                characteristic.Player.Health = 140;
                characteristic.Player.LightShotDamage = 18;
                characteristic.Player.EnableHeavyShot = true;
                characteristic.Player.HeavyShotDamage = 25;
                characteristic.Player.EnableShield = true;
                characteristic.Player.ShieldCooldown = 2;
                characteristic.Player.ShieldDuration = 1;

                characteristic.RealEnemy = new ARRealEnemyCharacteristic();
                characteristic.RealEnemy.Health = 140;
                characteristic.RealEnemy.LighShotDamage = 13;
                characteristic.RealEnemy.LightShotProbability = 35;
                characteristic.RealEnemy.MissChance = 20;
                characteristic.RealEnemy.HeavyShotProbability = 0;
                // Enemy ShieldProbability rises from 10 in Level 4 through 12, 14, 16 and 18 to 19
                // and then 20. FastShootingProbability rises from 10 in Level 6 through 13, 15 and
                // 18 to 20.
                characteristic.RealEnemy.ShieldProbability = 18;
                characteristic.RealEnemy.ShieldDuration = 1;
                characteristic.RealEnemy.FastShootingProbability = 15;
                characteristic.RealEnemy.FastShootingShotCount = 3;
                characteristic.RealEnemy.FastShootingShotDamage = 5;
                characteristic.RealEnemy.FastShootingTimeBetweenShots = 0.25f;
                characteristic.RealEnemy.MovementSpeed = 75;

                characteristic.EnemyMovementModel = new HorizontalMovementModel(GlobalVariables.CurrentPlayer, 75);

                characteristic.VirtualEnemy1 = Rocket1;
                characteristic.VirtualEnemy2 = Rocket1;
                characteristic.VirtualEnemy3 = Rocket1;

                return characteristic;
            }
        }

        /// <summary>
        /// Player light shot damage reaches 20 and enemy health reaches 150, with three Rocket2
        /// enemies.
        /// </summary>
        private static ARGameSetup Level9
        {
            get
            {
                ARGameSetup characteristic = new ARGameSetup();

                characteristic.Player = new ARPlayerCharacteristic();
                characteristic.Player.Health = 145;
                characteristic.Player.LightShotDamage = 20;
                characteristic.Player.EnableHeavyShot = true;
                characteristic.Player.HeavyShotDamage = 25;
                characteristic.Player.EnableShield = true;
                characteristic.Player.ShieldCooldown = 2;
                characteristic.Player.ShieldDuration = 1;

                characteristic.RealEnemy = new ARRealEnemyCharacteristic();
                characteristic.RealEnemy.Health = 150;
                characteristic.RealEnemy.LighShotDamage = 14;
                characteristic.RealEnemy.LightShotProbability = 35;
                characteristic.RealEnemy.MissChance = 15;
                characteristic.RealEnemy.HeavyShotProbability = 0;
                characteristic.RealEnemy.ShieldProbability = 19;
                characteristic.RealEnemy.ShieldDuration = 1;
                characteristic.RealEnemy.FastShootingProbability = 18;
                characteristic.RealEnemy.FastShootingShotCount = 3;
                characteristic.RealEnemy.FastShootingShotDamage = 5;
                characteristic.RealEnemy.FastShootingTimeBetweenShots = 0.25f;
                characteristic.RealEnemy.MovementSpeed = 70;

                characteristic.EnemyMovementModel = new HorizontalMovementModel(GlobalVariables.CurrentPlayer, 70);

                characteristic.VirtualEnemy1 = Rocket2;
                characteristic.VirtualEnemy2 = Rocket2;
                characteristic.VirtualEnemy3 = Rocket2;

                return characteristic;
            }
        }

        /// <summary>
        /// Final level: light shot probability 40, MissChance 10, shield and fast-shooting
        /// probabilities 20, and three Rocket3 enemies. HeavyShotProbability is 0 here, as in every
        /// level.
        /// </summary>
        private static ARGameSetup Level10
        {
            get
            {
                ARGameSetup characteristic = new ARGameSetup();

                characteristic.Player = new ARPlayerCharacteristic();
                // Player Health 150 gives the player card a shield bar of 150 / 2 = 75.
                characteristic.Player.Health = 150;
                characteristic.Player.LightShotDamage = 20;
                characteristic.Player.EnableHeavyShot = true;
                characteristic.Player.HeavyShotDamage = 20;
                characteristic.Player.EnableShield = true;
                characteristic.Player.ShieldCooldown = 2;
                characteristic.Player.ShieldDuration = 1;

                characteristic.RealEnemy = new ARRealEnemyCharacteristic();
                characteristic.RealEnemy.Health = 150;
                characteristic.RealEnemy.LighShotDamage = 15;
                characteristic.RealEnemy.LightShotProbability = 40;
                characteristic.RealEnemy.MissChance = 10;
                characteristic.RealEnemy.HeavyShotProbability = 0;
                characteristic.RealEnemy.ShieldProbability = 20;
                characteristic.RealEnemy.ShieldDuration = 1;
                characteristic.RealEnemy.FastShootingProbability = 20;
                characteristic.RealEnemy.FastShootingShotCount = 3;
                characteristic.RealEnemy.FastShootingShotDamage = 5;
                characteristic.RealEnemy.FastShootingTimeBetweenShots = 0.25f;
                characteristic.RealEnemy.MovementSpeed = 65;

                characteristic.EnemyMovementModel = new HorizontalMovementModel(GlobalVariables.CurrentPlayer, 65);

                characteristic.VirtualEnemy1 = Rocket3;
                characteristic.VirtualEnemy2 = Rocket3;
                characteristic.VirtualEnemy3 = Rocket3;

                return characteristic;
            }
        }

        /// <summary>
        /// Returns a freshly built setup for levels 1 to 10; for example, GetLevel(3) builds Level3
        /// with one Rocket2 enemy and a movement speed of 95.
        /// </summary>
        public static ARGameSetup GetLevel(int level)
        {
            switch (level)
            {
                case 1:
                    return Level1;
                case 2:
                    return Level2;
                case 3:
                    return Level3;
                case 4:
                    return Level4;
                case 5:
                    return Level5;
                case 6:
                    return Level6;
                case 7:
                    return Level7;
                case 8:
                    return Level8;
                case 9:
                    return Level9;
                case 10:
                    return Level10;
                // Any other number, such as 0, a negative value or 11, falls back to Level 1
                // rather than throwing.
                default:
                    return Level1;
            }
        }
    }
}

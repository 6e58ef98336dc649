/*
 * Holds the tunable settings for one level of a base-conquer game mode and offers ten preset
 * levels. Each LevelN static property builds a new instance on every read, starting from the
 * property initializers and then overwriting most of them. A caller may therefore change the
 * returned object without affecting later reads. LevelID is zero-based and RealLevelID adds one to
 * it. The presets never set the player cooldowns or PlayerLivesCount, so every level keeps 0.5,
 * 5.0 and 50.
 */
namespace WelmeZo
{
    public class BaseConquerGameInfo
    {
        public int LevelID { get; set; }

        /// <summary>
        /// Always LevelID + 1, so Level1 (LevelID 0) reports 1 and Level10 (LevelID 9) reports 10;
        /// it has no setter and changes only through LevelID.
        /// </summary>
        public int RealLevelID
        {
            get
            {
                return LevelID + 1;
            }
        }

        /// <summary>
        /// Applies only to instances built directly; every preset overrides it, from 100 in Level1
        /// rising by 10 per level to 190 in Level10.
        /// </summary>
        public int Reward { get; set; } = 10;


        /// <summary>
        /// Defaults to false; only the presets Level8, Level9 and Level10 set it to true.
        /// </summary>
        public bool DisableHeavyShot { get; set; }


        /// <summary>
        /// Defaults to true, but Level1 to Level5 set it to false and Level6 to Level10 set it to
        /// true.
        /// </summary>
        public bool BaseLockDetection { get; set; } = true;


        public float PlayerLightShotCooldown { get; set; } = 0.5f;
        public float PlayerHeavyShotCooldown { get; set; } = 5.0f;
        public byte PlayerLightShotDamage { get; set; } = 0;
        /// <summary>
        /// Defaults to 1, while all ten presets set 2; PlayerLightShotDamage is 0 in every preset.
        /// </summary>
        public byte PlayerHeavyShotDamage { get; set; } = 1;
        /// <summary>
        /// A byte, so the value is limited to 0 to 255; no preset changes the default of 50.
        /// </summary>
        public byte PlayerLivesCount { get; set; } = 50;


        /// <summary>
        /// Both probabilities are plain ints with no range check here; across the presets they stay
        /// between 0 and 50.
        /// </summary>
        public int BaseShootingProbabilty { get; set; } = 20;
        public int BaseHeavyShotProbability { get; set; } = 30;

        /// <summary>
        /// Every preset overrides the Rotate default: None while BaseHeavyShotProbability is 0
        /// (Level1 to Level4), then MachineGun from Level5 on.
        /// </summary>
        public PlayerDebuf BaseHeavyShotSpecialEffect { get; set; } = PlayerDebuf.Rotate;

        /// <summary>
        /// These defaults of 1 and 2 match Level1; later presets raise them to as much as 3 and 8.
        /// </summary>
        public byte BaseLightShotDamage { get; set; } = 1;
        public byte BaseHeavyShotDamage { get; set; } = 2;


        /// <summary>
        /// Presets use None for Level1 and Level2 and Kick from Level3 on, so the MachineGun
        /// default applies only to instances built directly.
        /// </summary>
        public PlayerDebuf BaseLightShotSpecialEffect { get; set; } = PlayerDebuf.MachineGun;


        /// <summary>
        /// Easiest preset: base heavy shots have probability 0 and neither shot carries a special
        /// effect, and base light shots deal 1.
        /// </summary>
        public static BaseConquerGameInfo Level1
        {
            get
            {
                BaseConquerGameInfo info = new BaseConquerGameInfo();
                info.LevelID = 0;
                info.Reward = 100;

                info.DisableHeavyShot = false;

                info.BaseLockDetection = false;


                info.PlayerLightShotDamage = 0;
                info.PlayerHeavyShotDamage = 2;

                info.BaseShootingProbabilty = 20;
                info.BaseHeavyShotProbability = 0;

                info.BaseHeavyShotSpecialEffect = PlayerDebuf.None;

                info.BaseLightShotDamage = 1;
                info.BaseHeavyShotDamage = 2;

                info.BaseLightShotSpecialEffect = PlayerDebuf.None;

                return info;
            }
        }
        /// <summary>
        /// Same as Level1 except for Reward 110 and base light damage 2.
        /// </summary>
        public static BaseConquerGameInfo Level2
        {
            get
            {
                BaseConquerGameInfo info = new BaseConquerGameInfo();
                info.LevelID = 1;
                info.Reward = 110;

                info.DisableHeavyShot = false;

                info.BaseLockDetection = false;


                info.PlayerLightShotDamage = 0;
                info.PlayerHeavyShotDamage = 2;

                info.BaseShootingProbabilty = 20;
                info.BaseHeavyShotProbability = 0;

                info.BaseHeavyShotSpecialEffect = PlayerDebuf.None;

                info.BaseLightShotDamage = 2;
                info.BaseHeavyShotDamage = 2;

                info.BaseLightShotSpecialEffect = PlayerDebuf.None;

                return info;
            }
        }

        /// <summary>
        /// Base light damage rises to 3 and light shots now carry Kick, while heavy shots still
        /// have probability 0.
        /// </summary>
        public static BaseConquerGameInfo Level3
        {
            get
            {
                BaseConquerGameInfo info = new BaseConquerGameInfo();
                info.LevelID = 2;
                info.Reward = 120;

                info.DisableHeavyShot = false;

                info.BaseLockDetection = false;


                info.PlayerLightShotDamage = 0;
                info.PlayerHeavyShotDamage = 2;

                info.BaseShootingProbabilty = 20;
                info.BaseHeavyShotProbability = 0;

                info.BaseHeavyShotSpecialEffect = PlayerDebuf.None;

                info.BaseLightShotDamage = 3;
                info.BaseHeavyShotDamage = 2;

                info.BaseLightShotSpecialEffect = PlayerDebuf.Kick;

                return info;
            }
        }

        /// <summary>
        /// Differs from Level3 only in Reward 130 and BaseShootingProbabilty 25.
        /// </summary>
        public static BaseConquerGameInfo Level4
        {
            get
            {
                BaseConquerGameInfo info = new BaseConquerGameInfo();
                info.LevelID = 3;
                info.Reward = 130;

                info.DisableHeavyShot = false;

                info.BaseLockDetection = false;


                info.PlayerLightShotDamage = 0;
                info.PlayerHeavyShotDamage = 2;

                info.BaseShootingProbabilty = 25;
                info.BaseHeavyShotProbability = 0;

                info.BaseHeavyShotSpecialEffect = PlayerDebuf.None;

                info.BaseLightShotDamage = 3;
                info.BaseHeavyShotDamage = 2;

                info.BaseLightShotSpecialEffect = PlayerDebuf.Kick;

                return info;
            }
        }

        /// <summary>
        /// First preset with base heavy shots enabled: probability 20, damage 4 and the MachineGun
        /// effect.
        /// </summary>
        public static BaseConquerGameInfo Level5
        {
            get
            {
                BaseConquerGameInfo info = new BaseConquerGameInfo();
                info.LevelID = 4;
                info.Reward = 140;

                info.DisableHeavyShot = false;

                info.BaseLockDetection = false;


                info.PlayerLightShotDamage = 0;
                info.PlayerHeavyShotDamage = 2;

                info.BaseShootingProbabilty = 25;
                info.BaseHeavyShotProbability = 20;

                info.BaseHeavyShotSpecialEffect = PlayerDebuf.MachineGun;

                info.BaseLightShotDamage = 3;
                info.BaseHeavyShotDamage = 4;

                info.BaseLightShotSpecialEffect = PlayerDebuf.Kick;

                return info;
            }
        }

        /// <summary>
        /// Sets BaseLockDetection to true and raises shooting probability to 30 and heavy
        /// probability to 25.
        /// </summary>
        public static BaseConquerGameInfo Level6
        {
            get
            {
                BaseConquerGameInfo info = new BaseConquerGameInfo();
                info.LevelID = 5;
                info.Reward = 150;

                info.DisableHeavyShot = false;

                info.BaseLockDetection = true;


                info.PlayerLightShotDamage = 0;
                info.PlayerHeavyShotDamage = 2;

                info.BaseShootingProbabilty = 30;
                info.BaseHeavyShotProbability = 25;

                info.BaseHeavyShotSpecialEffect = PlayerDebuf.MachineGun;

                info.BaseLightShotDamage = 3;
                info.BaseHeavyShotDamage = 4;

                info.BaseLightShotSpecialEffect = PlayerDebuf.Kick;

                return info;
            }
        }

        /// <summary>
        /// Heavy probability 30 and base heavy damage 5; apart from Reward it is otherwise like
        /// Level6.
        /// </summary>
        public static BaseConquerGameInfo Level7
        {
            get
            {
                BaseConquerGameInfo info = new BaseConquerGameInfo();
                info.LevelID = 6;
                info.Reward = 160;

                info.DisableHeavyShot = false;

                info.BaseLockDetection = true;


                info.PlayerLightShotDamage = 0;
                info.PlayerHeavyShotDamage = 2;

                info.BaseShootingProbabilty = 30;
                info.BaseHeavyShotProbability = 30;

                info.BaseHeavyShotSpecialEffect = PlayerDebuf.MachineGun;

                info.BaseLightShotDamage = 3;
                info.BaseHeavyShotDamage = 5;

                info.BaseLightShotSpecialEffect = PlayerDebuf.Kick;

                return info;
            }
        }

        /// <summary>
        /// First preset with DisableHeavyShot true, which Level9 and Level10 keep; heavy
        /// probability is 35 and heavy damage 6.
        /// </summary>
        public static BaseConquerGameInfo Level8
        {
            get
            {
                BaseConquerGameInfo info = new BaseConquerGameInfo();
                info.LevelID = 7;
                info.Reward = 170;

                info.DisableHeavyShot = true;

                info.BaseLockDetection = true;


                info.PlayerLightShotDamage = 0;
                info.PlayerHeavyShotDamage = 2;

                info.BaseShootingProbabilty = 30;
                info.BaseHeavyShotProbability = 35;

                info.BaseHeavyShotSpecialEffect = PlayerDebuf.MachineGun;

                info.BaseLightShotDamage = 3;
                info.BaseHeavyShotDamage = 6;

                info.BaseLightShotSpecialEffect = PlayerDebuf.Kick;

                return info;
            }
        }

        /// <summary>
        /// Shooting probability 35, heavy probability 40 and heavy damage 7.
        /// </summary>
        public static BaseConquerGameInfo Level9
        {
            get
            {
                BaseConquerGameInfo info = new BaseConquerGameInfo();
                info.LevelID = 8;
                info.Reward = 180;

                info.DisableHeavyShot = true;

                info.BaseLockDetection = true;


                info.PlayerLightShotDamage = 0;
                info.PlayerHeavyShotDamage = 2;

                info.BaseShootingProbabilty = 35;
                info.BaseHeavyShotProbability = 40;

                info.BaseHeavyShotSpecialEffect = PlayerDebuf.MachineGun;

                info.BaseLightShotDamage = 3;
                info.BaseHeavyShotDamage = 7;

                info.BaseLightShotSpecialEffect = PlayerDebuf.Kick;

                return info;
            }

        }

        /// <summary>
        /// Hardest preset: heavy probability 50 and base heavy damage 8, with Reward 190.
        /// </summary>
        public static BaseConquerGameInfo Level10
        {
            get
            {
                BaseConquerGameInfo info = new BaseConquerGameInfo();
                info.LevelID = 9;
                info.Reward = 190;

                info.DisableHeavyShot = true;

                info.BaseLockDetection = true;


                info.PlayerLightShotDamage = 0;
                info.PlayerHeavyShotDamage = 2;

                info.BaseShootingProbabilty = 35;
                info.BaseHeavyShotProbability = 50;

                info.BaseHeavyShotSpecialEffect = PlayerDebuf.MachineGun;

                info.BaseLightShotDamage = 3;
                info.BaseHeavyShotDamage = 8;

                info.BaseLightShotSpecialEffect = PlayerDebuf.Kick;

                return info;
            }

        }
    }
}

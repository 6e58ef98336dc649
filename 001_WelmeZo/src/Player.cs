using System;
using System.Linq;
using CocosSharp;
using WelmeZo.Localization;

namespace WelmeZo
{
    [Serializable]
    public class Player
    {
        public bool RedBumpers;
        public PhantoreaScoreDatabase PhantoneraScoreDatabase;

        /// <summary>
        /// Left out of serialization, so a loaded player starts with 0 here, not the value it had
        /// when saved.
        /// </summary>
        [NonSerialized]
        public int CalibrationSamplesTillEnough;

        #region Constructors

        /// <summary>
        /// Default constructor of the player class.
        /// It initializes the player with a name of a new player and the initial avatar.
        /// NEcessary for the good serialization of a player object.
        /// </summary>
        public Player()
        {
            Name = "New Player";
            Avatar = "images/Log/avatar22";

            Rank = "";

            Drone = "";

            // SetColor also replaces DroneDevice.Effect and, when a control screen exists,
            // refreshes its color, so every new Player has those side effects too.
            SetColor(CCColor3B.DarkGray);
            Easymode = false;
            BackgroundMusic = true;
            EffectMusic = true;
            Autoaltitude = true;
            WasLast = false;
        }
        #endregion

        #region Player properties

        /// <summary>
        /// Check how whether player has accepted teh privacy policy
        /// </summary>
        public bool PrivacyAccepted { get; set; }

        /// <summary>
        /// Color components
        /// </summary>
        public int PColorR { get; set; }
        public int PColorG { get; set; }
        /// <summary>
        /// PcolorB keeps its lowercase c as it stands; member names are what gets stored, so
        /// renaming it to match PColorR and PColorG would change the saved form.
        /// </summary>
        public int PcolorB { get; set; }

        /// <summary>
        /// Avatar path, from witch player will get it's image.
        /// </summary>
        public string Avatar { get; set; }

        /// <summary>
        /// Selected drone name.
        /// </summary>
        public string Drone { get; set; }

        /// <summary>
        /// Name of the player.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Do player plays in easymode, or not.
        /// All controll buttons will appear in easymode
        /// </summary>
        public bool Easymode { get; set; }

        /// <summary>
        /// Are background music turend on or off
        /// </summary>
        public bool BackgroundMusic { get; set; }

        /// <summary>
        /// Are effect music turned on or of
        /// </summary>
        public bool EffectMusic { get; set; }

        /// <summary>
        /// Is player using manual or automatic altitude control to fly.
        /// </summary>
        public bool Autoaltitude { get; set; }

        /// <summary>
        /// Was this player last played in the last game?
        /// </summary>
        public bool WasLast { get; set; }

        /// <summary>
        /// Player ranks.
        /// </summary>
        public string Rank { get; set; }

        /// <summary>
        /// Player current Score.
        /// </summary>
        public int ARScore { get; set; }


        /// <summary>
        /// Tell, if player finished the whole Academy 
        /// </summary>
        public Boolean AcademyCompleted
        {
            get
            {
                // Only the last level of PlayerLevels is checked: the Academy counts as completed
                // once that level's LevelScore is above zero, whatever the earlier levels hold.
                return PlayerLevels.Levels[PlayerLevels.Levels.Count - 1].LevelScore > 0;
            }
        }


        /// <summary>
        /// Countdown timer for the first test scene (hover test)
        /// </summary>
        public float Test1 { get; set; }

        /// <summary>
        /// Countdown timer for the Second test scene (rotation test)
        /// </summary>
        public float Test2 { get; set; }

        /// <summary>
        /// Tell, if debug drawing should be enabled.
        /// </summary>
        public bool EnableDebugDraw { get; set; }

        /// <summary>
        /// Check whether dev password is set
        /// </summary>
        public bool DevPasswordSet { get; set; }
        #endregion

        #region New fields to be implemented
        /// <summary>
        /// Tells whether the player unlocked ShareControl.
        /// </summary>
        public bool ShareControlUnlocked { get; set; }


        /// <summary>
        /// Tells whether the player unlocked HoverMode.
        /// </summary>
        public bool HoverModeUnlocked { get; set; }


        /// <summary>
        /// Tells whether the player has already seen the first manual about AR challenge
        /// </summary>
        public bool ARManualFirstTime { get; set; }

        /// <summary>
        /// Tells whether the player has already seen the first manual about Multiplayer battle
        /// </summary>
        public bool MultiplayerBattleManualFirstTime { get; set; }

        /// <summary>
        /// Tells whether the player has already seen the first manual about Multiplayer race
        /// </summary>
        public bool MultiplayerRaceManualFirstTime { get; set; }


        // Has user already seen the manual?
        public bool IntroLayerManualFirstTime { get; set; }

        /// <summary>
        /// Has user already seen the manual for yaw calibration
        /// </summary>
        public bool YawCalibrationFirstTime { get; set; }

        /// <summary>
        /// Has user already seen the manual for Base-conquering
        /// </summary>
        public bool BaseConquerFirstTime { get; set; }

        #endregion New fields to be implemented

        #region New settings in control screen

        /// <summary>
        /// Current player setting of easy mode
        /// </summary>
        public PlayerControlSettings CurrentPlayerSettings { get; set; } = PlayerControlSettings.Easy;

        /// <summary>
        /// Ratio of bluetooth sending control signals
        /// </summary>
        protected int LastUpdate = 3;

        /// <summary>
        /// User control sensitivity to tilting
        /// </summary>
        public float TiltSensitivity { get; set; } = 1.0f;

        /// <summary>
        /// Maximal value drone can tilt in easy mode
        /// </summary>
        public int MaximalTilt { get; set; } = 40;

        /// <summary>
        /// Maximal value of throttle in easy mode
        /// </summary>
        public int MaximalThrottle { get; set; } = 180;

        /// <summary>
        /// Minimal throttle needed to start gradually accelerating
        /// </summary>
        public int MinimalStartThrottle { get; set; } = 60;

        /// <summary>
        /// Will the drone start in HeadFree mode or not
        /// </summary>
        public bool HeadfreeMode { get; set; } = true;

        /// <summary>
        /// Is crash detection enabled in easy mode
        /// </summary>
        public bool CrashDetection { get; set; } = true;

        /// <summary>
        /// User control sensitivity to tilting
        /// </summary>
        public float AdvancedTiltSensitivity { get; set; } = 1.0f;

        /// <summary>
        /// Maximal value drone can tilt in advanced mode
        /// </summary>
        public int AdvancedMaximalTilt { get; set; } = 40;

        /// <summary>
        /// Maximal value of throttle in advanced mode
        /// </summary>
        public int AdvancedMaximalThrottle { get; set; } = 180;

        /// <summary>
        /// Is crash detection enabled in advanced mode
        /// </summary>
        public bool AdvancedCrashDetection { get; set; } = true;
        #endregion New settings

        #region Player Levels

        /// <summary>
        /// Determines current level of player, his array of levels.
        /// It uses it to load new Levels.
        /// </summary>
        public SinglePlayerLevels PlayerLevels { get; set; } = new SinglePlayerLevels(LevelType.Academy);

        /// <summary>
        /// Levels for augmented reality mini game
        /// </summary>
        public SinglePlayerLevels ARLevels { get; set; } = new SinglePlayerLevels(LevelType.AR);

        /// <summary>
        /// Levels for base conquering mini game
        /// </summary>
        public SinglePlayerLevels BaseConquerLevels { get; set; } = new SinglePlayerLevels(LevelType.FightBase);
        #endregion

        #region Mission system

        /// <summary>
        /// PlayerMissionSystem containing all tricks availible for user as well as his active tricks
        /// </summary>
        public MissionSystem PlayerMissionSystem { get; set; } = new MissionSystem();
        #endregion

        #region PID
        /// <summary>
        /// PID values for pitch and roll PID
        /// </summary>
        public float RollP { get; set; } = 12.8f;
        public float RollI { get; set; } = 0.01f;
        public float RollD { get; set; } = 300.0f;
        public float RollSaturation { get; set; } = 127;
        public int RollTap { get; set; } = 2;
        public float PitchP { get; set; } = 5.0f;
        public float PitchI { get; set; } = 0.05f;
        public float PitchD { get; set; } = 200.0f;
        public float PitchSaturation { get; set; } = 127.0f;
        public int PitchTap { get; set; } = 4;
        #endregion

        #region Real Time I-Detection Values

        public bool AutoDetectBumperColor { get; set; } = true;

        /// <summary>
        /// Live thresholds for two HSV bands, H/S/V and H2/S2/V2. They are separate from the
        /// Default* fields below, e.g. hue 108..123 here against DefaultRed 104..128, so editing
        /// one set leaves the other unchanged.
        /// </summary>
        public int HMin { get; set; } = 108;
        public int HMax { get; set; } = 123;
        public int SMin { get; set; } = 165;
        public int SMax { get; set; } = 255;
        public int VMin { get; set; } = 120;
        public int VMax { get; set; } = 255;
        public int H2Min { get; set; } = 45;
        public int H2Max { get; set; } = 64;
        public int S2Min { get; set; } = 130;
        public int S2Max { get; set; } = 255;
        public int V2Min { get; set; } = 64;
        public int V2Max { get; set; } = 255;
        #endregion

        #region Bumper calibration
        /// <summary>
        /// Public fields rather than properties; none of the properties above read them.
        /// </summary>
        public int DefaultRedMinH = 104;
        public int DefaultRedMaxH = 128;
        public int DefaultRedMinS = 160;
        public int DefaultRedMaxS = 255;
        public int DefaultRedMinV = 100;
        public int DefaultRedMaxV = 255;
        public int DefaultGreenMinH = 42;
        public int DefaultGreenMaxH = 68;
        public int DefaultGreenMinS = 130;
        public int DefaultGreenMaxS = 255;
        public int DefaultGreenMinV = 64;
        public int DefaultGreenMaxV = 255;
        #endregion

        #region Image Processing
        public int SampleSize = 35;
        #endregion

        #region Crazyflie property
        public int DroneDepth = 170;
        #endregion

        #region Ledring features
        public float Alfa { get; set; } = 1.0f;
        #endregion

        /// <summary>
        /// Language.
        /// </summary>
        public SupportedLanguages CurrentLanguage { get; set; } = Language.CurrentLanguage;

        #region Player Controls

        /// <summary>
        /// Set the color of player, and send it to LedRing
        /// </summary>
        /// <param name="color"></param>
        public void SetColor(CCColor3B color)
        {
            // Stored as ints but read back through byte casts in GetColor, so only 0..255
            // round-trips; values coming from a CCColor3B always fit.
            PColorR = color.R;
            PColorG = color.G;
            PcolorB = color.B;

            // Update LedRing
            DroneDevice.Effect = new DefaultLedEffect();

            // The control screen may not exist yet, e.g. when this runs from the constructor.
            if (GlobalVariables.ControlScreenLayer != null)
            {
                GlobalVariables.ControlScreenLayer.UpdatePlayerColor();
            }
        }

        /// <summary>
        /// Give a UIColor of player.
        /// </summary>
        /// <returns></returns>
        public CCColor3B GetColor()
        {
            // Unchecked casts keep only the low 8 bits of an out-of-range component, e.g. 300
            // becomes 44.
            return new CCColor3B((byte)PColorR, (byte)PColorG, (byte)PcolorB);
        }

        /// <summary>
        /// Get the color of player, which is used to tint the control stuff.
        /// </summary>
        /// <returns></returns>
        public CCColor3B GetControlColor()
        {
            return GetColor();
        }

        /// <summary>
        /// Get a little bit darked control color, which is used for disabled control items
        /// </summary>
        /// <returns></returns>
        public CCColor3B GetDisabledControlColor()
        {
            CCColor3B color = GetControlColor();
            // Integer halving darkens every channel, e.g. (255, 128, 51) becomes (127, 64, 25);
            // black stays black.
            return new CCColor3B((byte)(color.R / 2), (byte)(color.G / 2), (byte)(color.B / 2));
        }

        #endregion

        /// <summary>
        /// Setups the buttons according to the loaded Missions from MissionSystem
        /// </summary>
        public void SetupTrickButtons()
        {
            // ControlScreenLayer is used without a null check, so it must be set before calling;
            // until its assets are added the buttons are left untouched.
            if (!GlobalVariables.ControlScreenLayer.AssetsAdded)
            {
                return;
            }
            // Every trick is detached from both buttons first, so calling this again or swapping
            // top and bottom tricks never leaves a handler firing twice or on the old button.
            foreach(TrickBase trick in PlayerMissionSystem.TrickList)
            {
                GlobalVariables.ControlScreenLayer.TopTrickButton.Click_started -= trick.ClickStartedActionEvent;
                GlobalVariables.ControlScreenLayer.TopTrickButton.Click_ended -= trick.ClickEndedActionEvent;

                GlobalVariables.ControlScreenLayer.BottomTrickButton.Click_started -= trick.ClickStartedActionEvent;
                GlobalVariables.ControlScreenLayer.BottomTrickButton.Click_ended -= trick.ClickEndedActionEvent;
            }

            // A null slot gets no handler and keeps whatever logo it showed before.
            if (PlayerMissionSystem.TopTrick != null)
            {
                GlobalVariables.ControlScreenLayer.TopTrickButton.Click_started += PlayerMissionSystem.TopTrick.ClickStartedActionEvent;
                GlobalVariables.ControlScreenLayer.TopTrickButton.Click_ended += PlayerMissionSystem.TopTrick.ClickEndedActionEvent;
                GlobalVariables.ControlScreenLayer.TopTrickButton.ChangeLogoSprite(PlayerMissionSystem.TopTrick.ButtonLogo);
            }
            if (PlayerMissionSystem.BottomTrick != null)
            {
                GlobalVariables.ControlScreenLayer.BottomTrickButton.Click_started += PlayerMissionSystem.BottomTrick.ClickStartedActionEvent;
                GlobalVariables.ControlScreenLayer.BottomTrickButton.Click_ended += PlayerMissionSystem.BottomTrick.ClickEndedActionEvent;
                GlobalVariables.ControlScreenLayer.BottomTrickButton.ChangeLogoSprite(PlayerMissionSystem.BottomTrick.ButtonLogo);
            }
        }

        /// <summary>
        /// Resets the buttons for ShareControlLayerScene.
        /// Remove a logo from the trick buttons
        /// </summary>
        public void ResetTrickButtons()
        {
            // Same precondition as SetupTrickButtons: ControlScreenLayer must be set, and nothing
            // changes before its assets are added.
            if (!GlobalVariables.ControlScreenLayer.AssetsAdded)
            {
                return;
            }
            // Logos are reset inside the loop, so with an empty TrickList both buttons keep their
            // current logos; a TopTrick or BottomTrick missing from TrickList also keeps its
            // handlers.
            foreach (TrickBase trick in PlayerMissionSystem.TrickList)
            {
                GlobalVariables.ControlScreenLayer.TopTrickButton.Click_started -= trick.ClickStartedActionEvent;
                GlobalVariables.ControlScreenLayer.TopTrickButton.Click_ended -= trick.ClickEndedActionEvent;
                GlobalVariables.ControlScreenLayer.TopTrickButton.ChangeLogoSprite("images/MissionSystemImages/TrickLogos/empty.png");
                GlobalVariables.ControlScreenLayer.BottomTrickButton.Click_started -= trick.ClickStartedActionEvent;
                GlobalVariables.ControlScreenLayer.BottomTrickButton.Click_ended -= trick.ClickEndedActionEvent;
                GlobalVariables.ControlScreenLayer.BottomTrickButton.ChangeLogoSprite("images/MissionSystemImages/TrickLogos/empty.png");
            }
        }
    }
}

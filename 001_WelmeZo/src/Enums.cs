/*
 * Enumerations shared by the game, the drone link and the UI. Many members carry explicit numbers,
 * so values stored or sent as integers rely on those numbers staying as they are.
 */
namespace WelmeZo
{
    public enum ARGameStatus
    {
        GameNotStarted = 0,
        GameInProgress = 1,
        Win = 2,
        Loss = 3,
        DroneLost = 4
    }

    public enum BaseTypes
    {
        Killer = 0,
        Healer = 1,
        Shield = 2,
        KillAll = 3,
        Friends = 4,
        AutoShooting = 5
    }

    public enum BootloadingResult
    {
        OK = 0,
        InProgress = 1,
        NotStarted = 2,
        ResetFailed = 3,
        ProgrammingFailed = 4,
        WritingFailed = 5,
        VerificationFailed = 6,
        CommunicationTimeout = 7,
        ConnectionLost = 8
    }

    public enum ButtonType
    {
        /// <summary>
        /// ButtonType has no member for 0, so default(ButtonType) is not a named value.
        /// </summary>
        Nitro = 1
    }

    public enum CameraAuthorizationStatus
    {
        Denied = 0,
        Granted = 1,
        NotDetermined = 2
    }

    public enum DeviceOrientation
    {
        LandscapeLeft = 0,
        LandscapeRight = 1,
        Unavailable = 2
    }

    public enum DroneTypes
    {
        Red = 0,
        Pink = 1,
        Orange = 2,
        Yellow = 3,
        Cyan = 4,
        Green = 5,
        Blue = 6,
        Purple = 7
    }

    public enum FancyButtonType
    {
        Circle = 0,
        Wide = 1
    }

    public enum FancyButtonVisual
    {
        Text = 0,
        Icon = 1
    }

    public enum FireButtonType
    {
        Top = 0,
        Bottom = 1
    }

    public enum Flip
    {
        /// <summary>
        /// Flip members are numbered 3, 12, 5 and 10, not in sequence. Casting a Flip to an integer
        /// yields exactly these values, so renumbering changes what is produced.
        /// </summary>
        Front = 3,
        Back = 12,
        Left = 5,
        Right = 10
    }

    public enum FormationTypes
    {
        Line = 0,
        Triangle = 1,
        Square = 2
    }

    public enum GameType
    {
        /// <summary>
        /// None is 0 here, so a GameType field that was never assigned reads as None.
        /// </summary>
        None = 0,
        Race = 1,
        AirFight = 2
    }

    public enum JoystickDirection
    {
        None = 0,
        Yaw = 1,
        Throttle = 2
    }

    public enum LevelType
    {
        Academy = 0,
        AR = 1,
        FightBase = 2
    }

    public enum MissionType
    {
        Speed = 0,
        Distance = 1,
        Height = 2,
        Flip = 3
    }

    public enum MotionDataType
    {
        DeviceMotion = 0
    }

    public enum NetworkStatus
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaWiFiNetwork = 2
    }

    public enum ParticleEffectType
    {
        None = 0,
        LightShotExplosion = 1,
        HeavyShotExplosion = 2,
        ShieldExplosion = 3
    }

    public enum PlayerControlSettings
    {
        Hover = 0,
        Easy = 1,
        Medium = 2,
        Advanced = 3
    }

    public enum PlayerDebuf
    {
        Freeze = 0,
        Flip = 1,
        Rotate = 2,
        Drop = 3,
        /// <summary>
        /// None is 4, not 0, so a PlayerDebuf field that was never assigned equals Freeze, not
        /// None.
        /// </summary>
        None = 4,
        Kick = 5,
        MachineGun = 6
    }

    public enum PowerUp
    {
        /// <summary>
        /// None is 0, so an unassigned PowerUp means no power-up.
        /// </summary>
        None = 0,
        Nitro = 1,
        Freeze = 2
    }

    public enum Resolution
    {
        Res16x9 = 0,
        Res4x3 = 1,
        Res16x10 = 2,
        Res19_5x9 = 3,
        Res19x10 = 4,
        Res24x10 = 5,
        /// <summary>
        /// ResN is the last member, after the named aspect ratios.
        /// </summary>
        ResN = 6
    }

    public enum SCControlType
    {
        Throttle = 0,
        Roll = 1,
        Pitch = 2,
        Yaw = 3,
        ActionA = 4,
        ActionB = 5
    }

    public enum SupportedLanguages
    {
        English = 0,
        German = 1,
        Hungarian = 2
    }
}

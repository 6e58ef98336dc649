/*
 * Contracts the shared game code calls for platform services: AR games, analytics, version info,
 * network checks, orientation, drone status, game layers, speech, player colour and vibration.
 * Each platform supplies its own implementation.
 */
namespace WelmeZo
{
    public interface IARGame
    {
        void EnableAR(ARGameSetup gameSetup);
        void DisableAR();
        void ResetAR();
        void SetMovementModel(int level);
        void EnableFollowMe();
        void DisableFollowMe();
        void ResetOutputRecorder();
        bool IsCameraAvailable();
        void EnableARBattle(int level);
        void DisableARBattle();
    }

    public interface IAnalytics
    {
        void SetAnalyticsCollectionEnabled(bool state);
        void LogEvent(string name, string value);
        void SetScreenName(string screenName, string screenClass);
    }

    public interface IAppVersion
    {
        string Version { get; }
        string Build { get; }
    }

    public interface ICheckNetworkConnection
    {
        /// <summary>
        /// Returns whether the network is available and reports the kind of reachability through
        /// status.
        /// </summary>
        bool IsAdHocWiFiNetworkAvailable(out NetworkStatus status);
        string GetSSID();
    }

    public interface IDeviceOrientation
    {
        DeviceOrientation GetOrientation();
    }

    public interface IDroneAcademyReal
    {
        void CheckDroneStatus(float delta);
    }

    public interface IGameLayerInterface
    {
        void PopIn();
        void PopOut();
        void Reset();
    }

    public interface ITextToSpeech
    {
        void Speak(string text);
    }

    public interface IVariableColor
    {
        void UpdatePlayerColor();
    }

    public interface IVibration
    {
        /// <summary>
        /// The 250 ms default applies only to calls made through an IVibration reference. Calls on
        /// an implementing class use that class's own default.
        /// </summary>
        void Vibrate(long millis = 250);
    }
}

namespace WelmeZo
{
    public static class CommunicationConstants
    {
        public const int COMMUNICATION_PORT = 60000;
        public const int COMMUNICATION_TIMEOUT = 3000;
        public const int SERVER_TIMEOUT = 4000;
        public const string RACE_GAME_AVAILABLE = "RaceGameAvailable";
        public const string BATTLE_GAME_AVAILABLE = "BattleGameAvailable";
        public const int SHARED_CONTROL_PORT = 60001;
    }

    public static class SCMessages
    {
        public const string Server = "SCServer";
        public const string Client = "SCClient";
        public const string Cancel = "SCCancel";
        public const string Control = "SCControl";
        public const string Setup = "SCSetup";
        public const string DroneControl = "SCDroneControl";
        public const string ResetYaw = "SCResetYaw";
        public const string DroneStatus = "SCDroneStatus";
    }
}

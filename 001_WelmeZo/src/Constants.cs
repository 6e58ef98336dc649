using System;
using System.Net;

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

        // Where the games are broadcast, the server a client talks to until it joins one and the local address the
        // sockets bind: the settings WELMEZO_BROADCAST, WELMEZO_SERVER and WELMEZO_BIND, by default the LAN's.
        public static readonly IPAddress BROADCAST_ADDRESS = Setting("WELMEZO_BROADCAST", IPAddress.Broadcast);
        /// <summary>
        /// An unset or empty variable falls back to the default. A value that is not an IP address
        /// makes IPAddress.Parse throw during static initialisation, so the first use of this class
        /// fails.
        /// </summary>
        public static readonly IPAddress SERVER_ADDRESS = Setting("WELMEZO_SERVER", IPAddress.Parse("192.168.0.1"));
        public static readonly IPAddress BIND_ADDRESS = Setting("WELMEZO_BIND", IPAddress.Any);

        static IPAddress Setting(string name, IPAddress fallback)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? fallback : IPAddress.Parse(value);
        }
    }

    /// <summary>
    /// String tags for shared-control messages. Both sides must use the same text.
    /// </summary>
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

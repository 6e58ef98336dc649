/*
 * Describes one joinable game as an immutable record of host address, name and game type, with a
 * comparison that tells listed games apart.
 */
using System;
using System.Net;

namespace WelmeZo
{
    public class AvailableGameInfo
    {
        public IPAddress ServerIPAddress { get; private set; }
        public String GameName { get; private set; }
        public GameType ServerGameType { get; private set; }

        public AvailableGameInfo(IPAddress serverIPAddress, String gameName, GameType serverGameType)
        {
            ServerIPAddress = serverIPAddress;
            GameName = gameName;
            ServerGameType = serverGameType;
        }

        /// <summary>
        /// Takes an AvailableGameInfo, so it overloads object.Equals rather than overriding it. All
        /// three values must match, and a null argument throws NullReferenceException.
        /// </summary>
        public bool Equals(AvailableGameInfo info)
        {
            return this.ServerIPAddress.Equals(info.ServerIPAddress) && this.GameName.Equals(info.GameName) && this.ServerGameType == info.ServerGameType;
        }
    }
}

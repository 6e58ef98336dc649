/*
 * Event data carrying a player's name and IP address, both set once in the constructor.
 */
using System;
using System.Net;


namespace WelmeZo
{
    public class SCPlayerInfoEventArgs : EventArgs
    {
        public string Name { get; private set; }

        public IPAddress ClientIP { get; private set; }

        public SCPlayerInfoEventArgs(string name, IPAddress clientIP)
        {
            Name = name;
            ClientIP = clientIP;
        }
    }
}

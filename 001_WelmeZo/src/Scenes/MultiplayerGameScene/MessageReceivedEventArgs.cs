/*
 * Carries one received datagram's decoded text and its sender's IP address from the UDP receive
 * loops to MessageReceived subscribers, fixed at construction and read-only afterward.
 */
using System;
using System.Net;

namespace WelmeZo
{
    public class MessageReceivedEventArgs : EventArgs
    {
        private readonly string messageReceived;
        private readonly IPAddress senderIPAddress;

        public MessageReceivedEventArgs(string message, IPAddress ipAddress) {
            messageReceived = message;
            senderIPAddress = ipAddress;
        }

        public string MessageReceived { get { return messageReceived; } }
        public IPAddress SenderIPAddress { get { return senderIPAddress; } }
    }

}

using System;

namespace WelmeZo
{
    // The bytes of one notification from the drone's characteristic.
    public class NotificationReceivedEventArgs : EventArgs
    {
        public byte[] Data { get; }

        public NotificationReceivedEventArgs(byte[] value)
        {
            // The array is stored as given, not copied, so the sender and handlers share it.
            Data = value;
        }
    }
}

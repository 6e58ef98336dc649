/*
 * Wraps a UdpClient bound to a fixed port with broadcast enabled and keeps an asynchronous receive
 * loop running from construction until Close, raising MessageReceived with each non-empty ASCII
 * datagram and its sender. Outgoing text can be broadcast, sent to one address, or sent to a list
 * of addresses, and every destination uses the same port number the socket is bound to. Send and
 * receive failures are logged to the console and do not stop the loop.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace WelmeZo
{
    public class NewServer : IDisposable
    {
        private UdpClient UdpServer = null;
        private int PortNumber;

        public event EventHandler<MessageReceivedEventArgs> MessageReceived; //used for receiving broadcast data

        public NewServer(int portNumber) {
            PortNumber = portNumber;
            // Bound to the same port number used for every destination below, so peers must listen
            // on that port too.
            UdpServer = new UdpClient(new IPEndPoint(CommunicationConstants.BIND_ADDRESS, PortNumber));
            UdpServer.EnableBroadcast = true;
            StartReceiving();
        }

        public void BroadcastData(string message) {
            if (string.IsNullOrEmpty(message))
                return;
          
            // Sending to a broadcast address needs the EnableBroadcast flag set in the
            // constructor.
            IPEndPoint ep = new IPEndPoint(CommunicationConstants.BROADCAST_ADDRESS, PortNumber);

            Byte[] sendBytes = Encoding.ASCII.GetBytes(message);
            // ASCII uses one byte per character, so this equals sendBytes.Length: "READY" gives 5.
            int count = Encoding.ASCII.GetByteCount(message);
           
            if (UdpServer != null) {
                try {
                    UdpServer.BeginSend(sendBytes, count, ep, new AsyncCallback(SendCallback), UdpServer);
                }
                catch (Exception e) {
                    System.Console.WriteLine(e);
                }
            }
        }

        public void SendData(string message, IPAddress address) {
            if (string.IsNullOrEmpty(message))
                return;
            IPEndPoint ep = new IPEndPoint(address, PortNumber);
            Byte[] sendBytes = Encoding.ASCII.GetBytes(message);
            int count = Encoding.ASCII.GetByteCount(message);

            if (UdpServer != null && sendBytes != null && ep != null) {
                try {
                    UdpServer.BeginSend(sendBytes, count, ep, new AsyncCallback(SendCallback), UdpServer);
                }
                catch (Exception e) {
                    System.Console.WriteLine(e);
                }
            }
        }

        public void SendDataToClients(string message, System.Collections.Generic.List<IPAddress> addressList) {
            if (string.IsNullOrEmpty(message))
                return;

            // Encoded once and reused for every address; an empty address list sends nothing.
            Byte[] sendBytes = Encoding.ASCII.GetBytes(message);
            int count = Encoding.ASCII.GetByteCount(message);

            foreach (IPAddress address in addressList) {
                IPEndPoint ep = new IPEndPoint(address, PortNumber);
                if (UdpServer != null && sendBytes != null && ep != null) {
                    try {
                        UdpServer.BeginSend(sendBytes, count, ep, new AsyncCallback(SendCallback), UdpServer);
                    }
                    catch (Exception e) {
                        System.Console.WriteLine(e);
                    }
                }
            }
        }

        private void SendCallback(IAsyncResult ar) {
            try {
                // The UdpClient passed as state to BeginSend comes back here so EndSend can
                // complete the operation; any failure is only logged.
                UdpClient client = (UdpClient)ar.AsyncState;
                client.EndSend(ar);
            }
            catch (Exception e) {
                Console.WriteLine(e);
            }
        }

        private void StartReceiving() {
            if (UdpServer != null) {
                try {
                    UdpServer.BeginReceive(new AsyncCallback(ReceiveCallback), null);
                }
                catch (Exception e) {
                    Console.WriteLine(e);
                }
            }
        }

        private void ReceiveCallback(IAsyncResult ar) {
            bool started = false;
            IPEndPoint ipEndPoint = new IPEndPoint(IPAddress.Any, PortNumber);
            if (UdpServer != null) {
                try {
                    // Re-arms the receive right after taking the datagram; if EndReceive throws,
                    // started stays false and the check at the end re-arms instead.
                    Byte[] buffer = UdpServer.EndReceive(ar, ref ipEndPoint);
                    StartReceiving();
                    started = true;
                    string message = Encoding.ASCII.GetString(buffer);
                    IPAddress ipAddress = ipEndPoint.Address;
                    // Empty datagrams are dropped, and the is-check below is false when no handler
                    // is subscribed.
                    bool valid = !string.IsNullOrEmpty(message);

                   if (valid && MessageReceived is EventHandler<MessageReceivedEventArgs>)//invokes this event when server receives a broadcast message   
                    {
                        MessageReceived(this, new MessageReceivedEventArgs(message, ipAddress));
                    }
                }
                catch (Exception e) {
                    Console.WriteLine(e);
                }
            }

            if (!started) {
                StartReceiving();
            }

        }

        public void Close() {
            if (UdpServer != null) {
                // Once UdpServer is null, later sends and any receive callback that still arrives
                // skip their work, and StartReceiving posts nothing.
                UdpServer.Close();
                UdpServer.Dispose();
                UdpServer = null;
            }
        }

        public void Dispose() {
            Close();
        }
    }
}

/*
 * Wraps a UdpClient bound to a fixed local port with broadcast enabled, keeps an asynchronous
 * receive loop running from construction until Close, and raises MessageReceived with each
 * non-empty ASCII datagram and its sender's address. Sends go to ServerIPAddress on the same port
 * number; BindClientToServer changes that target and FreeClientFromServer puts back the configured
 * default. A stopwatch started at construction and restarted whenever a datagram arrives from the
 * bound server address drives ConnectionTimeout. Receive and send errors are written to the
 * console and do not end the receive loop.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace WelmeZo
{
    public class NewClient : IDisposable
    {
        private UdpClient ClientUDP = null;
        private int PortNumber;

        private System.Diagnostics.Stopwatch ConnectionTimeoutStopwatch;
        public event EventHandler<MessageReceivedEventArgs> MessageReceived; //used for receiving broadcast data

        /// <summary>
        /// Starts at CommunicationConstants.SERVER_ADDRESS; ServerIsBind and SendDataToServer both
        /// depend on it being non-null, and FreeClientFromServer restores this same default.
        /// </summary>
        private IPAddress ServerIPAddress = CommunicationConstants.SERVER_ADDRESS;
        
        public bool ServerIsBind {
            get { return ServerIPAddress != null; }
        }

        public bool ConnectionTimeout {
            // True only while a server address is set and more than 3000 ms have passed since
            // construction or the last datagram whose source equals ServerIPAddress.
            get { return ServerIsBind && ConnectionTimeoutStopwatch.ElapsedMilliseconds > 3000; }
        }

        public NewClient(int portNumber) {
            PortNumber = portNumber;
            // The local socket uses the same port number that SendDataToServer targets on the
            // server, so both ends must agree on PortNumber.
            ClientUDP = new UdpClient(new IPEndPoint(CommunicationConstants.BIND_ADDRESS, PortNumber));
            ClientUDP.EnableBroadcast = true;
            ConnectionTimeoutStopwatch = new System.Diagnostics.Stopwatch();
            ConnectionTimeoutStopwatch.Start();
            StartReceiving();
        }

        private void StartReceiving() {

            if (ClientUDP != null) {
                try {
                    // Posts one asynchronous receive; ReceiveCallback re-posts after each
                    // completion, so one call here keeps the loop running. The null check makes it
                    // a no-op after Close.
                    ClientUDP.BeginReceive(new AsyncCallback(ReceiveCallback), null);
                }
                catch (Exception e) {
                    Console.WriteLine(e);
                }
            }
        }

        private void ReceiveCallback(IAsyncResult ar) {
            bool started = false;

            IPEndPoint ipEndPoint = null;
            if (ClientUDP != null) {
                if (ServerIPAddress != null) {
                    ipEndPoint = new IPEndPoint(ServerIPAddress, PortNumber);
                }
                else {
                    ipEndPoint = new IPEndPoint(IPAddress.Any, PortNumber);
                }
                try {
                    // EndReceive overwrites ipEndPoint with the datagram's actual sender, so the
                    // value set above does not filter who is heard. The next receive is posted
                    // before the message is decoded and the event is raised.
                    Byte[] buffer = ClientUDP.EndReceive(ar, ref ipEndPoint);
                    StartReceiving();
                    started = true;
                    string message = Encoding.ASCII.GetString(buffer);
                    IPAddress ipAddress = ipEndPoint.Address;
                    if (ServerIPAddress != null && ServerIPAddress.Equals(ipAddress)) {
                        //Get current time after connection with server
                        ConnectionTimeoutStopwatch.Restart();
                    }

                    // An empty datagram decodes to an empty string and raises no event; bytes
                    // outside ASCII decode as '?'.
                    bool valid = !string.IsNullOrEmpty(message);

                    if (valid && MessageReceived is EventHandler<MessageReceivedEventArgs>) {
                        //invokes this event when client receives a message
                        System.Console.WriteLine("MESSAGE RECEIVED " + message);
                        MessageReceived(this, new MessageReceivedEventArgs(message, ipAddress));
                    }
                }
                catch (Exception e) {
                    Console.WriteLine(e);
                }

            }
            // Reached with started still false when EndReceive threw, so the loop re-arms instead
            // of going silent.
            if (!started) {
                StartReceiving();
            }
        }

        public void SendDataToServer(string message) {

            if (string.IsNullOrEmpty(message) || ServerIPAddress == null) {
                return;
            }

            IPEndPoint ep = new IPEndPoint(ServerIPAddress, PortNumber);
            Byte[] sendBytes = Encoding.ASCII.GetBytes(message);
            int count = Encoding.ASCII.GetByteCount(message);

            if (ClientUDP != null && sendBytes != null && ep != null) {
                try {
                    ClientUDP.BeginSend(sendBytes, count, ep, new AsyncCallback(SendCallback), ClientUDP);
                } catch (Exception e) {
                    System.Console.WriteLine(e);
                }
            }
        }

        private void SendCallback(IAsyncResult ar) {
            try {
                UdpClient client = (UdpClient)ar.AsyncState;
                client.EndSend(ar);
            }
            catch(Exception e) {
                Console.WriteLine(e);
            }
        }

        public void BindClientToServer(IPAddress serverIP) {
            ServerIPAddress = serverIP;
        }

        public void FreeClientFromServer() {
            ServerIPAddress = null;
            ServerIPAddress = CommunicationConstants.SERVER_ADDRESS;
        }

        public void Close() {
            if (ClientUDP != null) {
                ClientUDP.Close();
                ClientUDP.Dispose();
                ClientUDP = null;
            }

            if (ConnectionTimeoutStopwatch != null) {
                ConnectionTimeoutStopwatch.Stop();
                ConnectionTimeoutStopwatch = null;
            }
        }

        public void Dispose()
        {
            Close();
        }
    }
}

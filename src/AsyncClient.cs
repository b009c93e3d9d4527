/*
 * Wraps a TCP connection to one server as a line-based text client. Start connects, puts a reader
 * and an auto-flushing writer on the network stream, and raises ServerConnected. It then awaits
 * lines in a loop, raising MessageReceived for each, until the stream ends or an error occurs.
 * After that, Dispose raises ServerDisconnected and drops the connection. Send writes one line
 * through the same writer, so it works only between connect and dispose.
 */
using System;
using System.IO;
using System.Net.Sockets;

namespace LanroZo
{
    class AsyncClient
    {
        public delegate void ServerConnectedHandler(AsyncClient sender);
        public event ServerConnectedHandler ServerConnected;
        void OnServerConnected() { if (ServerConnected != null) ServerConnected(this); }

        public delegate void ServerDisconnectedHandler(AsyncClient sender);
        public event ServerDisconnectedHandler ServerDisconnected;
        void OnServerDisconnected() { if (ServerDisconnected != null) ServerDisconnected(this); }

        public delegate void MessageReceivedHandler(AsyncClient sender, string message);
        public event MessageReceivedHandler MessageReceived;
        void OnMessageReceived(string message) { if (MessageReceived != null) MessageReceived(this, message); }

        public string Address { get; private set; }
        public int Port { get; private set; }

        TcpClient Client { get; set; } = null;
        StreamReader Reader { get; set; } = null;
        StreamWriter Writer { get; set; } = null;

        public Action<string> Logger { get; set; }

        public AsyncClient(string address, int port)
        {
            Address = address; Port = port;
        }

        /// <summary>
        /// Connect blocks the caller until it succeeds or fails; only the read loop is
        /// asynchronous, and as an async void method its end cannot be awaited.
        /// </summary>
        public async void Start()
        {
            //already connected
            if (Client != null)
                Dispose();

            //connect to the server
            Client = new TcpClient();

            try
            {
                Client.Connect(Address, Port);

                var nStream = Client.GetStream();

                Reader = new StreamReader(nStream);
                Writer = new StreamWriter(nStream);
                // Without AutoFlush each line written by Send could stay in the writer's buffer
                // instead of reaching the server.
                Writer.AutoFlush = true;

                OnServerConnected();

                while (true)
                {
                    string rxBuf;
                    // ReadLineAsync yields null once the server closes its side, which ends the
                    // loop and leads to Dispose.
                    if ((rxBuf = await Reader.ReadLineAsync()) != null)
                        OnMessageReceived(rxBuf);
                    else
                        break;
                }

            }
            catch (Exception e) { if (Logger != null) Logger("Start: " + e.Message); }

            Dispose();
        }

        public void Dispose()
        {
            if (Client != null)
            {
                // The event fires before Close, so handlers still see the connection's state.
                OnServerDisconnected();
                Client.Close();
                Client = null;
                Reader = null;
                Writer = null;
            }
        }

        public void Send(string txBuf)
        {
            Writer.WriteLine(txBuf);
        }
    }
}

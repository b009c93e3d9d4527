/*
 * Checks AsyncClient against a real loopback TcpListener that plays the server. One test reads the
 * client's first line, sends one line back and then closes. The other test points the client at a
 * port where nothing listens. Events are gathered in locals, a BlockingCollection and a
 * ManualResetEventSlim, so the test thread can wait on them within the shared ten-second limit.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace LanroZo.Tests
{
    public class AsyncClientTests
    {
        static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

        [Fact]
        public void ConnectsExchangesLinesAndSeesTheServerClose()
        {
            // Port 0 lets the system pick a free port, which is read back from LocalEndpoint when
            // the client is built.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var received = new BlockingCollection<string>();
            var disconnected = new ManualResetEventSlim();
            bool connected = false;

            var client = new AsyncClient("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
            client.ServerConnected += sender => { connected = true; sender.Send("{\"msgoptions\":{}}"); };
            client.MessageReceived += (sender, msg) => received.Add(msg);
            client.ServerDisconnected += sender => disconnected.Set();
            client.Start();

            using (var server = listener.AcceptTcpClient())
            {
                // Bounds the ReadLine below, so a client that never sends fails the test instead
                // of hanging it.
                server.ReceiveTimeout = 10000;
                var reader = new StreamReader(server.GetStream());
                var writer = new StreamWriter(server.GetStream()) { AutoFlush = true };
                // This is checked right after the accept with no wait, so the test expects
                // ServerConnected to have fired by then.
                Assert.True(connected);
                Assert.Equal("{\"msgoptions\":{}}", reader.ReadLine());

                writer.WriteLine("{\"racedel\":[1]}");
                Assert.True(received.TryTake(out string msg, Wait));
                Assert.Equal("{\"racedel\":[1]}", msg);
                Assert.False(disconnected.IsSet);
            }
            listener.Stop();

            // The disconnect must be seen only after the server socket and listener are closed,
            // not while the line exchange is still running.
            Assert.True(disconnected.Wait(Wait));
        }

        [Fact]
        public void RefusedConnectionReportsDisconnected()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // Stopping the listener leaves the port closed, so the client's connection attempt is
            // refused.
            listener.Stop();
            bool connected = false, disconnected = false;
            string log = null;

            var client = new AsyncClient("127.0.0.1", port) { Logger = s => log = s };
            client.ServerConnected += sender => connected = true;
            client.ServerDisconnected += sender => disconnected = true;
            client.Start();

            // These are asserted with no wait, so Start is expected to report the failed
            // connection, and log a line starting with "Start: ", before it returns.
            Assert.False(connected);
            Assert.True(disconnected);
            Assert.StartsWith("Start: ", log);
        }
    }
}

namespace KNmPcovnBD.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;

    /// <summary>
    /// Passes each connection on to a server on 127.0.0.1 from the same port on 127.0.0.2 (the server
    /// takes only calls addressed to its own port). After Hold, the connections open at that moment
    /// carry requests to the server but drop its answers, so their calls time out. Their server side
    /// stays open until Dispose, as Mono's host can lose a new connection that arrives while a session
    /// ends. Later connections pass both ways.
    /// </summary>
    public sealed class Relay : IDisposable
    {
        public readonly string Address;
        readonly TcpListener listener;
        readonly List<TcpClient> connections = new List<TcpClient>();
        volatile int held;

        public Relay(string server)
        {
            var port = new Uri(server).Port;
            listener = new TcpListener(IPAddress.Parse("127.0.0.2"), port);
            listener.Start();
            Address = "net.tcp://127.0.0.2:" + port;
            new Thread(() => Accept(port)) { IsBackground = true }.Start();
        }

        void Accept(int port)
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                var server = new TcpClient("127.0.0.1", port);
                int number;
                lock (connections)
                {
                    connections.Add(client);
                    connections.Add(server);
                    number = connections.Count;
                }
                Pump(client.GetStream(), server.GetStream(), () => false);
                Pump(server.GetStream(), client.GetStream(), () => number <= held);
            }
        }

        static void Pump(Stream from, Stream to, Func<bool> isHeld)
        {
            new Thread(() =>
            {
                var buffer = new byte[4096];
                try
                {
                    int read;
                    while ((read = from.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        if (!isHeld())
                        {
                            to.Write(buffer, 0, read);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }) { IsBackground = true }.Start();
        }

        public void Hold()
        {
            lock (connections)
            {
                held = connections.Count;
            }
        }

        public void Dispose()
        {
            listener.Stop();
            lock (connections)
            {
                connections.ForEach(connection => connection.Close());
            }
        }
    }
}

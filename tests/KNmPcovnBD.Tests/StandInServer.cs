/*
 * Starts PcovServer.exe as a mono child process serving region KACTUS with the providers
 * dspEmpleados and dspNomina. The constructor gets a free port from the OS by listening on port 0,
 * keeps its number in Address, releases it and then starts the server. Stop closes the server's
 * standard input, which ends it, and waits for the exit. Start may follow Stop to bring a new
 * process up on the same address.
 */
namespace KNmPcovnBD.Tests
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;

    /// <summary>Runs the stand-in application server (stubs/PcovServer) under mono on 127.0.0.1.</summary>
    public sealed class StandInServer : IDisposable
    {
        public const string Region = "KACTUS";
        public readonly string Address;
        Process process;

        public StandInServer()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Address = "net.tcp://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Start();
        }

        public void Start()
        {
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PcovServer.exe");
            process = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + Address + " " + Region + " dspEmpleados dspNomina")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            });
            // Output lines before the one starting with "listening" are skipped, so Start returns
            // only after the endpoint is open.
            while (!process.StandardOutput.ReadLine().StartsWith("listening"))
            {
            }
        }

        public void Stop()
        {
            process.StandardInput.Close();
            process.WaitForExit();
        }

        public void Dispose()
        {
            Stop();
        }
    }
}

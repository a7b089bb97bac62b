namespace KNmPcovnBD.Tests
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Runtime.InteropServices;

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
            while (!process.StandardOutput.ReadLine().StartsWith("listening"))
            {
            }
        }

        public void Stop()
        {
            process.StandardInput.Close();
            process.WaitForExit();
        }

        [DllImport("libc")]
        static extern int kill(int pid, int signal);

        /// <summary>Stops the server process (SIGSTOP): it keeps its connections but answers nothing.</summary>
        public void Pause()
        {
            kill(process.Id, 19);
        }

        /// <summary>Lets a paused server run again (SIGCONT); it then handles what it was sent.</summary>
        public void Resume()
        {
            kill(process.Id, 18);
        }

        public void Dispose()
        {
            Stop();
        }
    }
}

using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace GalneNix.Tests
{
    // Runs the backend stand-in (stubs/Backend) on a free loopback port, on a copy of its data.
    sealed class BackendProcess : IDisposable
    {
        private readonly Process _process;

        public string Url { get; }

        public string Data { get; }

        public BackendProcess()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Url = "http://127.0.0.1:" + port;

            var root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../.."));
            var dll = Path.Combine(root, "stubs/Backend/bin/Debug/net10.0/Backend.dll");
            var data = Data = Path.Combine(Path.GetTempPath(), "galnenix-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            foreach (var file in Directory.GetFiles(Path.Combine(root, "stubs/Backend/data"), "*.json"))
            {
                File.Copy(file, Path.Combine(data, Path.GetFileName(file)));
            }
            _process = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --port {port} --data \"{data}\"")
            {
                RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false
            });
            _process.OutputDataReceived += (s, e) => { };
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
            for (var i = 0; i < 100; i++)
            {
                try { using (new TcpClient("127.0.0.1", port)) return; }
                catch (SocketException) { Thread.Sleep(100); }
            }
            throw new TimeoutException("The backend stand-in did not start");
        }

        public void Dispose()
        {
            if (!_process.HasExited) _process.Kill();
            _process.Dispose();
        }
    }
}

using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GarsaTec.Host;
using Xunit;

namespace GarsaTec.Tests
{
    /// <summary>
    /// Starts the stand-in server on a free loopback port and the app through the host, once for
    /// all the tests; the tests share that one app as a user would.
    /// </summary>
    public sealed class AppFixture : IDisposable
    {
        private readonly Process server;

        private readonly string data = Path.Combine(Path.GetTempPath(), "garsatec-tests-" + Guid.NewGuid().ToString("N"));

        public AppFixture()
        {
            // Seat holds last 30 s instead of the data file's 600, so that a test can see one expire.
            server = StartServer("--HoldSeconds=30", ServerLines.Enqueue, out var url);
            ServerUrl = url;
            Environment.SetEnvironmentVariable("MONKEYCACHE_DIR", Path.Combine(data, "cache"));
            Host = AppHost.Start(ServerUrl, data);
        }

        public string ServerUrl { get; }

        public AppHost Host { get; private set; }

        /// <summary>
        /// Starts the stand-in server on a free loopback port with the settings in <paramref name="arguments"/>;
        /// <paramref name="url"/> is its address once it listens.
        /// </summary>
        public static Process StartServer(string arguments, Action<string> output, out string url)
        {
            var serverDll = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory,
                "../../../../../stubs/GarsaTec.Server/bin", new DirectoryInfo(AppContext.BaseDirectory).Parent.Name,
                "net10.0/GarsaTec.Server.dll"));
            var process = Process.Start(new ProcessStartInfo("dotnet", $"\"{serverDll}\" --urls http://127.0.0.1:0 {arguments}")
            {
                RedirectStandardOutput = true,
                UseShellExecute = false,
            });
            var listening = new TaskCompletionSource<string>();
            process.OutputDataReceived += (sender, e) =>
            {
                if (e.Data == null)
                    return;
                output(e.Data);
                if (e.Data.StartsWith("GarsaTec.Server listening on "))
                    listening.TrySetResult(e.Data.Substring("GarsaTec.Server listening on ".Length).Split(',')[0].Trim());
            };
            process.BeginOutputReadLine();
            if (!listening.Task.Wait(TimeSpan.FromSeconds(60)))
                throw new InvalidOperationException("The stand-in server did not start.");
            url = listening.Task.Result + "/";
            return process;
        }

        /// <summary>
        /// Closes the app and opens it again on the same device data, as the user would. A new process
        /// knows no store address yet.
        /// </summary>
        public void Restart()
        {
            Host.Stop();
            Infra.Common.Helpers.Settings.UpdateVersionURL = null;
            Host = AppHost.Start(ServerUrl, data);
        }

        /// <summary>What the server wrote to its console, such as the one-time codes it "sends".</summary>
        public ConcurrentQueue<string> ServerLines { get; } = new ConcurrentQueue<string>();

        /// <summary>Waits until <paramref name="condition"/>, read on the main thread, holds.</summary>
        public async Task WaitUntil(Func<bool> condition, int seconds = 20)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (!await Host.InvokeAsync(condition))
            {
                if (DateTime.UtcNow > end)
                    throw new TimeoutException("The app did not reach the expected state.");
                await Task.Delay(100);
            }
        }

        public void Dispose()
        {
            Host.Stop();
            if (!server.HasExited)
                server.Kill();
            server.Dispose();
        }
    }

    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<AppFixture>
    {
    }
}

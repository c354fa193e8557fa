/*
 * Starts the example site as a bash child process, blocks until it answers, and stops it on
 * disposal; xUnit's collection fixture shares one instance across the collection's tests.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading;
using Xunit;

namespace PrileTor.Tests
{
    /// <summary>
    /// Starts examples/Web through its run.sh (nginx and fastcgi-mono-server4) on a free loopback port.
    /// </summary>
    public class WebSite : IDisposable
    {
        private readonly Process process;
        public readonly string Address;
        public readonly string Uploads;

        public WebSite()
        {
            string directory = AppDomain.CurrentDomain.BaseDirectory;
            // Climbs from the test binaries to the first ancestor holding the script; TrimEnd
            // makes GetDirectoryName return the parent, not the same path.
            while (!File.Exists(Path.Combine(directory, "examples/Web/run.sh")))
                directory = Path.GetDirectoryName(directory.TrimEnd('/'));
            Uploads = Path.Combine(directory, "examples/Web/uploads");
            string port = Loopback.FreePort();
            Address = "http://127.0.0.1:" + port + "/";
            process = Process.Start(new ProcessStartInfo("bash", Path.Combine(directory, "examples/Web/run.sh") + " " + port) { UseShellExecute = false });
            using (var client = new HttpClient())
            {
                // Up to 120 tries 500 ms apart, about a minute plus request time; the first
                // success status returns from the constructor.
                for (int i = 0; i < 120; i++)
                {
                    try
                    {
                        // Result wraps connection failures in AggregateException, which is ignored
                        // while the server starts.
                        if (client.GetAsync(Address + "items/read/0").Result.IsSuccessStatusCode)
                            return;
                    }
                    catch (AggregateException)
                    {
                    }
                    Thread.Sleep(500);
                }
            }
            throw new InvalidOperationException("examples/Web did not answer on " + Address);
        }

        public void Dispose()
        {
            // Sends SIGTERM to the bash process, then waits up to ten seconds for it to exit.
            Process.Start("kill", "-TERM " + process.Id).WaitForExit();
            process.WaitForExit(10000);
        }
    }

    /// <summary>
    /// Also holds every test that starts examples/Backend: its services keep one static store.
    /// </summary>
    [CollectionDefinition("Web")]
    public class WebCollection : ICollectionFixture<WebSite>
    {
    }
}

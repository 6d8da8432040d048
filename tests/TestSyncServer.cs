/*
 * Lazily starts a local sync server the first time Url is read, and the Lazy caches the resulting
 * base URL so every later read reuses the same server. It writes metadata plus two countries into
 * a new content folder, finds a free loopback port, and launches the stub server on it in a
 * background task. It then polls the metadata endpoint until it answers.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Raldetia.Employee.Mobile.Tests
{
    /// <summary>
    /// The sync server stand-in on loopback, serving the test content; started once for the run.
    /// </summary>
    public static class TestSyncServer
    {
        private static readonly Lazy<string> LazyUrl = new Lazy<string>(Start);

        public static string Url => LazyUrl.Value;

        private static string Start()
        {
            var content = TestContent.NewFolder();
            TestContent.WriteMetadata(Path.Combine(content, "metadata"));
            TestContent.WriteCountry(Path.Combine(content, "Ireland"));
            TestContent.WriteCountry(Path.Combine(content, "Spain"), "Spain");
            // Port 0 makes the OS choose a free port; the listener is stopped so the server can
            // bind that port itself.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var url = $"http://127.0.0.1:{port}/api/sync";
            Task.Run(() => Stubs.SyncServer.Program.Main(new[] { "--urls", $"http://127.0.0.1:{port}", "--content", content, "--Logging:LogLevel:Default=Warning" }));
            using (var client = new HttpClient())
            {
                // Retries at most 100 times, 100 ms apart, so roughly ten seconds. Any HTTP
                // response, even an error status, counts as started, because only
                // HttpRequestException is retried.
                for (var i = 0; i < 100; i++)
                {
                    try
                    {
                        client.GetAsync(url + "/metadata").GetAwaiter().GetResult();
                        return url;
                    }
                    catch (HttpRequestException)
                    {
                        Thread.Sleep(100);
                    }
                }
            }
            throw new TimeoutException("The sync server did not start");
        }
    }
}

/*
 * Runs the Start program twice against a local HTTP server on the loopback address. The first run
 * has nothing listening and must return 1 and log a failed ping. The second run has a listener
 * that serves a version and zipped resources, and must return 0, produce two files and log each
 * step. Both runs share the temp folder and the log path in Settings, so the final log holds lines
 * from both runs.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Galtenex.Common.Utility;
using Galtenex.Start;
using Xunit;

namespace Galtenex.Tests
{
    public class StartTests
    {
        // The update server's three calls, answered on 127.0.0.1
        private static void Serve(HttpListener listener)
        {
            // GetContext blocks until a request arrives. Closing the listener in the test ends
            // this loop.
            while (listener.IsListening)
            {
                var context = listener.GetContext();
                // Any other path gets an empty response, closed at the end of the iteration.
                if (context.Request.Url.AbsolutePath == "/GetVersion")
                {
                    context.Response.Headers["ClientVersion"] = "2.4.1";
                }
                if (context.Request.Url.AbsolutePath == "/GetResource")
                {
                    var zip = new MemoryStream();
                    // leaveOpen is true so that the MemoryStream outlives the archive. Disposing
                    // the archive writes the zip's central directory, and ToArray needs that.
                    using (var archive = new System.IO.Compression.ZipArchive(zip, ZipArchiveMode.Create, true))
                    {
                        // For ResourceName=Modul1 and ResourceType=Module, the entry is
                        // bin/Modul1.txt and holds "obsah Module". The assertions below expect the
                        // file directly in the folder, without bin.
                        using (var writer = new StreamWriter(archive.CreateEntry("bin/" + context.Request.QueryString["ResourceName"] + ".txt").Open()))
                        {
                            writer.Write("obsah " + context.Request.QueryString["ResourceType"]);
                        }
                    }
                    context.Response.OutputStream.Write(zip.ToArray());
                }
                context.Response.Close();
            }
        }

        [Fact]
        public void ModulesAreDownloadedAndEachStepLogged()
        {
            string folder = FileSystemHelper.GetTempPath("Start", Guid.NewGuid().ToString());
            Settings.LogPath = Path.Combine(folder, "start.log");
            // Binding port 0 gets a free port from the OS. The probe is stopped so that
            // HttpListener can bind the same port later.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Settings.Latest_Revision_URL = $"http://127.0.0.1:{port}";

            // No listener is running yet, so this run must fail with exit code 1.
            Assert.Equal(1, Program.Main(new[] { folder }));

            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Task.Run(() => Serve(listener));
            try
            {
                Assert.Equal(0, Program.Main(new[] { folder, "Modul1", "Modul2" }));
            }
            finally
            {
                listener.Close();
            }

            Assert.Equal("obsah Module", File.ReadAllText(Path.Combine(folder, "Modul1.txt")));
            Assert.Equal("obsah Module", File.ReadAllText(Path.Combine(folder, "Modul2.txt")));
            string log = File.ReadAllText(Settings.LogPath);
            Assert.Contains($"Ping: Error: Update server http://127.0.0.1:{port} does not answer", log);
            Assert.Contains("GetClientVersion: 2.4.1", log);
            Assert.Contains($"SaveRemoteZipFile: Modul2 -> {folder}", log);
        }
    }
}

/*
 * Tests that DataProvider.QueryClientIdByName resolves client names against a real server process.
 * ServerFixture starts the server DLL, whose path comes from the "ServerDll" assembly metadata, on
 * a free loopback port with its own temporary database file. It polls a query endpoint until the
 * server answers, then kills the process and deletes the file on Dispose. xUnit shares one fixture
 * across the class's tests, and each test points the static DataAccess.DataRequest at a URL before
 * calling DataProvider.
 */
using Common;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Xunit;

namespace Client.Base.Tests
{
    /// <summary>The server stand-in on a free loopback port with a fresh database.</summary>
    public sealed class ServerFixture : IDisposable
    {
        private readonly Process _process;
        /// <summary>
        /// GetTempFileName creates an empty file, which the server is given as its database.
        /// </summary>
        private readonly string _database = Path.GetTempFileName();

        public ServerFixture()
        {
            Url = "http://127.0.0.1:" + FreePort();
            var dll = typeof(ServerFixture).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == "ServerDll").Value;
            _process = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --urls {Url} --Database \"{_database}\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // Output is redirected and drained with an empty handler, so a full pipe buffer cannot
            // block the child process.
            _process.OutputDataReceived += (sender, e) => { };
            _process.BeginOutputReadLine();
            var request = new DataRequest { URL = Url };
            // Allows up to 100 tries 200 ms apart, about 20 seconds; if the server never answers,
            // the constructor still returns and the tests then fail on their own calls.
            for (var i = 0; i < 100 && request.Post<object>("/ClientManagementService/query", "{}").Status != "success"; i++)
                Thread.Sleep(200);
        }

        public string Url { get; }

        /// <summary>
        /// Binding to port 0 lets the OS pick an unused port, which is free again once the listener
        /// stops.
        /// </summary>
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            // Waits for exit after killing, so the process has ended before its database file is
            // deleted.
            _process.Kill();
            _process.WaitForExit();
            File.Delete(_database);
        }
    }

    public class DataProviderTests : IClassFixture<ServerFixture>
    {
        private readonly ServerFixture _server;

        public DataProviderTests(ServerFixture server)
        {
            _server = server;
        }

        private static void Connect(string url)
        {
            // As PluginImpl.Started sets it up.
            DataAccess.DataRequest = new DataRequest { Key = "admin", Secret = "secret", URL = url };
        }

        [Fact]
        public void QueryClientIdByNameFindsAnAddedClientAndGivesNullForAnUnknownName()
        {
            Connect(_server.Url);
            // A null id asks the server to create a client, and the new id comes back as Data.
            var added = DataAccess.DataRequest.Post<int?>("/client/add", JsonConvert.SerializeObject(new { id = (int?)null, name = "华南贸易" }));

            Assert.Equal("success", added.Status);
            Assert.Equal(added.Data, DataProvider.QueryClientIdByName("华南贸易"));
            Assert.Null(DataProvider.QueryClientIdByName("无此客户"));
        }

        [Fact]
        public void QueryClientIdByNameGivesNullWhenTheServerIsDown()
        {
            // A port that was just freed has nothing listening, so the call fails to connect and
            // must give null rather than throw.
            Connect("http://127.0.0.1:" + ServerFixture.FreePort());

            Assert.Null(DataProvider.QueryClientIdByName("华南贸易"));
        }
    }
}

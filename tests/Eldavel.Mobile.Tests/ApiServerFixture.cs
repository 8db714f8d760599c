using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Eldavel.Mobile.Shared;
using Eldavel.Mobile.Shared.Api;
using Eldavel.Mobile.Shared.Environment;
using Eldavel.Mobile.Shared.Models;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace Eldavel.Mobile.Tests
{
    /// <summary>
    /// The stand-in API server (stubs/ApiServer), started in-process once for the "api" test
    /// collection on a free loopback port, with a copy of data.json in a temp folder of its own.
    /// </summary>
    public sealed class ApiServerFixture : IDisposable
    {
        public const string Key = "im-dev-key";
        public const string Email = "anna.active@example.com";
        public const string Password = "Passw0rd!";

        private readonly string _original = Path.Combine(AppContext.BaseDirectory, "data.json");
        private readonly WebApplication _app;

        public ApiServerFixture()
        {
            Directory.CreateDirectory(Folder);
            File.Copy(_original, DataPath);
            Port = FreePort();
            _app = ApiServer.Create(Port, DataPath);
            _app.StartAsync().GetAwaiter().GetResult();
        }

        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "eldavel-api-tests", Guid.NewGuid().ToString("N"));
        public string DataPath => Path.Combine(Folder, "data.json");
        public int Port { get; }
        public string Url => $"http://127.0.0.1:{Port}/";
        public string PasswordResetLog => Path.Combine(Folder, "password-resets.log");

        /// <summary>Back to the shipped data, with no uploads or reset requests.</summary>
        public void Reset()
        {
            File.Copy(_original, DataPath, true);
            if (Directory.Exists(Path.Combine(Folder, "uploads"))) Directory.Delete(Path.Combine(Folder, "uploads"), true);
            File.Delete(PasswordResetLog);
        }

        /// <summary>Changes the server's data file; the server reads it on every request.</summary>
        public void EditData(Action<JsonNode> edit)
        {
            var data = JsonNode.Parse(File.ReadAllText(DataPath));
            edit(data);
            File.WriteAllText(DataPath, data.ToJsonString());
        }

        /// <summary>The payload stored by an upload, or null.</summary>
        public JsonNode Upload(string app, int id)
        {
            var path = Path.Combine(Folder, "uploads", app, id + ".json");
            return File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path))["Payload"] : null;
        }

        /// <summary>Every payload stored for an app.</summary>
        public JsonNode[] Uploads(string app) =>
            Directory.GetFiles(Path.Combine(Folder, "uploads", app), "*.json").Select(f => JsonNode.Parse(File.ReadAllText(f))["Payload"]).ToArray();

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            _app.StopAsync().GetAwaiter().GetResult();
            _app.DisposeAsync().AsTask().GetAwaiter().GetResult();
            Directory.Delete(Folder, true);
        }
    }

    [CollectionDefinition(Name)]
    public class ApiCollection : ICollectionFixture<ApiServerFixture>
    {
        public const string Name = "api";
    }

    /// <summary>
    /// A fresh database, fresh server data and no session; the app settings point at the server.
    /// </summary>
    public abstract class ApiTestBase : TestDatabase
    {
        protected readonly ApiServerFixture Server;

        protected ApiTestBase(ApiServerFixture server)
        {
            Server = server;
            server.Reset();
            AppSettings.ClearDown();
            AppSettings.AppSpecificConfig = new ApplicationConfig { ApiKey = ApiServerFixture.Key, ApiUrl = server.Url, FileViewerUrl = server.Url };
        }

        protected static async Task SignInAsync()
        {
            var login = new UserLogin { Email = ApiServerFixture.Email, Password = ApiServerFixture.Password };
            Assert.True((await AccountService.MobileLoginAsync(login)).Success);
            Assert.True((await AccountService.GetLoggedInUserAsync(login)).Success);
        }
    }
}

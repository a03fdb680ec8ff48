/*
 * Starts a separately built server process on a free local port and runs the SyneDex auth services
 * against it over HTTP. The tests list connections, log on with right and wrong passwords, and
 * refresh a refused access token. One ServerFixture is shared by all AuthTests tests and is killed
 * afterwards. The shared TestPlatform collection keeps these tests from running alongside the
 * plugin loading tests.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using RestSharp.Portable;
using VelnoVel.Mobile.Plugins.Auth;
using VelnoVel.Mobile.Plugins.Auth.Models;
using VelnoVel.Mobile.Plugins.Auth.Services;
using VelnoVel.Mobile.Plugins.Network.Http;
using Xunit;

namespace Plugins.Tests
{
    /// <summary>
    /// Runs the server stand-in (stubs/Server, built with this project) on a free port of 127.0.0.1.
    /// </summary>
    public sealed class ServerFixture : IDisposable
    {
        private readonly Process _server;

        public ServerFixture()
        {
            // tests/Plugins.Tests/bin/<configuration>/<framework>/ -> stubs/Server/bin/<configuration>/<framework>/Server.dll
            var output = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            // Trimming the trailing separator makes Name the framework folder and Parent the
            // configuration folder; five Parent steps climb through framework, configuration, bin,
            // Plugins.Tests and tests.
            var root = output.Parent.Parent.Parent.Parent.Parent.FullName;
            var dll = Path.Combine(root, "stubs", "Server", "bin", output.Parent.Name, output.Name, "Server.dll");
            // Port 0 lets the server choose a free port; stdout is redirected so the first line
            // can be read for the address.
            _server = Process.Start(new ProcessStartInfo("dotnet") { ArgumentList = { dll, "--port", "0" }, RedirectStandardOutput = true });
            var firstLine = _server.StandardOutput.ReadLine() ?? throw new InvalidOperationException("The server stand-in did not start: " + dll);
            Url = firstLine.Substring(firstLine.LastIndexOf("http://", StringComparison.Ordinal)).Trim() + "/";
            // The auth services need Mxp.IoC in place before any test runs.
            TestPlatform.Start();
        }

        public string Url { get; }

        public void Dispose()
        {
            _server.Kill();
            _server.Dispose();
        }
    }

    [Collection(TestPlatform.Collection)]
    public class AuthTests : IClassFixture<ServerFixture>
    {
        private readonly ServerFixture _server;
        private readonly WebApiFactory _webApi = new WebApiFactory();

        public AuthTests(ServerFixture server)
        {
            _server = server;
        }

        /// <summary>
        /// Creates a new service on each access, all sharing one WebApiFactory.
        /// </summary>
        private SyneDexAuthService AuthService => new SyneDexAuthService(_webApi, new SyneDexIdentityService(_webApi));

        private Task<LogonResult> LogonAsync(string password) => AuthService.LogonAsync(
            new LogonCredentials { UserName = "tech", Password = password },
            new ServerConnection { ConnectionName = "Main", ServerUrl = _server.Url });

        [Fact]
        public async Task UserPicksAConnectionAndLogsOn()
        {
            var connection = Assert.Single(await new SyneDexConnectionService(_webApi).FetchServerConnectionsAsync(_server.Url));
            Assert.Equal("Main", connection.Name);
            Assert.Equal("5.18.3.0", connection.ProductVersion);
            Assert.EndsWith("api/Main", connection.UrlLink);

            var result = await LogonAsync("Field#2024");
            Assert.True(result.Notification.IsValid(), result.Notification.ToString());
            Assert.Equal("bearer", result.AuthToken.TokenType);
            Assert.True(result.AuthToken.ExpiresIn > 0);
            Assert.NotNull(result.AuthToken.RefreshToken);
            Assert.Equal(101, result.Identity.StaffMemberId);
        }

        [Fact]
        public async Task WrongPasswordIsRefusedWithTheServersReason()
        {
            var result = await LogonAsync("guess");
            Assert.Null(result.AuthToken);
            Assert.Contains("The user name or password is incorrect.", result.Notification.ToString());
        }

        [Fact]
        public async Task RefusedAccessTokenIsRefreshedOnceAndTheCallRetried()
        {
            var token = (await LogonAsync("Field#2024")).AuthToken;
            // Pairs the real refresh token with a bogus access token, so the first request is
            // refused and the client has to refresh before retrying.
            var context = new AuthOperation(new AuthContext(_server.Url, "Main", token.TokenType, "expired", token.RefreshToken));

            using (var client = _webApi.CreateAuthRestClient(context))
            {
                var identity = await client.GetEntity(new RestRequest("api/Main/Identity"));
                Assert.True(identity.IsValid(), identity.GetFailureMessage());
            }
            // The context records the refresh: a new access token and a new refresh token in place
            // of the used one.
            Assert.True(context.Data.ContextUpdated);
            Assert.NotEqual("expired", context.Data.AuthAccessToken);
            Assert.NotEqual(token.RefreshToken, context.Data.AuthRefreshToken);
        }
    }
}

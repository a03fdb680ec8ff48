using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using AndroidHost;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.WorkManager;
using VelnoVel.Mobile.WorkManager.Repositories;
using Xunit;

namespace StartTests
{
    /// <summary>
    /// The server stand-in on 127.0.0.1 (port 0) and the app started by the host on an empty data folder, as on a fresh
    /// install. The device is one per process, so the three jobs share it and each first does the jobs before it.
    /// </summary>
    public sealed class FreshInstall : IDisposable
    {
        private readonly Process _server;
        private int _jobsDone;

        public FreshInstall()
        {
            var output = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            var dll = Path.Combine(output.Parent.Parent.Parent.Parent.Parent.FullName, "stubs", "Server", "bin", output.Parent.Name, output.Name, "Server.dll");
            _server = Process.Start(new ProcessStartInfo("dotnet") { ArgumentList = { dll, "--port", "0" }, RedirectStandardOutput = true });
            var firstLine = _server.StandardOutput.ReadLine() ?? throw new InvalidOperationException("The server stand-in did not start: " + dll);
            _ = _server.StandardOutput.ReadToEndAsync();
            ServerUrl = firstLine.Substring(firstLine.LastIndexOf("http://", StringComparison.Ordinal)).Trim() + "/";
            Host = new Host(Directory.CreateTempSubdirectory("start-tests").FullName);
        }

        public Host Host { get; }

        public string ServerUrl { get; }

        public IOfflineStore Store => Mxp.IoC.Resolve<IOfflineStore>();

        /// <summary>Reads the screen until it shows the text (at most 20 s) and returns it.</summary>
        public string WaitFor(string text)
        {
            var deadline = DateTime.UtcNow.AddSeconds(20);
            string screen;
            while (!(screen = Host.Screen()).Contains(text) && DateTime.UtcNow < deadline)
                Thread.Sleep(100);
            Assert.Contains(text, screen);
            return screen;
        }

        /// <summary>Job 1: the first screen asks for the profile; Next saves it and opens the connection screen.</summary>
        public void Profile()
        {
            if (_jobsDone >= 1)
                return;
            WaitFor("title \"Add user profile\"");
            Host.Do("type user_profile_first_name John");
            Host.Do("type user_profile_last_name Smith");
            Host.Do("tap user_profile_next");
            WaitFor("title \"Add connection\"");
            _jobsDone = 1;
        }

        /// <summary>Job 2: the server's connections are fetched from the address typed; Next saves the connection and asks to log on.</summary>
        public void Connection()
        {
            Profile();
            if (_jobsDone >= 2)
                return;
            Host.Do("type connection_server_url " + ServerUrl);
            Host.Do("tap connection_refresh");
            WaitFor("connection_server_connection TextView \"Main\"");
            Host.Do("type connection_name Plant");
            Host.Do("tap connection_next");
            WaitFor("dialog \"Log on\"");
            _jobsDone = 2;
        }

        /// <summary>Job 3: a wrong password is refused with the server's message; the right one opens the work list.</summary>
        public void LogOn()
        {
            Connection();
            if (_jobsDone >= 3)
                return;
            Host.Do("type login_user_name tech");
            Host.Do("type login_password wrong");
            Host.Do("tap login_logon");
            WaitFor("The user name or password is incorrect.");
            Host.Do("dialog OK");
            Host.Do("type login_password Field#2024");
            Host.Do("tap login_logon");
            WaitFor("title \"Work list\"");
            _jobsDone = 3;
        }

        public void Dispose()
        {
            _server.Kill();
            _server.Dispose();
        }
    }

    public class FirstRunTests : IClassFixture<FreshInstall>
    {
        private readonly FreshInstall _app;

        public FirstRunTests(FreshInstall app)
        {
            _app = app;
        }

        [Fact]
        public void New_user_fills_the_profile_and_it_is_saved()
        {
            _app.Profile();

            var profile = _app.Store.UserProfiles.FetchSingleUserProfileAsync(new Notification()).Result;
            Assert.Equal(("John", "Smith"), (profile.FirstName, profile.LastName));
        }

        [Fact]
        public void Connection_to_the_server_is_added_with_the_server_connection_picked()
        {
            _app.Connection();

            var profile = _app.Store.UserProfiles.FetchSingleUserProfileAsync(new Notification()).Result;
            var connection = _app.Store.UserProfileConnections.FetchUserProfileConnectionAsync(profile.LastActiveConnectionId.Value, new Notification()).Result;
            Assert.Equal(("Plant", "Main", _app.ServerUrl, "5.18.3.0"), (connection.Name, connection.ServerConnectionName, connection.ServerUrl, connection.ServerVersion));
        }

        [Fact]
        public void User_logs_on_and_the_first_sync_fills_the_work_list()
        {
            _app.LogOn();

            _app.Host.Do("menu WorkOrders_FetchWorkOrders");
            var screen = _app.WaitFor("WO1001 |");
            Assert.Contains("Pump P-101 leaks at the mechanical seal.", screen);
            Assert.True(Mxp.App.State().ActiveUserProfileConnection.IsLoggedIn);
        }
    }
}

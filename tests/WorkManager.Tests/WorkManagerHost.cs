/*
 * Starts a test server process on a port the OS picks, boots the app without UI through
 * TestBootstrapper, then signs user tech on to connection Main. xUnit creates one WorkManagerHost
 * for the Work Manager collection and hands it to each test class in it. Test parallelization is
 * off, so the offline store, the server process and the static recorders (Notifier, SyncRequests,
 * TestUi.Instance) carry over from one test to the next. Tests drive the app, call SyncAsync to
 * force a sync pass, and then read the server's persisted JSON through ServerState or rewrite it
 * with ChangeServerState. The other classes are the platform services the container is given in
 * place of a device: in-memory settings, a temp-folder file system, a UI that records and answers
 * prompts, and proxies that do nothing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using VelnoVel.Core;
using VelnoVel.Core.Logging;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Device;
using VelnoVel.Mobile.Core.Logging;
using VelnoVel.Mobile.Core.Navigation;
using VelnoVel.Mobile.Core.Notifications;
using VelnoVel.Mobile.Core.Notifications.Alerts;
using VelnoVel.Mobile.Core.Notifications.Confirmations;
using VelnoVel.Mobile.Core.Notifications.Toasts;
using VelnoVel.Mobile.Core.Platform;
using VelnoVel.Mobile.Core.Plugins;
using VelnoVel.Mobile.Core.Views;
using VelnoVel.Mobile.Plugins.Auth;
using VelnoVel.Mobile.Plugins.Network;
using VelnoVel.Mobile.Plugins.Pdf;
using VelnoVel.Mobile.Plugins.Storage;
using VelnoVel.Mobile.WorkManager;
using VelnoVel.Mobile.WorkManager.Commands;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Pdf;
using VelnoVel.Mobile.WorkManager.Plugins;
using VelnoVel.Mobile.WorkManager.Repositories;
using VelnoVel.Mobile.WorkManager.Sync;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WorkManagerTests
{
    /// <summary>
    /// Test classes marked [Collection(AppCollection.Name)] share a single WorkManagerHost, which
    /// xUnit creates before the first of them runs and disposes after the last.
    /// </summary>
    [CollectionDefinition(Name)]
    public class AppCollection : ICollectionFixture<WorkManagerHost>
    {
        /// <summary>
        /// Both the collection definition and every [Collection] attribute refer to this constant,
        /// so the shared host is tied to this one name.
        /// </summary>
        public const string Name = "Work Manager";
    }

    /// <summary>
    /// The server stand-in on a free port of 127.0.0.1, and the app started as its start chain starts it, without UI:
    /// bootstrapper (container, IoCSharedModule, storage/network/auth plugins), then App.Start (database, state, sync
    /// monitor). User tech logs on to connection Main through the app's own command.
    /// </summary>
    public sealed class WorkManagerHost : IAsyncLifetime
    {
        /// <summary>
        /// Static, so the temp folder is created once per test process; the server state file,
        /// local storage and Downloads all live under it.
        /// </summary>
        internal static readonly string Folder = Directory.CreateTempSubdirectory("workmanager-tests").FullName;
        /// <summary>
        /// The server is started with --state pointing here, and ServerState and ChangeServerState
        /// read and rewrite this same file.
        /// </summary>
        private readonly string _serverState = Path.Combine(Folder, "server.json");
        /// <summary>
        /// Replaced on each StartServer call, so after ChangeServerState it refers to the restarted
        /// process.
        /// </summary>
        private Process _server;

        /// <summary>
        /// Resolved from the container after bootstrapping; tests use it to read and write the
        /// app's offline database directly.
        /// </summary>
        public IOfflineStore Store { get; private set; }
        /// <summary>
        /// Its Id is set by the save command in InitializeAsync, and tests use Connection.Id.Value
        /// to scope work order fetches and saves to this connection.
        /// </summary>
        public UserProfileConnection Connection { get; private set; }
        /// <summary>
        /// Static because TestBootstrapper registers this instance as ISyncNotifier before any host
        /// instance exists; SyncAsync reads its failure state and Status after each pass.
        /// </summary>
        public static TestSyncNotifier Notifier { get; } = new TestSyncNotifier();
        /// <summary>
        /// Filled by RecordingSyncManager whenever the app schedules a background sync, so tests
        /// can see those requests without a scheduler running.
        /// </summary>
        public static List<SyncOptions> SyncRequests { get; } = new List<SyncOptions>();

        /// <summary>
        /// Order matters: the server must be running before the app starts, the bootstrapper must
        /// run before Store can be resolved, and the profile must be saved before the connection
        /// can refer to its Id.
        /// </summary>
        public async Task InitializeAsync()
        {
            // Port "0" lets the OS choose a free port; the actual URL is only known from the
            // server's first output line.
            var firstLine = StartServer("0");

            // Registers the test bootstrapper so the loader on the next line builds and
            // initialises it instead of a platform one.
            Mxp.RegisterBootstrapper<TestBootstrapper>();
            MxpBootstrapperLoader.Load().Initialize(false);

            Store = Mxp.IoC.Resolve<IOfflineStore>();
            // Saving assigns profile.Id, which the connection below needs as its UserProfileId.
            var profile = new UserProfile { Name = "Tech", FirstName = "John", LastName = "Smith" };
            // AssertValid fails the whole fixture if the store refuses the profile, so no test
            // runs against a half-built host.
            AssertValid(await Store.UserProfiles.SaveUserProfileAsync(profile));
            Connection = new UserProfileConnection
            {
                UserProfileId = profile.Id.Value, Name = "Main", ServerConnectionName = "Main", ConnectionUrl = "api/Main", ServerVersion = "5.18.3.0",
                ServerUrl = firstLine.Substring(firstLine.LastIndexOf("http://", StringComparison.Ordinal)).Trim() + "/",
                UserName = "tech", Password = "Field#2024"
            };
            // The connection is saved through the app's own save command rather than the store, so
            // the same steps a user's log-on takes are exercised.
            AssertValid((await Mxp.IoC.Resolve<ISaveUserProfileConnectionCommand>().ExecuteAsync(new SaveUserProfileCommandContext(Connection, true))).Notification);
        }

        /// <summary>
        /// Starts the server and returns its first output line; the caller decides whether it needs
        /// the URL in it.
        /// </summary>
        private string StartServer(string port)
        {
            // The trailing separator is trimmed so that Name is the last folder of the test output
            // (the target framework folder) and Parent.Name is the build configuration.
            var output = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            // Five parents up from bin/<configuration>/<framework> inside the test project is the
            // folder that holds tests; the server DLL is taken from stubs/Server with the same
            // configuration and framework folders as the tests.
            var dll = Path.Combine(output.Parent.Parent.Parent.Parent.Parent.FullName, "stubs", "Server", "bin", output.Parent.Name, output.Name, "Server.dll");
            // Standard output is redirected so that the first line can be read for the URL.
            _server = Process.Start(new ProcessStartInfo("dotnet") { ArgumentList = { dll, "--port", port, "--state", _serverState }, RedirectStandardOutput = true });
            // ReadLine returns null if the process exits before writing anything, and that is
            // turned into an exception that names the DLL path.
            var firstLine = _server.StandardOutput.ReadLine() ?? throw new InvalidOperationException("The server stand-in did not start: " + dll);
            // The rest of the output is drained in the background, because a redirected pipe that
            // nobody reads can fill up and block the child process.
            _ = _server.StandardOutput.ReadToEndAsync();
            return firstLine;
        }

        /// <summary>
        /// Changes what the server keeps as its README says a run does: stops it, edits its state file, starts it again on its port.
        /// </summary>
        public void ChangeServerState(Action<JObject> change)
        {
            // The process must have exited before the state file is rewritten, so that its own
            // writes cannot overwrite the edit.
            _server.Kill();
            _server.WaitForExit();
            // The current state is read from disk, so that edits apply on top of everything
            // earlier tests and syncs have left.
            var state = ServerState();
            change(state);
            // The edited JSON is written back before the restart, so that the new process loads it
            // through --state.
            File.WriteAllText(_serverState, state.ToString());
            // The server restarts on the port from Connection.ServerUrl, so the URL the app
            // already stores keeps working; the new first line is not needed and is ignored.
            // Callable only after InitializeAsync has set Connection.
            StartServer(new Uri(Connection.ServerUrl).Port.ToString());
        }

        public Task DisposeAsync()
        {
            // Killing the server is the only cleanup; the temp folder is left on disk.
            _server.Kill();
            _server.Dispose();
            return Task.CompletedTask;
        }

        /// <summary>
        /// The notification's text becomes the failure message, so a refused save shows its reasons
        /// in the test output.
        /// </summary>
        public static void AssertValid(Notification notification) => Assert.True(notification.IsValid(), notification.ToString());

        /// <summary>
        /// One forced pass of the app's sync monitor (download, upload, download), which must complete without failures.
        /// </summary>
        public async Task SyncAsync()
        {
            // A pass a screen started (the work list asks for one when it opens) ends first.
            while (Mxp.App.SyncMonitor().IsSyncing)
                await Task.Delay(50);
            // SyncOptions(true) asks for a forced pass; the shared Notifier records how it went.
            await Mxp.App.SyncMonitor().ExecuteSyncAsync(new SyncOptions(true));
            // Failure text from the notifier becomes the assertion message, so the reason for a
            // failed pass appears in the test output.
            Assert.False(Notifier.HasFailed, Notifier.BuildFailureText());
            // A pass that reports no failures but has not reached Completed still fails the test.
            Assert.Equal(SyncProgressStatus.Completed, Notifier.Status);
        }

        /// <summary>
        /// What the server stand-in keeps (written after every change).
        /// </summary>
        public JObject ServerState() => JObject.Parse(File.ReadAllText(_serverState));
    }

    /// <summary>
    /// Performs the app's normal start sequence, with device and UI services replaced by the test
    /// classes in this file.
    /// </summary>
    public class TestBootstrapper : MxpBootstrapperBase
    {
        protected override void ConfigureContainer()
        {
            // The shared module is loaded first; the registrations after it add or replace the
            // platform services that a device head would supply.
            Mxp.IoC.LoadModule(new IoCSharedModule());
            // Settings live only in memory, so every test run starts with none saved.
            Mxp.IoC.RegisterSingletonInstance<ISettingsStore>(new InMemorySettingsStore());
            Mxp.IoC.RegisterSingletonInstance<IFileSystem>(new TestFileSystem());
            Mxp.IoC.RegisterSingleton<ITimerFactory, TimerFactory>();
            Mxp.IoC.RegisterSingletonInstance<IPackageInfo>(new TestPackageInfo());
            Mxp.IoC.RegisterSingletonInstance<IDispatchOnUIThread>(new InlineDispatcher());
            // A DispatchProxy over Unused, so device information calls do nothing and return a
            // completed task or null.
            Mxp.IoC.RegisterSingletonInstance(DispatchProxy.Create<IDeviceInfo, Unused>());
            // The Android head's PDF renderers, registered as its IoCAppModule does; its location presenter shows nothing here.
            Mxp.IoC.Register<IPdfTemplateListRenderer<WorkTask>, PdfWorkTaskTemplateRenderer>();
            // Renderers for task lists, spare lists and work orders with details, so PDF features
            // resolve without a device head.
            Mxp.IoC.Register<IPdfTemplateListRenderer<WorkTaskSpare>, PdfWorkTaskSpareTemplateRenderer>();
            Mxp.IoC.Register<IPdfWorkOrderWithDetailsRenderer, PdfWorkOrderWithDetailsRenderer>();
            // Location presenter calls go to the same do-nothing proxy.
            Mxp.IoC.RegisterSingletonInstance(DispatchProxy.Create<ILocationPresenter, Unused>());
            // The host's static notifier instance is registered, so SyncAsync can read what each
            // sync pass reported.
            Mxp.IoC.RegisterSingletonInstance<ISyncNotifier>(WorkManagerHost.Notifier);
            // Background sync requests are recorded into WorkManagerHost.SyncRequests instead of
            // being scheduled.
            Mxp.IoC.RegisterSingletonInstance<IBackgroundSyncManager>(new RecordingSyncManager());
            // One TestUi instance serves as user interaction, toast presenter and view presenter,
            // so a single object records all prompts, toasts and navigation.
            Mxp.IoC.RegisterSingletonInstance<IUserInteraction>(TestUi.Instance);
            Mxp.IoC.RegisterSingletonInstance<IToastNotificationPresenter<ToastNotification>>(TestUi.Instance);
            Mxp.IoC.RegisterSingletonInstance<IMxpViewPresenter>(TestUi.Instance);
            // The real navigation service is kept; its requests reach TestUi.Show, which is how
            // OpenAsync later finds screen parameters.
            Mxp.IoC.RegisterSingleton<IAppNavigationService, AppNavigationService>();
        }

        /// <summary>
        /// Nothing to configure: every platform service is registered in ConfigureContainer.
        /// </summary>
        protected override void ConfigurePlatform()
        {
        }

        /// <summary>
        /// The app is created as the Android build with AppType Test, and its settings come from
        /// the in-memory store registered above.
        /// </summary>
        protected override IMxpApp CreateApp() =>
            new App(new AppSettings(Mxp.Platform.SettingsStore), new MxpAppUpdater(), PlatformMoniker.Android) { AppType = MxpAppType.Test };

        protected override IMxpInsights CreateInsights()
        {
            // Insights are started on a NullInsightsPlatform.
            var insights = new MxpInsights();
            insights.Start(new NullInsightsPlatform());
            return insights;
        }

        protected override ILogger CreateLogger() => LogProvider.GetLogger("Work Manager tests");

        protected override IMxpPluginManager CreatePluginManager() => new MxpFilePluginManager(new List<string> { ".Android" });

        protected override void LoadPlugins(IMxpPluginManager pluginManager)
        {
            // Plugins are loaded in this order: storage, network, auth, then the feature plugins.
            pluginManager.LoadPlugin<StoragePluginLoader>();
            pluginManager.LoadPlugin<NetworkPluginLoader>();
            pluginManager.LoadPlugin<AuthPluginLoader>();
            pluginManager.LoadPlugin<PdfPluginLoader>();
            pluginManager.LoadPlugin<MessagingPluginLoader>();
            pluginManager.LoadPlugin<ExternalMapsPluginLoader>();
            pluginManager.LoadPlugin<MediaPluginLoader>();
            pluginManager.LoadPlugin<LocationPluginLoader>();
            pluginManager.LoadPlugin<VelnoVel.Mobile.Plugins.SignaturePad.SignaturePadPluginLoader>();
        }
    }

    /// <summary>
    /// A notifier that keeps the base class's sync tracking but does no screen refresh and shows no
    /// progress alert.
    /// </summary>
    public class TestSyncNotifier : SyncNotifierBase
    {
        public override void Refresh()
        {
        }

        protected override void ShowProgressAlert()
        {
        }
    }

    public class RecordingSyncManager : IBackgroundSyncManager
    {
        /// <summary>
        /// Each scheduled request is appended to the static list; nothing removes entries, so the
        /// list grows across tests.
        /// </summary>
        public void ScheduleBackgroundSync(SyncOptions syncOptions) => WorkManagerHost.SyncRequests.Add(syncOptions);
    }

    /// <summary>
    /// Maps the app's storage folders onto the test temp folder.
    /// </summary>
    public class TestFileSystem : IFileSystem
    {
        /// <summary>
        /// A new TestExternalStorage on each access; only its Downloads folder is backed by a real
        /// directory.
        /// </summary>
        public IExternalStorage ExternalStorage => new TestExternalStorage();
        /// <summary>
        /// A new folder object for Folder/local on each access; this getter does not create the
        /// directory.
        /// </summary>
        public IFolder LocalStorage => new FileSystemFolder(Path.Combine(WorkManagerHost.Folder, "local"));
        /// <summary>
        /// Roaming storage is not available here, so this is always null.
        /// </summary>
        public IFolder RoamingStorage => null;
        /// <summary>
        /// Gives null instead of throwing when no file exists at the path.
        /// </summary>
        public Task<IFile> GetFileFromPathAsync(string path, System.Threading.CancellationToken cancellationToken = default) =>
            Task.FromResult<IFile>(File.Exists(path) ? new FileSystemFile(path) : null);
        /// <summary>
        /// Gives null instead of throwing when no directory exists at the path.
        /// </summary>
        public Task<IFolder> GetFolderFromPathAsync(string path, System.Threading.CancellationToken cancellationToken = default) =>
            Task.FromResult<IFolder>(Directory.Exists(path) ? new FileSystemFolder(path) : null);
    }

    /// <summary>
    /// The phone's shared folders: only Downloads, where the app drops the files it opens or e-mails.
    /// </summary>
    public class TestExternalStorage : IExternalStorage
    {
        /// <summary>
        /// CreateDirectory makes Downloads on first access and returns the existing one after that.
        /// </summary>
        public IFolder Downloads => new FileSystemFolder(Directory.CreateDirectory(Path.Combine(WorkManagerHost.Folder, "Downloads")).FullName);
        /// <summary>
        /// Only Downloads exists; Movies, Music and Pictures are always null.
        /// </summary>
        public IFolder Movies => null;
        public IFolder Music => null;
        public IFolder Pictures => null;
    }

    /// <summary>
    /// A host without a UI thread: dispatched work runs on the calling thread.
    /// </summary>
    public class InlineDispatcher : IDispatchOnUIThread
    {
        /// <summary>
        /// Always reports being on the UI thread.
        /// </summary>
        public bool IsOnUIThread => true;
        /// <summary>
        /// Invoke runs the action synchronously on the caller's thread.
        /// </summary>
        public void Invoke(Action action) => action();
        /// <summary>
        /// InvokeAsync runs the action on the thread pool and returns that task.
        /// </summary>
        public Task InvokeAsync(Action action) => Task.Run(action);
        /// <summary>
        /// BeginInvoke starts the action on the thread pool and does not wait for it.
        /// </summary>
        public void BeginInvoke(Action action) => Task.Run(action);
    }

    public class TestPackageInfo : IPackageInfo
    {
        /// <summary>
        /// A fixed package version for the app to report.
        /// </summary>
        public PackageVersion GetPackageVersion() => new PackageVersion("2.0.0", "1");
    }

    public class InMemorySettingsStore : ISettingsStore
    {
        /// <summary>
        /// Values are stored as objects, so value types are boxed and the reads below unbox them.
        /// </summary>
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        public void Clear() => _values.Clear();
        public bool Contains(string key) => _values.ContainsKey(key);
        /// <summary>
        /// An absent key gives default(T); a value stored as another type throws
        /// InvalidCastException on the cast.
        /// </summary>
        public T GetValue<T>(string key) => _values.TryGetValue(key, out var v) ? (T)v : default(T);
        /// <summary>
        /// Returns true when the key already existed, which means the call replaced a value rather
        /// than adding one.
        /// </summary>
        public bool InsertOrUpdate<T>(string key, T value) { var existed = Contains(key); _values[key] = value; return existed; }
        public bool Remove(string key) => _values.Remove(key);
        /// <summary>
        /// Nothing is persisted, so Save has nothing to do.
        /// </summary>
        public void Save() { }
        public bool TryGetValue<T>(string key, out T value, T @default = default(T))
        {
            // An absent key gives the caller's default.
            value = _values.TryGetValue(key, out var v) ? (T)v : @default;
            // Returns whether the key exists, independent of the value written to the out
            // parameter.
            return _values.ContainsKey(key);
        }
    }

    /// <summary>
    /// The user's side of the screens: alerts and toasts shown and navigation requests made are recorded;
    /// confirmations are answered with Confirm, input prompts with InputText, option prompts with OptionIndex.
    /// </summary>
    public class TestUi : IUserInteraction, IToastNotificationPresenter<ToastNotification>, IMxpViewPresenter
    {
        /// <summary>
        /// A single shared instance: the bootstrapper registers it under three interfaces, and
        /// tests reach it through TestUi.Instance.
        /// </summary>
        public static TestUi Instance { get; } = new TestUi();
        /// <summary>
        /// Alert messages in the order they were shown; tests assert this list is empty to show
        /// that no error reached the user.
        /// </summary>
        public List<string> Alerts { get; } = new List<string>();
        public List<string> Toasts { get; } = new List<string>();
        /// <summary>
        /// Every navigation request, back requests included; the last request for a screen key
        /// supplies that screen's parameters.
        /// </summary>
        public List<NavigationRequest> Requests { get; } = new List<NavigationRequest>();
        /// <summary>
        /// True by default, so confirmations are accepted unless a test sets this to false.
        /// </summary>
        public bool Confirm { get; set; } = true;
        /// <summary>
        /// Null makes input prompts report cancel.
        /// </summary>
        public string InputText { get; set; }
        /// <summary>
        /// Null makes option prompts report cancel.
        /// </summary>
        public int? OptionIndex { get; set; }

        /// <summary>
        /// Restores the default answers and empties the recorded lists; test class constructors
        /// call this so that no answers or records carry over between tests.
        /// </summary>
        public void Clear()
        {
            Alerts.Clear();
            Toasts.Clear();
            Requests.Clear();
            Confirm = true;
            InputText = null;
            OptionIndex = null;
        }

        /// <summary>
        /// Records only the message; title and button text are dropped.
        /// </summary>
        public Task AlertAsync(string message, string title = "", string okButton = "OK") { Alerts.Add(message); return Task.CompletedTask; }
        public Task<bool> ConfirmAsync(string message, string title = "", string okButton = "OK", string cancelButton = "Cancel") => Task.FromResult(Confirm);
        /// <summary>
        /// A three-button confirmation answers Yes when Confirm is true and No when it is false;
        /// Maybe is never given.
        /// </summary>
        public Task<ConfirmThreeButtonsResponse> ConfirmThreeButtonsAsync(string message, string title = null, string positive = "Yes", string negative = "No", string neutral = "Maybe") =>
            Task.FromResult(Confirm ? ConfirmThreeButtonsResponse.Yes : ConfirmThreeButtonsResponse.No);
        /// <summary>
        /// Ok is true exactly when InputText is set, and the text comes back unchanged.
        /// </summary>
        public Task<InputResponse> InputAsync(string message, string placeholder = null, string title = null, string okButton = "OK", string cancelButton = "Cancel", string initialText = null) =>
            Task.FromResult(new InputResponse { Ok = InputText != null, Text = InputText });
        /// <summary>
        /// The result carries OptionIndex, and its second argument is true when OptionIndex is
        /// null.
        /// </summary>
        public Task<SingleOptionPromptResult> SingleOptionPromptAsync(string title, List<string> options) =>
            Task.FromResult(new SingleOptionPromptResult(OptionIndex, OptionIndex == null));
        /// <summary>
        /// Records the toast message; wizard tests read the last one to see why a step was refused.
        /// </summary>
        public Task ShowAsync(ToastNotification toast) { Toasts.Add(toast.Message); return Task.CompletedTask; }
        /// <summary>
        /// Records the request and reports it as shown, without creating any view.
        /// </summary>
        public bool Show(NavigationRequest request) { Requests.Add(request); return true; }
        /// <summary>
        /// Back navigation is recorded in the same list; OpenAsync skips these entries.
        /// </summary>
        public bool Close(GoBackNavigationRequest request) { Requests.Add(request); return true; }
        /// <summary>
        /// Presentation hints have no effect.
        /// </summary>
        public void ChangePresentation(IMxpPresentationHint hint) { }
    }

    /// <summary>
    /// A platform part the tests never call, or one that only shows something (its tasks are done at once).
    /// </summary>
    public class Unused : DispatchProxy
    {
        /// <summary>
        /// Methods that return Task get a completed task, so awaiting them does not hang; any other
        /// return type gets null.
        /// </summary>
        protected override object Invoke(MethodInfo targetMethod, object[] args) => targetMethod.ReturnType == typeof(Task) ? Task.CompletedTask : null;
    }
}

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VelnoVel.Core.Logging;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Bootstrap;
using VelnoVel.Mobile.Core.Device;
using VelnoVel.Mobile.Core.Logging;
using VelnoVel.Mobile.Core.Navigation;
using VelnoVel.Mobile.Core.Notifications;
using VelnoVel.Mobile.Core.Notifications.Alerts;
using VelnoVel.Mobile.Core.Notifications.Confirmations;
using VelnoVel.Mobile.Core.Platform;
using VelnoVel.Mobile.Core.Plugins;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.Core.Views;
using MobileCore.Tests.Plugins;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MobileCore.Tests
{
    /// <summary>
    /// A bootstrapper as a platform head writes one, with in-memory platform parts; it records the order of its hooks.
    /// </summary>
    public class TestBootstrapper : MxpAppBootstrapperBase, IBootstrapListener
    {
        /// <summary>
        /// The version goes to FixedPackageInfo, which is registered in ConfigureContainer.
        /// </summary>
        public TestBootstrapper(string version = "1.0.0") => Version = version;

        public List<string> Steps { get; } = new List<string>();
        /// <summary>
        /// Modules added here are loaded last in ConfigureContainer, so their registrations replace
        /// earlier ones.
        /// </summary>
        public List<IoCModuleBase> ExtraModules { get; } = new List<IoCModuleBase>();
        /// <summary>
        /// Tests may set this to null to make start-up fail at the insights step.
        /// </summary>
        public IMxpInsights Insights { get; set; } = new MxpInsights();
        public string Version { get; }

        public void OnComplete(bool result) => Steps.Add("complete:" + result);
        public void OnProgressUpdate(int value) => Steps.Add("progress:" + value);

        protected override void ConfigureContainer()
        {
            Steps.Add(nameof(ConfigureContainer));
            // The base registrations come first, so the in-memory services and extra modules
            // registered afterwards take their place.
            base.ConfigureContainer();
            Mxp.IoC.RegisterSingletonInstance<ISettingsStore>(new InMemorySettingsStore());
            Mxp.IoC.RegisterSingletonInstance<IPackageInfo>(new FixedPackageInfo(Version));
            Mxp.IoC.RegisterSingletonInstance<IDeviceInfo>(new TestDeviceInfo());
            Mxp.IoC.RegisterSingletonInstance<IUserInteraction>(new ScriptedUserInteraction());
            Mxp.IoC.RegisterSingletonInstance<IMxpAppSettingsDefaults>(new TestSettingsDefaults());
            foreach (var module in ExtraModules)
                Mxp.IoC.LoadModule(module);
        }

        protected override void ConfigurePlatform() => Steps.Add(nameof(ConfigurePlatform));

        protected override IMxpApp CreateApp()
        {
            Steps.Add(nameof(CreateApp));
            return new TestApp(new TestSettings(Mxp.Platform.SettingsStore), new MxpAppUpdater());
        }

        protected override IMxpInsights CreateInsights()
        {
            Steps.Add(nameof(CreateInsights));
            // The null-conditional call lets a null Insights pass through unchanged, and
            // Initialize then rejects it.
            Insights?.Start(new NullInsightsPlatform());
            return Insights;
        }

        protected override ILogger CreateLogger()
        {
            Steps.Add(nameof(CreateLogger));
            return LogProvider.GetLogger("Test");
        }

        protected override IMxpPluginManager CreatePluginManager()
        {
            Steps.Add(nameof(CreatePluginManager));
            // The ".Android" suffix lets the manager find the sample plugin's platform half in
            // MobileCore.Tests.Android.
            return new MxpFilePluginManager(new List<string> { ".Android" });
        }

        protected override IMxpPluginConfiguration LoadPluginConfiguration(Type plugin)
        {
            // The shared SampleConfiguration goes to the sample loader; other plugin types fall
            // back to the base lookup.
            return plugin == typeof(SamplePluginLoader) ? SampleConfiguration.Instance : base.LoadPluginConfiguration(plugin);
        }

        protected override void LoadPlugins(IMxpPluginManager pluginManager)
        {
            Steps.Add(nameof(LoadPlugins));
            pluginManager.LoadPlugin<SamplePluginLoader>();
        }

        /// <summary>
        /// Not recorded in Steps, so it does not appear in the expected start-up order.
        /// </summary>
        protected override IResourceLoader CreateResourceLoader() =>
            new ResourceLoaderAdapter(VelnoVel.Mobile.Core.Resources.CoreResources.ResourceManager);

        protected override IMxpViewPresenter CreateViewPresenter()
        {
            Steps.Add(nameof(CreateViewPresenter));
            var presenter = new RecordingPresenter();
            // Registered so that tests can resolve the presenter and read what it recorded.
            Mxp.IoC.RegisterSingletonInstance<IMxpViewPresenter>(presenter);
            return presenter;
        }

        protected override void ConfigureNavigation(INavigationMapper mapper)
        {
            // The explicit mapping is added before the base call; BootstrapTests also finds the
            // attribute mapping "SampleFromAttribute" afterwards.
            mapper.AddMapping<SampleViewModel, SampleView>("SampleExplicit");
            base.ConfigureNavigation(mapper);
        }
    }

    public class TestApp : MxpAppBase
    {
        /// <summary>
        /// Declares Android as the app platform, which OnPlatform tests match against.
        /// </summary>
        public TestApp(TestSettings settings, IMxpAppUpdater updater) : base(PlatformMoniker.Android, settings, updater, "api-key") { }

        public int StartCount { get; private set; }
        public List<string> UpdatesSeen { get; } = new List<string>();

        public override void OnUpdateApp(IMxpAppUpdater updater)
        {
            base.OnUpdateApp(updater);
            // Records each update as "first:" or "update:" followed by old->new; on a first launch
            // the old version is empty.
            UpdatesSeen.Add((updater.IsFirstLaunch ? "first:" : "update:") + updater.OldVersion + "->" + updater.NewVersion);
        }

        /// <summary>
        /// Counts starts, so tests can check the app starts only once.
        /// </summary>
        protected override void OnStart() => StartCount++;
    }

    public class TestSettings : MxpAppSettings
    {
        private int _syncInterval;

        public TestSettings(ISettingsStore store) : base(store, "Test App") { }

        public int SyncIntervalMinutes
        {
            // Each read pulls the stored value, with 0 when absent, and caches it in the field
            // that WriteSetting receives by ref.
            get => _syncInterval = ReadSetting(nameof(SyncIntervalMinutes), 0);
            set => WriteSetting(ref _syncInterval, value);
        }
    }

    public class TestSettingsDefaults : IMxpAppSettingsDefaults
    {
        /// <summary>
        /// The cast assumes the app's settings are TestSettings; 15 is the default the bootstrap
        /// test expects after first launch.
        /// </summary>
        public void InsertDefaults(IMxpAppSettings settings) => ((TestSettings)settings).SyncIntervalMinutes = 15;
    }

    public class InMemorySettingsStore : ISettingsStore
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        public int SaveCount { get; private set; }
        public void Clear() => _values.Clear();
        public bool Contains(string key) => _values.ContainsKey(key);
        /// <summary>
        /// A missing key gives default(T); a value stored under a different type fails the cast.
        /// </summary>
        public T GetValue<T>(string key) => _values.TryGetValue(key, out var v) ? (T)v : default(T);
        /// <summary>
        /// Returns whether the key already existed, not whether the write succeeded.
        /// </summary>
        public bool InsertOrUpdate<T>(string key, T value) { var existed = Contains(key); _values[key] = value; return existed; }
        public bool Remove(string key) => _values.Remove(key);
        /// <summary>
        /// Nothing is persisted; Save only counts calls.
        /// </summary>
        public void Save() => SaveCount++;
        public bool TryGetValue<T>(string key, out T value, T @default = default(T))
        {
            // A missing key yields the given default, while the return value reports whether the
            // key was present.
            value = _values.TryGetValue(key, out var v) ? (T)v : @default;
            return _values.ContainsKey(key);
        }
    }

    public class FixedPackageInfo : IPackageInfo
    {
        private readonly string _version;
        public FixedPackageInfo(string version) => _version = version;
        public PackageVersion GetPackageVersion() => new PackageVersion(_version, "1");
    }

    public class TestDeviceInfo : IDeviceInfo
    {
        public string Manufacturer => "Test";
        public string Model => "Host";
        public string HardwareVersion => "1";
        public string FirmwareVersion => "1";
        public int ScreenHeight => 800;
        public int ScreenWidth => 480;
        /// <summary>
        /// Default enum values and null memory info stand for absent hardware details.
        /// </summary>
        public ScreenOrientation ScreenOrientation => default(ScreenOrientation);
        public string OperatingSystem => "test";
        public PowerSource PowerSource => default(PowerSource);
        public FormFactor FormFactor => default(FormFactor);
        public IMemoryInfo Memory => null;
    }

    /// <summary>
    /// Answers every dialog with the next scripted answer (true = positive button) and records what was shown.
    /// </summary>
    public class ScriptedUserInteraction : IUserInteraction
    {
        public Queue<bool> Answers { get; } = new Queue<bool>();
        public List<string> Shown { get; } = new List<string>();

        public Task AlertAsync(string message, string title = "", string okButton = "OK")
        {
            Shown.Add(title + ": " + message);
            return Task.CompletedTask;
        }

        public Task<bool> ConfirmAsync(string message, string title = "", string okButton = "OK", string cancelButton = "Cancel")
        {
            Shown.Add(title + "? " + message);
            // An empty queue answers false, as if the negative button were pressed.
            return Task.FromResult(Answers.Count > 0 && Answers.Dequeue());
        }

        /// <summary>
        /// The remaining dialogs return fixed answers and are not added to Shown.
        /// </summary>
        public Task<ConfirmThreeButtonsResponse> ConfirmThreeButtonsAsync(string message, string title = null, string positive = "Yes", string negative = "No", string neutral = "Maybe")
            => Task.FromResult(ConfirmThreeButtonsResponse.Cancel);

        public Task<InputResponse> InputAsync(string message, string placeholder = null, string title = null, string okButton = "OK", string cancelButton = "Cancel", string initialText = null)
            => Task.FromResult(new InputResponse());

        public Task<SingleOptionPromptResult> SingleOptionPromptAsync(string title, List<string> options)
            => Task.FromResult(new SingleOptionPromptResult(null, true));
    }

    public class RecordingPresenter : IMxpViewPresenter
    {
        public List<string> Requests { get; } = new List<string>();
        public List<IMxpPresentationHint> Hints { get; } = new List<IMxpPresentationHint>();
        /// <summary>
        /// Both methods record the request key with a prefix and report success, which
        /// NavigationTests compares in order.
        /// </summary>
        public bool Show(NavigationRequest request) { Requests.Add("show:" + request.Key); return true; }
        public bool Close(GoBackNavigationRequest request) { Requests.Add("close:" + request.Key); return true; }
        public void ChangePresentation(IMxpPresentationHint hint) => Hints.Add(hint);
    }

    public class SampleViewModel : MxpViewModel { }

    /// <summary>
    /// Maps "SampleFromAttribute" through the attribute, separately from the explicit
    /// "SampleExplicit" mapping.
    /// </summary>
    [NavigationMap("SampleFromAttribute", typeof(SampleViewModel))]
    public class SampleView : IMxpView
    {
        public object DataContext { get; set; }
        public IMxpViewModel ViewModel { get; set; }
    }

    public class SampleConfiguration : IMxpPluginConfiguration
    {
        /// <summary>
        /// One shared instance, so tests can check by reference which configuration reached each
        /// part.
        /// </summary>
        public static readonly SampleConfiguration Instance = new SampleConfiguration();
    }

}

namespace MobileCore.Tests.Plugins
{
    /// <summary>
    /// Portable half of the sample plugin; its platform half is SamplePlugin in MobileCore.Tests.Android.
    /// </summary>
    public class SamplePluginLoader : IMxpPluginLoader
    {
        public IMxpPluginConfiguration Configuration { get; private set; }
        public IMxpPlugin Platform { get; private set; }
        public void Configure(IMxpPluginConfiguration configuration) => Configuration = configuration;
        /// <summary>
        /// Asks the platform loader for the matching platform implementation; with no matching
        /// assembly the result is null.
        /// </summary>
        public void Load(IMxpPluginPlatformLoader pluginLoader) => Platform = pluginLoader.LoadPluginImpl<SamplePluginLoader>();
    }
}

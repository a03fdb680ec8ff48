/*
 * Tests for start-up of the mobile core, using TestBootstrapper. Because the bootstrapper is
 * passed as its own listener, its Steps list interleaves hook names with progress values. The
 * tests check the order of the start-up steps, the services Mxp exposes, and that MvvmCross's IoC
 * provider and logger share Mxp's container. They also cover module overrides, failure when no
 * insights exist, the loader path that adds the UI, and OnPlatform. All of them share static Mxp
 * state, which the assembly-wide setting that turns off parallel tests allows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MobileCore.Tests.Plugins;
using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.Logging;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Navigation;
using VelnoVel.Mobile.Core.Platform;
using VelnoVel.Mobile.Core.Plugins;
using VelnoVel.Mobile.Core.Threading;
using Xunit;

namespace MobileCore.Tests
{
    public class BootstrapTests
    {
        [Fact]
        public void Initialize_runs_the_start_up_steps_in_order_through_the_real_container_and_plugin_manager()
        {
            var bootstrapper = new TestBootstrapper();

            // The bootstrapper is also the IBootstrapListener, so each progress value lands in
            // Steps between the hooks. CreateViewPresenter is absent from the expected list
            // because presenter creation belongs to the UI step.
            bootstrapper.Initialize(bootstrapper);

            Assert.Equal(new[]
            {
                "ConfigureContainer", "progress:10", "CreateInsights", "CreateLogger", "progress:20",
                "ConfigurePlatform", "progress:50", "CreateApp", "CreatePluginManager", "LoadPlugins", "progress:70"
            }, bootstrapper.Steps);

            Assert.IsType<TestApp>(Mxp.App);
            Assert.Same(Mxp.App.Settings, Mxp.IoC.Resolve<IMxpAppSettings>());
            Assert.NotNull(Mxp.Messenger);
            // MvvmCross keeps the wrapped container in a private field, read here by reflection to
            // prove it is the same object as Mxp.IoC.
            Assert.Same(Mxp.IoC, GetField(Mvx.IoCProvider, "_container"));
            Assert.Same(Mvx.IoCProvider, Mxp.IoC.Resolve<IMvxIoCProvider>());
            // MvxLog.Instance is a non-public static property, so reflection is used to compare it
            // with the logger registered in Mxp.IoC.
            var mvxLog = typeof(IMvxLog).Assembly.GetType("MvvmCross.Logging.MvxLog")
                .GetProperty("Instance", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Assert.Same(Mxp.IoC.Resolve<IMvxLog>(), mvxLog);

            // The sample plugin's platform half was found in MobileCore.Tests.Android, configured and loaded.
            var loader = Assert.IsType<SamplePluginLoader>(Mxp.IoC.Resolve<IMxpPluginManager>().PluginLoaders.Single());
            Assert.Same(SampleConfiguration.Instance, loader.Configuration);
            Assert.Equal("MobileCore.Tests.Android", loader.Platform.GetType().Assembly.GetName().Name);
            Assert.Same(loader.Platform, Mxp.IoC.Resolve<IMxpPlugin>());
            Assert.Same(SampleConfiguration.Instance, Mxp.IoC.Resolve<IMxpPluginConfiguration>());
        }

        [Fact]
        public void Registrations_made_after_the_core_module_replace_the_core_ones()
        {
            var bootstrapper = new TestBootstrapper();
            Assert.IsType<NavigationSerializer>(Resolve<INavigationSerializer>(bootstrapper, withOverride: false));

            // A new bootstrapper is needed because ExtraModules must be filled before Initialize;
            // ConfigureContainer loads them after the core registrations.
            var overridden = Resolve<INavigationSerializer>(new TestBootstrapper(), withOverride: true);

            Assert.IsType<OverridingModule.UpperCaseSerializer>(overridden);
            // Only the overridden service changes; other core registrations such as the delayer
            // stay in place.
            Assert.IsType<AsyncDelayer>(Mxp.IoC.Resolve<IAsyncDelayer>());
        }

        [Fact]
        public void Initialize_stops_when_no_insights_are_created()
        {
            // With Insights null, CreateInsights returns null. Initialize throws before CreateApp
            // ever runs.
            var bootstrapper = new TestBootstrapper { Insights = null };

            var ex = Assert.Throws<MxpException>(() => bootstrapper.Initialize(bootstrapper));

            Assert.Equal("Mxp.Insights could not be created", ex.Message);
            Assert.DoesNotContain("CreateApp", bootstrapper.Steps);
        }

        [Fact]
        public void The_loader_initializes_once_adds_the_UI_and_starts_the_app_once()
        {
            // The bootstrapper type is registered, and the loader below creates and runs it with
            // the version it is given.
            Mxp.RegisterBootstrapper<TestBootstrapper>();

            var loader = MxpBootstrapperLoader.Load("2.0.0");
            Assert.True(loader.Initialize(false));
            var app = (TestApp)Mxp.App;
            Assert.True(app.IsStarted);
            Assert.True(MxpBootstrapperLoader.HasExecuted);
            // Before the UI step the explicit mapping is not there yet, because
            // ConfigureNavigation runs with the UI.
            Assert.Null(Mxp.IoC.Resolve<INavigationMapper>().ResolveMapping("SampleExplicit"));

            // After the UI is added, the asserts check that the app and presenter were each
            // created once and the app started once, so this step reuses the existing app.
            MxpBootstrapperLoader.InitialiseUI(null);

            var steps = ((TestBootstrapper)loader.Bootstrapper).Steps;
            Assert.Equal(1, steps.Count(step => step == "CreateApp"));
            Assert.Equal(1, steps.Count(step => step == "CreateViewPresenter"));
            Assert.Equal(1, app.StartCount);
            Assert.Same(app, Mxp.App);
            var mapper = Mxp.IoC.Resolve<INavigationMapper>();
            Assert.Equal(typeof(SampleView), mapper.ResolveMapping("SampleExplicit").View);
            Assert.Equal(typeof(SampleViewModel), mapper.ResolveMapping("SampleFromAttribute").ViewModel);

            // First launch: the defaults were inserted and the installed version stored.
            Assert.True(app.IsFirstLaunch);
            // First launch has no old version, which gives "first:->2.0.0".
            Assert.Equal(new[] { "first:->2.0.0" }, app.UpdatesSeen);
            // 15 is the value TestSettingsDefaults.InsertDefaults writes; defaults are inserted
            // only on first launch.
            Assert.Equal(15, ((TestSettings)app.Settings).SyncIntervalMinutes);
            Assert.Equal("2.0.0", app.Settings.Version);
        }

        [Fact]
        public void OnPlatform_runs_the_action_when_the_moniker_covers_the_app_platform()
        {
            // Null means no listener.
            new TestBootstrapper().Initialize(null);
            var runs = new List<PlatformMoniker>();

            // TestApp declares PlatformMoniker.Android, so All covers it and iOS does not; only
            // the first action runs.
            Mxp.Platform.OnPlatform(PlatformMoniker.All, () => runs.Add(PlatformMoniker.All));
            Mxp.Platform.OnPlatform(PlatformMoniker.iOS, () => runs.Add(PlatformMoniker.iOS));

            Assert.Equal(new[] { PlatformMoniker.All }, runs);
        }

        /// <summary>
        /// Modules are added before Initialize because ConfigureContainer reads ExtraModules only
        /// during start-up.
        /// </summary>
        private static T Resolve<T>(TestBootstrapper bootstrapper, bool withOverride) where T : class
        {
            if (withOverride)
                bootstrapper.ExtraModules.Add(new OverridingModule());
            bootstrapper.Initialize(null);
            return Mxp.IoC.Resolve<T>();
        }

        private static object GetField(object target, string name) =>
            target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);

        /// <summary>
        /// Registers a subclass of the core serializer, so the resolved type shows which
        /// registration won.
        /// </summary>
        private class OverridingModule : IoCModuleBase
        {
            protected override void Load(IDependencyContainerBuilder builder) =>
                builder.Register<INavigationSerializer, UpperCaseSerializer>();

            public class UpperCaseSerializer : NavigationSerializer
            {
            }
        }
    }
}

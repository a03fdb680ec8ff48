/*
 * Tests for MxpFilePluginManager, which finds a loader's platform half in assemblies matching its
 * suffix list. The constructor starts the app so that Mxp.IoC exists for SamplePlugin.Load to
 * register into.
 */
using System;
using MobileCore.Tests.Plugins;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Plugins;
using Xunit;

namespace MobileCore.Tests
{
    public class PluginTests
    {
        public PluginTests() => new TestBootstrapper().Initialize(null);

        [Fact]
        public void The_platform_plugin_gets_the_configuration_for_its_own_type_before_the_loaders()
        {
            var own = new SampleConfiguration();
            var manager = new MxpFilePluginManager(new System.Collections.Generic.List<string> { ".Droid", ".Android" })
            {
                // The callback hands out configuration by type: the shared instance for the
                // loader, and a separate one for the platform half, matched by its name.
                ConfigurationCallback = type => type == typeof(SamplePluginLoader) ? SampleConfiguration.Instance
                    : type.Name == "SamplePlugin" ? own : null
            };

            manager.LoadPlugin<SamplePluginLoader>();
            // Loading the same loader twice still leaves a single loader, as the next line
            // asserts.
            manager.LoadPlugin<SamplePluginLoader>();

            var loader = (SamplePluginLoader)Assert.Single(manager.PluginLoaders);
            Assert.Same(SampleConfiguration.Instance, loader.Configuration);
            // The platform half registers the configuration it was given, so seeing "own" here
            // proves it got the configuration meant for its own type.
            Assert.Same(own, Mxp.IoC.Resolve<IMxpPluginConfiguration>());
        }

        [Fact]
        public void A_loader_without_platform_half_gets_no_plugin_and_a_type_that_is_no_loader_is_refused()
        {
            // With only ".iOS" no platform assembly matches, so LoadPluginImpl returns null. A
            // type that is not a loader throws, and nothing is recorded.
            var manager = new MxpFilePluginManager(new System.Collections.Generic.List<string> { ".iOS" });

            Assert.Null(manager.LoadPluginImpl<SamplePluginLoader>());
            Assert.Throws<MxpException>(() => manager.LoadPlugin<SampleConfiguration>());
            Assert.Empty(manager.PluginLoaders);
        }
    }
}

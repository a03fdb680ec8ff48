/*
 * Builds the process-wide container once and checks that file-based plugin loading registers the
 * network and signature pad services into it. Start is called both here and by the auth server
 * fixture; whichever runs first creates Mxp.IoC, and later calls return at once.
 */
using System.Drawing;
using System.Reflection;
using VelnoVel.Core.Net.Http;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Logging;
using VelnoVel.Mobile.Core.Plugins;
using VelnoVel.Mobile.Plugins.Network;
using VelnoVel.Mobile.Plugins.Network.Http;
using VelnoVel.Mobile.Plugins.SignaturePad;
using Xunit;

namespace Plugins.Tests
{
    /// <summary>
    /// The process-wide container the plugins register into (Mxp.IoC), with the app the auth services ask for its API
    /// key. Tests using it run one after another.
    /// </summary>
    public static class TestPlatform
    {
        public const string Collection = "Mxp platform";
        private static readonly object Gate = new object();

        public static void Start()
        {
            // The null check sits inside the lock, so two concurrent callers cannot both build and
            // register a container.
            lock (Gate)
            {
                if (Mxp.IoC != null)
                {
                    return;
                }
                var ioc = new IocContainer();
                ioc.Initialize(new IoCModuleBase[0]);
                // IMxpApp is served by a DispatchProxy, so no class has to implement the whole
                // interface.
                ioc.RegisterSingletonInstance(DispatchProxy.Create<IMxpApp, TestApp>());
                ioc.RegisterSingletonInstance<IMxpInsights>(new MxpInsights());
                Mxp.RegisterIocProvider(ioc);
            }
        }

        public class TestApp : DispatchProxy
        {
            /// <summary>
            /// Only the ApiKey getter answers; every other member returns null.
            /// </summary>
            protected override object Invoke(MethodInfo targetMethod, object[] args) => targetMethod.Name == "get_ApiKey" ? "WorkManagerTests" : null;
        }
    }

    [Collection(TestPlatform.Collection)]
    public class PluginLoadingTests
    {
        [Fact]
        public void LoadersFindTheirAndroidHalvesAndTheirConfiguration()
        {
            TestPlatform.Start();
            var signatureConfiguration = new SignaturePadConfiguration { BackgroundColor = Color.Black };
            // The callback hands the signature pad its configuration and returns null for every
            // other plugin, which leaves the network plugin on NetworkPluginConfiguration.Default,
            // as the assertion below requires.
            var manager = new MxpFilePluginManager(new System.Collections.Generic.List<string> { ".Android", ".Droid" })
            {
                ConfigurationCallback = plugin => plugin == typeof(SignaturePadPlugin) ? signatureConfiguration : null
            };

            manager.LoadPlugin<NetworkPluginLoader>();
            manager.LoadPlugin<SignaturePadPluginLoader>();

            Assert.Equal(2, manager.PluginLoaders.Count);
            Assert.IsType<WebApiFactory>(Mxp.IoC.Resolve<IWebApiFactory>());
            Assert.Equal(ConnectivityState.ConnectedViaWifiNetwork, Mxp.IoC.Resolve<INetworkDevice>().GetNetworkStatus());
            Assert.Same(NetworkPluginConfiguration.Default, Mxp.IoC.Resolve<INetworkPluginConfiguration>());
            Assert.Equal(Color.Black, Assert.IsType<SignaturePadTask>(Mxp.IoC.Resolve<ISignaturePad>()).Configuration.BackgroundColor);
        }
    }
}

using VelnoVel.Mobile.Core;
using static VelnoVel.Mobile.Core.Mxp;
using VelnoVel.Mobile.Core.Plugins;

namespace VelnoVel.Mobile.Plugins.Network
{
    /// <summary>
    /// Registers the plugin's services with Mxp.IoC. Configure must run before the monitor is
    /// resolved, because NetworkMonitor's constructor requires the configuration instance.
    /// </summary>
    public class NetworkPluginLoader : IMxpPluginLoader
    {
        public void Configure(IMxpPluginConfiguration configuration)
        {
            INetworkPluginConfiguration config = NetworkPluginConfiguration.Default;
            if (configuration != null)
            {
               // The cast throws if the supplied configuration does not implement
               // INetworkPluginConfiguration.
               config = (INetworkPluginConfiguration) configuration;
            }
            
            Mxp.IoC.RegisterSingletonInstance<INetworkPluginConfiguration>(config);
        }

        public void Load(IMxpPluginPlatformLoader pluginLoader)
        {
            Mxp.IoC.RegisterSingleton<INetworkMonitor, NetworkMonitor>();
            // The shared singleton is registered before the platform-specific implementation is
            // loaded.
            pluginLoader.LoadPluginImpl<NetworkPluginLoader>();
        }
    }
}

/*
 * Network plugin settings: a ping route, relative to the pinged host URL, and the retry settings
 * used when a caller passes none. The shared Default instance is what NetworkPluginLoader
 * registers when no configuration is given.
 */
using MvvmCross.Plugin;
using VelnoVel.Mobile.Core.Plugins;

namespace VelnoVel.Mobile.Plugins.Network
{
    public class NetworkPluginConfiguration : INetworkPluginConfiguration, IMxpPluginConfiguration, IMvxPluginConfiguration
    {
        static public readonly NetworkPluginConfiguration Default = new NetworkPluginConfiguration();

        public NetworkPluginConfiguration()
        {
            PingApiRoute = "api/?ping";
            RetrySettings = RetrySettings.Default();
        }

        public string PingApiRoute
        {
            get;
            set;
        }

        public RetrySettings RetrySettings
        {
            get;
            set;
        }
    }
}

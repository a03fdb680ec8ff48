using VelnoVel.Core.Net.Http;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Plugins;
using VelnoVel.Mobile.Plugins.Network.Http;

namespace VelnoVel.Mobile.Plugins.Network
{
    /// <summary>
    /// Registers the device services of the network plugin; its configuration is taken by the loader.
    /// </summary>
    public class NetworkPlugin : IMxpPlugin
    {
        public void Configure(IMxpPluginConfiguration configuration)
        {
        }

        public void Load()
        {
            // One device, so the monitor's subscription and every status read see the same adapter.
            Mxp.IoC.RegisterSingleton<INetworkDevice, NetworkDevice>();
            Mxp.IoC.Register<IWebBrowserTask, WebBrowserTask>();
            Mxp.IoC.RegisterSingleton<IWebApiFactory, WebApiFactory>();
        }
    }
}

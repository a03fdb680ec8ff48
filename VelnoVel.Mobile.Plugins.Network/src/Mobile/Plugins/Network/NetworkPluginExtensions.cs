using MvvmCross.Plugin.Messenger;
using VelnoVel.Core;
using VelnoVel.Core.Net.Http;
using VelnoVel.Mobile.Core;
using static VelnoVel.Mobile.Core.Mxp;
using VelnoVel.Mobile.Core.Platform;
using VelnoVel.Mobile.Plugins.Network.Http;
using VelnoVel.Mobile.Plugins.Network.Resources;

namespace VelnoVel.Mobile.Plugins.Network
{
    /// <summary>
    /// Extension helpers over IPlatformServices and INetworkMonitor. They resolve network services
    /// from the Mxp.IoC container and choose a status message resource.
    /// </summary>
    public static class NetworkPluginExtensions
    {
        /// <summary>
        /// Gets the Host status message.
        /// </summary>
        static public string GetHostStatusMessage(this INetworkMonitor monitor, bool isHostReachable)
        {
            string reasonFormat;
            // Checks run in order: a reachable host wins, then a monitor reporting NotConnected
            // means the network is down, and anything else means the network is up but the host
            // did not answer. The resource string is returned as is, without formatting.
            if (isHostReachable)
            {
                reasonFormat = AppResources.NetworkStatusHostReachable;
            }
            else if (monitor.Connectivity == ConnectivityState.NotConnected)
            {
                reasonFormat = AppResources.NetworkStatusNetworkDown;
            }
            else
            {
                reasonFormat = AppResources.NetworkStatusHostNotReachable;
            }
            return reasonFormat;
        }

		/// <summary>
		/// Gets the network device.
		/// </summary>
		/// <param name="platform">The platform.</param>
		/// <returns></returns>
		static public INetworkDevice NetworkDevice(this IPlatformServices platform) 
        {
			// Resolved from the container on every call, so the result is whatever is registered
			// there at that moment.
			return Mxp.IoC.Resolve<INetworkDevice>();
		}

        /// <summary>
        /// Gets the network monitor.
        /// </summary>
        /// <param name="platform">The platform.</param>
        /// <returns></returns>
        static public INetworkMonitor NetworkMonitor(this IPlatformServices platform)
        {
            // NetworkPluginLoader.Load registers NetworkMonitor as the singleton for this
            // interface.
            return Mxp.IoC.Resolve<INetworkMonitor>();
        }

        /// <summary>
        /// Gets the Web API factory.
        /// </summary>
        /// <param name="platform"></param>
        /// <returns></returns>
        public static IWebApiFactory WebApi(this IPlatformServices platform)
        {
            // Resolves the factory registered in the Mxp.IoC container on each call.
            return Mxp.IoC.Resolve<IWebApiFactory>();
        }
        public static IWebBrowserTask WebBrowser(this IPlatformServices platform)
        {
            return Mxp.IoC.Resolve<IWebBrowserTask>();
        }
    }
}

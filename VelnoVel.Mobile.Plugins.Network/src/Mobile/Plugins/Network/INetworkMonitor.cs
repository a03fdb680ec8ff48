using System;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.Plugins.Network
{
    public interface INetworkMonitor
    {
        ConnectivityState Connectivity { get; }

        /// <summary>
        /// Pings the host; without retry settings, those of the plugin configuration apply.
        /// </summary>
        Task<bool> IsHostReachableAsync(Uri hostUrl, RetrySettings retrySettings = null);

        void Start();

        void Stop();
    }
}

using System;
using System.Globalization;

namespace VelnoVel.Mobile.Plugins.Network
{
    /// <summary>
    /// Immutable snapshot pairing host reachability with connectivity. The factories use
    /// ConnectedViaWifiNetwork as their connected state. ToString gives, for example,
    /// "ConnectivityStatus=NotConnected;IsHostReachable=False".
    /// </summary>
    public class NetworkStatus
    {
        public NetworkStatus(bool isHostReachable, ConnectivityState connectivity)
        {
        	IsHostReachable = isHostReachable;
            Connectivity = connectivity;
        }

        public ConnectivityState Connectivity { get; private set; }

        public bool IsHostReachable { get; private set; }

        public static NetworkStatus HostNotReachable()
        {
            return new NetworkStatus(false, ConnectivityState.ConnectedViaWifiNetwork);
        }

        public static NetworkStatus HostReachable()
        {
            return new NetworkStatus(true, ConnectivityState.ConnectedViaWifiNetwork);
        }

        public static NetworkStatus NetworkDown()
        {
            return new NetworkStatus(false, ConnectivityState.NotConnected);
        }

        public override string ToString()
        {
            return String.Format(CultureInfo.InvariantCulture, "ConnectivityStatus={0};IsHostReachable={1}", Connectivity, IsHostReachable);
        }
    }
}

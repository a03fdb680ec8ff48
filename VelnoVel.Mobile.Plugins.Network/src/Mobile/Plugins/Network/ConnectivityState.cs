namespace VelnoVel.Mobile.Plugins.Network
{
    /// <summary>
    /// How the device reaches a network, as its network device reports it.
    /// </summary>
    public enum ConnectivityState
    {
        NotConnected,
        ConnectedViaWifiNetwork,
        ConnectedViaCellularNetwork
    }
}

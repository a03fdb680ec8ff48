namespace VelnoVel.Mobile.Plugins.Network
{
    public interface INetworkPluginConfiguration
    {
        /// <summary>
        /// Route of the ping, relative to the host URL.
        /// </summary>
        string PingApiRoute { get; set; }

        RetrySettings RetrySettings { get; set; }
    }
}

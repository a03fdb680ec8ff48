using System;

namespace VelnoVel.Mobile.Plugins.Network
{
    /// <summary>
    /// The platform's network adapter: its current state, and change notifications between StartNotifier and
    /// StopNotifier.
    /// </summary>
    public interface INetworkDevice
    {
        event EventHandler<ConnectivityStateChangedEventArgs> ConnectivityStateChanged;

        ConnectivityState GetNetworkStatus();

        void StartNotifier();

        void StopNotifier();
    }
}

using System;

namespace VelnoVel.Mobile.Plugins.Network
{
    /// <summary>
    ///     Represents the event arguments passed when the network connectivity changes
    /// </summary>
    public class ConnectivityStateChangedEventArgs : EventArgs
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="ConnectivityStateChangedEventArgs" /> class.
        /// </summary>
        /// <param name="connectivityState">State of the connectivity.</param>
        public ConnectivityStateChangedEventArgs(ConnectivityState connectivityState)
        {
            // Stores the state reported by the platform network device.
            ConnectivityState = connectivityState;
        }

        /// <summary>
        ///     Gets or sets the state of the connectivity.
        /// </summary>
        /// <value>
        ///     The state of the connectivity.
        /// </value>
        public ConnectivityState ConnectivityState { get; set; }
    }
}

/*
 * Keeps one connectivity state that all instances share, guarded by a single lock, and relays
 * changes to instances whose notifier is started. Setting State to the value it already has does
 * nothing. A new value is stored under the lock, and then the subscribers are invoked. Each
 * instance raises the shared change again as its own ConnectivityStateChanged event.
 */
using System;

namespace VelnoVel.Mobile.Plugins.Network
{
    /// <summary>
    /// The network adapter of the stand-in Android host, which has no radio: its state is what the host sets in
    /// State (Wi-Fi until then). A change reaches every device whose notifier runs.
    /// </summary>
    public class NetworkDevice : INetworkDevice
    {
        private static readonly object Gate = new object();
        private static ConnectivityState _state = ConnectivityState.ConnectedViaWifiNetwork;
        private static event Action<ConnectivityState> StateChanged;

        public event EventHandler<ConnectivityStateChangedEventArgs> ConnectivityStateChanged;

        public static ConnectivityState State
        {
            get
            {
                lock (Gate)
                {
                    return _state;
                }
            }
            set
            {
                // The delegate is copied under the lock and invoked after the lock is released, so
                // handlers never run while Gate is held; a handler removed after the copy still
                // gets this one change.
                Action<ConnectivityState> changed;
                lock (Gate)
                {
                    if (_state == value)
                    {
                        return;
                    }
                    _state = value;
                    changed = StateChanged;
                }
                changed?.Invoke(value);
            }
        }

        public ConnectivityState GetNetworkStatus()
        {
            return State;
        }

        public void StartNotifier()
        {
            lock (Gate)
            {
                // Removing before adding means a second StartNotifier call still leaves one
                // subscription, so each change raises the event once; until StopNotifier runs, the
                // static event holds this instance.
                StateChanged -= OnStateChanged;
                StateChanged += OnStateChanged;
            }
        }

        public void StopNotifier()
        {
            lock (Gate)
            {
                StateChanged -= OnStateChanged;
            }
        }

        private void OnStateChanged(ConnectivityState state)
        {
            ConnectivityStateChanged?.Invoke(this, new ConnectivityStateChangedEventArgs(state));
        }
    }
}

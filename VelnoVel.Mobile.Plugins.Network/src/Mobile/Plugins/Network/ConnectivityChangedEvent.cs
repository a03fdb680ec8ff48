/*
 * Messenger message carrying a new connectivity state. NetworkMonitor publishes it whenever its
 * tracked state actually changes.
 */
using MvvmCross.Plugin.Messenger;

namespace VelnoVel.Mobile.Plugins.Network
{
    public class ConnectivityChangedEvent : MvxMessage
    {
        public ConnectivityChangedEvent(object sender, ConnectivityState state)
            : base(sender)
        {
            State = state;
        }

        public ConnectivityState State { get; }
    }
}

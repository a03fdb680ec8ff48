/*
 * MvvmCross messenger message with the same Asset payload as the asset lookup message, but a
 * separate type for subscribers to register on.
 */
using MvvmCross.Plugin.Messenger;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Events
{
    public class AssetOnlineSearchCompletedEvent : MvxMessage
    {
        public AssetOnlineSearchCompletedEvent(object sender, LookupCompletedEventArgs<Asset> args) : base(sender)
        {
            Args = args;
        }

        public LookupCompletedEventArgs<Asset> Args { get; }
    }
}

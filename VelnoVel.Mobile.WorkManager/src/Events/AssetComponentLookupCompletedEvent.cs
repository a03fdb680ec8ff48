/*
 * MvvmCross messenger message that passes a single AssetComponent model, wrapped in
 * LookupCompletedEventArgs, from the sender to subscribers of this type.
 */
using MvvmCross.Plugin.Messenger;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Events
{
    public class AssetComponentLookupCompletedEvent : MvxMessage
    {
        public AssetComponentLookupCompletedEvent(object sender, LookupCompletedEventArgs<AssetComponent> args): base(sender)
        {
            Args = args;
        }

        public LookupCompletedEventArgs<AssetComponent> Args { get; }
    }
}

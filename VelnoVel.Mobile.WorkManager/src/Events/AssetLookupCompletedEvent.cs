/*
 * Defines the asset lookup message and the generic LookupCompletedEventArgs wrapper, which several
 * lookup messages reuse to pass exactly one item of type T. The item is set once and not checked
 * for null.
 */
using MvvmCross.Plugin.Messenger;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Events
{
    public class AssetLookupCompletedEvent : MvxMessage
    {
        public AssetLookupCompletedEvent(object sender, LookupCompletedEventArgs<Asset> args) : base(sender)
        {
            Args = args;
        }

        public LookupCompletedEventArgs<Asset> Args { get; }
    }
    
    public class LookupCompletedEventArgs<T>
    {
        public LookupCompletedEventArgs (T item)
        {
            Item = item;
        }

        public T Item { get; }
    }
}

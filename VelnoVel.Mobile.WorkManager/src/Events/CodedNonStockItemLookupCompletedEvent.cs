/*
 * MvvmCross messenger message that passes one LookupCodedNonStockItem, wrapped in
 * LookupCompletedEventArgs, from its sender to subscribers of this type.
 */
using MvvmCross.Plugin.Messenger;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Events
{
    public class CodedNonStockItemLookupCompletedEvent : MvxMessage
    {
        public CodedNonStockItemLookupCompletedEvent(object sender, LookupCompletedEventArgs<LookupCodedNonStockItem> args) : base(sender)
        {
            Args = args;
        }

        public LookupCompletedEventArgs<LookupCodedNonStockItem> Args { get; }
    }
}

/*
 * Messenger message that hands a stock item lookup result to subscribers as
 * LookupCompletedEventArgs of StockItem.
 */
using MvvmCross.Plugin.Messenger;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Events
{
    public class StockItemLookupCompletedEvent : MvxMessage
    {
        public LookupCompletedEventArgs<StockItem> Args { get; }

        public StockItemLookupCompletedEvent(object sender, LookupCompletedEventArgs<StockItem> args) : base(sender)
        {
            Args = args;
        }
    }
}

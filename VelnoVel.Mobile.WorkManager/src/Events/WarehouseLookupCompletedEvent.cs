/*
 * Messenger message that hands a warehouse lookup result to subscribers as
 * LookupCompletedEventArgs of LookupWarehouse.
 */
using MvvmCross.Plugin.Messenger;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Events
{
    public class WarehouseLookupCompletedEvent : MvxMessage
    {
        public LookupCompletedEventArgs<LookupWarehouse> Args { get; }

        public WarehouseLookupCompletedEvent(object sender, LookupCompletedEventArgs<LookupWarehouse> args) : base(sender)
        {
            Args = args;
        }
    }
}

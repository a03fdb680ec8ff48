/*
 * Messenger message that hands a supplier lookup result to subscribers as LookupCompletedEventArgs
 * of LookupSupplier.
 */
using MvvmCross.Plugin.Messenger;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Events
{
    public class SupplierLookupCompletedEvent : MvxMessage
    {
        public LookupCompletedEventArgs<LookupSupplier> Args { get; }

        public SupplierLookupCompletedEvent(object sender, LookupCompletedEventArgs<LookupSupplier> args) : base(sender)
        {
            Args = args;
        }
    }
}

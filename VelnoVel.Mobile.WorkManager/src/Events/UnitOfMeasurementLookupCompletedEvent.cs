/*
 * Messenger message that hands a unit of measurement lookup result to subscribers as
 * LookupCompletedEventArgs of LookupUnitOfMeasurement.
 */
using MvvmCross.Plugin.Messenger;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Events
{
    public class UnitOfMeasurementLookupCompletedEvent : MvxMessage
    {
        public LookupCompletedEventArgs<LookupUnitOfMeasurement> Args { get; }

        public UnitOfMeasurementLookupCompletedEvent(object sender, LookupCompletedEventArgs<LookupUnitOfMeasurement> args) : base(sender)
        {
            Args = args;
        }
    }
}

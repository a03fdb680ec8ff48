/*
 * Messenger message that carries a downtime count when work order downtimes close. The count is
 * fixed in the args constructor and cannot be changed afterwards.
 */
using MvvmCross.Plugin.Messenger;

namespace VelnoVel.Mobile.WorkManager.Events
{
    public class WorkOrderDowntimesOnCloseEvent : MvxMessage
    {
        public WorkOrderDowntimesOnCloseEvent(object sender, WorkOrderDowntimesOnCloseEventArgs args) : base(sender)
        {
            Args = args;
        }

        public WorkOrderDowntimesOnCloseEventArgs Args { get; }
    }
    
    public class WorkOrderDowntimesOnCloseEventArgs
    {
        public WorkOrderDowntimesOnCloseEventArgs(int downtimesCount)
        {
            DowntimesCount = downtimesCount;
        }

        public int DowntimesCount { get; }
    }
}

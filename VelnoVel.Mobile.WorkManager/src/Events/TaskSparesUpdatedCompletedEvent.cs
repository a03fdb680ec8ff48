/*
 * IssueTaskSparesCompletedEvent tells subscribers that issuing task spares has finished. It
 * carries the work order, a Notification with the results and an update message.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Events
{
    /// <summary>
    /// Names MvxMessage in full because this file does not import the MvvmCross messenger
    /// namespace.
    /// </summary>
    public class IssueTaskSparesCompletedEvent : MvvmCross.Plugin.Messenger.MvxMessage
    {
        public IssueTaskSparesCompletedEvent(object sender, TaskSparesUpdatedCompletedEventArgs args) : base(sender)
        {
            Args = args;
        }
        
        public TaskSparesUpdatedCompletedEventArgs Args { get; }
    }
    
    public class TaskSparesUpdatedCompletedEventArgs
    {
        public TaskSparesUpdatedCompletedEventArgs(WorkOrder workOrder, Notification results, string updateMessage)
        {
            WorkOrder = workOrder;
            Results = results;
            UpdateMessage = updateMessage;
        }

        public Notification Results { get; private set; }
        
        public string UpdateMessage { get; }

        public WorkOrder WorkOrder { get; private set; }
    }
}

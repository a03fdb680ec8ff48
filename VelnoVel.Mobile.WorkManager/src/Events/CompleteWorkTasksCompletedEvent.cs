/*
 * Bundles a work order, a list of its latest tasks and a Notification into one args object. The
 * message carries that object, with its sender, to MvvmCross messenger subscribers.
 */
using System.Collections.Generic;
using MvvmCross.Plugin.Messenger;
using VelnoVel.Core;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Events
{
    public class CompleteWorkTasksCompletedEventArgs
    {
        /// <summary>
        /// Stores the references as given without null checks. The task list is shared rather than
        /// copied, so later edits to it show through.
        /// </summary>
        public CompleteWorkTasksCompletedEventArgs(WorkOrder workOrder, List<WorkTask> latestWorkOrderTasks, Notification results)
        {
            WorkOrder = workOrder;
            LatestWorkOrderTasks = latestWorkOrderTasks;
            Results = results;
        }

        public List<WorkTask> LatestWorkOrderTasks { get; private set; }
        public Notification Results { get; private set; }

        public WorkOrder WorkOrder { get; private set; }
    }
        
    public class CompleteWorkTasksCompletedEvent : MvxMessage
    {
        public CompleteWorkTasksCompletedEvent(object sender, CompleteWorkTasksCompletedEventArgs args) : base(sender)
        {
            Args = args;
        }

        public CompleteWorkTasksCompletedEventArgs Args { get; }
    }
}

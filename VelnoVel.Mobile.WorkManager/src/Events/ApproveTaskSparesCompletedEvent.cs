/*
 * MvvmCross messenger message that carries a TaskSparesUpdatedCompletedEventArgs payload from its
 * sender to subscribers. It adds nothing beyond those args.
 */
using MvvmCross.Plugin.Messenger;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Events
{
    public class ApproveTaskSparesCompletedEvent : MvxMessage
    {
        public ApproveTaskSparesCompletedEvent(object sender, TaskSparesUpdatedCompletedEventArgs args) : base(sender)
        {
            Args = args;
        }

        public TaskSparesUpdatedCompletedEventArgs Args { get; }
    }
}

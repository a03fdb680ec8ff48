/*
 * Sends a TaskItemViewModel over the MvvmCross messenger in args paired with the sender. The shape
 * matches the group-complete message, but this is a separate type for subscribers.
 */
using MvvmCross.Plugin.Messenger;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Events
{
    public class ExpandWorkTaskEventArgs
    {
        public ExpandWorkTaskEventArgs (TaskItemViewModel workTaskItemViewModel)
        {
            WorkTaskItemViewModel = workTaskItemViewModel;
        }

        public TaskItemViewModel WorkTaskItemViewModel { get; private set; }
    }
    
    public class ExpandWorkTaskEvent : MvxMessage
    {
        public ExpandWorkTaskEvent(object sender, ExpandWorkTaskEventArgs args) : base(sender)
        {
            this.Args = args;
        }

        public ExpandWorkTaskEventArgs Args { get; }
    }
}

/*
 * Sends a TaskItemViewModel over the MvvmCross messenger. The args class wraps the view model, and
 * the message pairs those args with its sender.
 */
using MvvmCross.Plugin.Messenger;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Events
{
    public class CompleteGroupWorkTaskEventArgs
    {
        public CompleteGroupWorkTaskEventArgs(TaskItemViewModel workTaskItemViewModel)
        {
            WorkTaskItemViewModel = workTaskItemViewModel;
        }

        /// <summary>
        /// The private setter is assigned only in the constructor, so the reference stays fixed
        /// once the args exist.
        /// </summary>
        public TaskItemViewModel WorkTaskItemViewModel { get; private set; }
    }
    
    public class CompleteGroupWorkTaskEvent : MvxMessage
    {
        public CompleteGroupWorkTaskEvent(object sender, CompleteGroupWorkTaskEventArgs args) : base(sender)
        {
            this.Args = args;
        }

        public CompleteGroupWorkTaskEventArgs Args { get; }
    }
}

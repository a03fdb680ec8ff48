/*
 * MvvmCross messenger message whose args carry a single flag telling subscribers whether progress
 * should be shown, set once at construction.
 */
using MvvmCross.Plugin.Messenger;

namespace VelnoVel.Mobile.WorkManager.Events
{
    public class DetailsProgressEvent : MvxMessage
    {
        public DetailsProgressEvent(object sender, DetailsProgressEventArgs args) : base(sender)
        {
            Args = args;
        }

        public DetailsProgressEventArgs Args { get; }
    }
    
    public class DetailsProgressEventArgs
    {
        public DetailsProgressEventArgs(bool showProgress)
        {
            ShowProgress = showProgress;
        }

        public bool ShowProgress { get; private set; }
    }
}

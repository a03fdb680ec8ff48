/*
 * Carries a feedback tab sequence number through the MvvmCross messenger. The args object holds
 * the number, and the message pairs those args with the sender that published them.
 */
using MvvmCross.Plugin.Messenger;

namespace VelnoVel.Mobile.WorkManager.Events
{
    public class ActionLauncherNoFeeedbackOnSubmitEventArgs
    {
        public ActionLauncherNoFeeedbackOnSubmitEventArgs (int feedbackTabSequence)
        {
            FeedbackTabSequence = feedbackTabSequence;
        }
        
        public int FeedbackTabSequence { get; }
    }
    
    public class ActionLauncherNoFeeedbackOnSubmitEvent : MvxMessage
    {
        public ActionLauncherNoFeeedbackOnSubmitEvent(object sender, ActionLauncherNoFeeedbackOnSubmitEventArgs args) : base(sender)
        {
            Args = args;
        }

        public ActionLauncherNoFeeedbackOnSubmitEventArgs Args { get; }
    }
}

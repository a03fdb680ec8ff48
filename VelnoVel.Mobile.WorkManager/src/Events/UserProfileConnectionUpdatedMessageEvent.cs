/*
 * Messenger message that carries an updated UserProfileConnection model to subscribers.
 */
using MvvmCross.Plugin.Messenger;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Events
{
    public class UserProfileConnectionUpdatedMessageEvent : MvxMessage
    {
        public UserProfileConnectionUpdatedMessageEvent(object sender, UserProfileConnection args) : base(sender)
        {
            Args = args;
        }
        
        public UserProfileConnection Args { get; }
    }
}

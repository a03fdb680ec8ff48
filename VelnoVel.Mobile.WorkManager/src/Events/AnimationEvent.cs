/*
 * Publishes an AnimationDirection over the MvvmCross messenger, wrapped in an args object that the
 * message pairs with its sender.
 */
using MvvmCross.Plugin.Messenger;

namespace VelnoVel.Mobile.WorkManager.Events
{
    public class AnimationEvent : MvxMessage
    {
        public AnimationEvent(object sender, AnimationEventArgs args) : base(sender)
        {
            Args = args;
        }

        public AnimationEventArgs Args { get; }
    }
    
    public class AnimationEventArgs
    {
        public AnimationEventArgs(AnimationDirection animationDirection)
        {
            AnimationDirection = animationDirection;
        }

        /// <summary>
        /// This property has a public setter, so any holder of the args can change the direction
        /// after the message is sent.
        /// </summary>
        public AnimationDirection AnimationDirection { get; set; }
    }
}

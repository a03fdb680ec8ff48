/*
 * Messenger message that announces a change to mandatory documents. Its read-only args hold the
 * action context, the kind of change and an unsubscribe-only flag.
 */
using MvvmCross.Plugin.Messenger;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Events
{
    public class MandatoryDocumentsUpdatedEvent : MvxMessage
    {
        public MandatoryDocumentsUpdatedEvent(object sender, MandatoryDocumentsUpdatedEventArgs<ActionContext, ChangeType> args) : base(sender)
        {
            Args = args;
        }

        public MandatoryDocumentsUpdatedEventArgs<ActionContext, ChangeType> Args { get; }
    }

    /// <summary>
    /// The second type parameter is named ChangeType, so inside this class it hides the ChangeType
    /// model type. The message above closes both type parameters with the real model types.
    /// </summary>
    public class MandatoryDocumentsUpdatedEventArgs<TActionContext, ChangeType>
    {
        public ChangeType ChangeTypeProperty { get; }

        public bool OnlyUnsubscribe { get; }

        public TActionContext Context { get; }

        public MandatoryDocumentsUpdatedEventArgs(TActionContext context, ChangeType changeType, bool onlyUnsubscribe)
        {
            Context = context;

            ChangeTypeProperty = changeType;

            OnlyUnsubscribe = onlyUnsubscribe;
        }
    }
}

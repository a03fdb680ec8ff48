/*
 * Passes a TemporaryFileInfo document over the MvvmCross messenger. The args hold the document,
 * and the message pairs those args with its sender.
 */
using MvvmCross.Plugin.Messenger;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Events
{
    public class CreateDocumentFromContentFromWorkOrderCreateEvent : MvxMessage
    {
        public CreateDocumentFromContentFromWorkOrderCreateEvent(object sender, CreateDocumentFromContentFromWorkOrderCreateEventArgs args) : base(sender)
        {
            Args = args;
        }

        public CreateDocumentFromContentFromWorkOrderCreateEventArgs Args { get; }
    }

    public class CreateDocumentFromContentFromWorkOrderCreateEventArgs
    {
        public CreateDocumentFromContentFromWorkOrderCreateEventArgs(TemporaryFileInfo document)
        {
            Document = document;
        }

        /// <summary>
        /// Set once in the constructor, since nothing in this class uses the private setter
        /// afterwards.
        /// </summary>
        public TemporaryFileInfo Document { get; private set; }
    }
}

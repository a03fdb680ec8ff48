using System.Collections.Generic;
using MvvmCross.Plugin.Messenger;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Events
{
    /// <summary>
    /// Carries both the work order documents and the shared documents, so one message refreshes
    /// both lists.
    /// </summary>
    public class DocumentsUpdatedEventArgs
    {
        public DocumentsUpdatedEventArgs(
            IList<WorkOrderDocument> workOrderDocuments,
            IList<SharedDocument> sharedDocuments,
            bool updateFromServer = false)
        {
            WorkOrderDocuments = workOrderDocuments;
            SharedDocuments = sharedDocuments;
            UpdateFromServer = updateFromServer;
        }

        public IList<SharedDocument> SharedDocuments { get; private set; }

        /// <summary>
		/// Indicates whether handler should update documents from server if local
		/// data has been previously cached (avoids having to make another
		/// web request if local data is already know to be up to date)
		///
		/// Example: On server sync, documents need to be reloaded since they
		/// are not cached for every work order, so the sync event will pass
		/// this value as true to indicate that the document list should be updated
		/// whether local data is cached or not for the given work order
		/// </summary>
        public bool UpdateFromServer { get; }

        public IList<WorkOrderDocument> WorkOrderDocuments { get; private set; }
    }

    public class DocumentsUpdatedEvent : MvxMessage
    {
        public DocumentsUpdatedEvent(object sender, DocumentsUpdatedEventArgs args) : base(sender)
        {
            Args = args;
        }

        public DocumentsUpdatedEventArgs Args { get; }
    }
    
}

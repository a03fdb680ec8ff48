/*
 * Stores server-sent content for a work order document. It loads the document record by id from
 * the offline store, saves the content against it with serverUpdate set, and returns the
 * notifications from both steps.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.Plugins.Auth;
using VelnoVel.Mobile.Plugins.Network;
using VelnoVel.Mobile.WorkManager.Resources;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using VelnoVel.Mobile.Core;
using static VelnoVel.Mobile.Core.Mxp;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
#pragma warning disable 1591 // Disable missing XML comment warnings

    /// <summary>
    /// WorkOrderDocumentServerSaveContentHandler Class.
    /// </summary>
    public class WorkOrderDocumentServerSaveContentHandler : ISaveServerDocumentContentHandler
    {
        /// <summary>
        /// Set once by the constructor after Check.ArgumentNotNull rejects a null store.
        /// </summary>
        private readonly IOfflineStore _offlineStore;

        public WorkOrderDocumentServerSaveContentHandler(IOfflineStore offlineManager)
        {
            Check.ArgumentNotNull(offlineManager, nameof(offlineManager));

            _offlineStore = offlineManager;
        }

        /// <summary>
        /// SaveDocumentContentFromServerAsync() resave Server content to the offline work order document
        /// </summary>
        public async Task<Notification> SaveDocumentContentFromServerAsync(int userProfileConnectionId, int id, Stream content)
        {
            Notification results = new Notification();
            WorkOrderDocument document = await _offlineStore.Documents.FetchWorkOrderDocumentAsync(id, results);

            // The save runs even if the fetch added items to results, and its notifications are
            // appended after those, so the caller sees both outcomes in one Notification.
            results.AddRange(await _offlineStore.Documents.SaveWorkOrderDocumentContentAsync(document, content,
                serverUpdate: true));
            return results;
        }
    }

#pragma warning restore 1591 // Restore missing XML comment warnings
}

/*
 * Hands document content received from the server to the offline store's shared-document save for
 * the given connection and id, then reports success.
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
    /// SharedDocumentServerSaveContentHandler Class.
    /// </summary>
    public class SharedDocumentServerSaveContentHandler : ISaveServerDocumentContentHandler
    {
        /// <summary>
        /// Set once by the constructor, which rejects a null store through Check.ArgumentNotNull.
        /// </summary>
        private readonly IOfflineStore _offlineStore;

        public SharedDocumentServerSaveContentHandler(IOfflineStore offlineManager)
        {
            Check.ArgumentNotNull(offlineManager, nameof(offlineManager));

            _offlineStore = offlineManager;
        }

        /// <summary>
        /// SaveDocumentContentFromServerAsync() resave Server content to the offline shared document store
        /// </summary>
        public async Task<Notification> SaveDocumentContentFromServerAsync(int userProfileConnectionId, int id, Stream content)
        {
            await _offlineStore.Documents.SaveSharedDocumentContentAsync(userProfileConnectionId, id, content);
            // Success is returned whenever the save call completes; an exception from it
            // propagates to the caller rather than becoming a notification item.
            return Notification.Success();
        }
    }
}

/*
 * Declares how downloaded labour is applied to the local store. Lookups map server labour ids to
 * local int ids and server task ids to MobileParentIds. Inserts and updates write labour rows, and
 * all of these run on a caller's IDbConnection. Only the removal of server-deleted labour is async
 * and takes no connection.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VelnoVel.Core;
using VelnoVel.Mobile.Plugins.Storage;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public interface ISyncLabourDownloadsRepository
    {
        Dictionary<long, int> FetchExistingLabourIds(IDbConnection connection, int userProfileConnectionId, List<long> serverIds);
        Dictionary<long, MobileParentIds> FetchTaskIds(IDbConnection connection, int userProfileConnectionId, List<long> serverTaskIds);
        void InsertDownloadedLabour(IDbConnection connection, List<WorkTaskLabour> downloadedLabour);
        Task<Notification> RemoveServerDeletedLabourAsync(int userProfileConnectionId, IEnumerable<long> serverIds);
        void UpdateDownloadedLabour(IDbConnection connection, int userProfileConnectionId, List<WorkTaskLabour> downloadedLabour);
    }
}

/*
 * Declares one async read of time loss reason lookups for a user profile connection. Problems are
 * reported into the supplied Notification.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.WorkManager.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public interface ITimeLossReasonRepository
    {
        Task<List<LookupTimeLossReason>> FetchLookupTimeLossReasonsAsync(int userProfileConnectionId, Notification results);
    }
}

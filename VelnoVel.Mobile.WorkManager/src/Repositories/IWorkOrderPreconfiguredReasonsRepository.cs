/*
 * Declares one async read of preconfigured reason lookups for a user profile connection, filtered
 * by a PreconfiguredReasonClassification, with problems reported into the supplied Notification.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.WorkManager.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public interface IWorkOrderPreconfiguredReasonsRepository
    {
        Task<List<LookupWorkOrderPreconfiguredReason>> FetchLookupWorkOrderPreconfiguredReasonsAsync(int userProfileConnectionId, PreconfiguredReasonClassification classification, Notification results);
    }
}

/*
 * Declares a lookup of failures for one user profile connection. failureTypeServerId is nullable,
 * so a caller may pass no failure type.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.WorkManager.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public interface IFailureRepository
    {
        Task<List<LookupFailure>> FetchLookupFailuresAsync(int userProfileConnectionId, long? failureTypeServerId, Notification results);
    }
}

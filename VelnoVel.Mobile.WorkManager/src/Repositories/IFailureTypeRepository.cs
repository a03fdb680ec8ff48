/*
 * Declares an async lookup of failure types for one user profile connection, with a Notification
 * passed in by the caller.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.WorkManager.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public interface IFailureTypeRepository
    {
        Task<List<LookupFailureType>> FetchLookupFailureTypesAsync(int userProfileConnectionId, Notification results);
    }
}

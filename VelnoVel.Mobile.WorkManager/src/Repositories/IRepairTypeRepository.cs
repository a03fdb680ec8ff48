/*
 * Declares an async lookup of repair types for one user profile connection, with a Notification
 * passed in by the caller.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.WorkManager.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public interface IRepairTypeRepository
    {
        Task<List<LookupRepairType>> FetchLookupRepairTypesAsync(int userProfileConnectionId, Notification results);
    }
}

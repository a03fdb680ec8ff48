/*
 * Declares reads of type of work data: lookup lists by connection, a single lookup by connection
 * and server id, and a full TypeOfWork by local mobile id. Each read takes a Notification to fill.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.WorkManager.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public interface ITypeOfWorkRepository
    {
        Task<List<LookupTypeOfWork>> FetchLookupTypesOfWorkAsync(int userProfileConnectionId, Notification results);
        /// <summary>
        /// Unlike the other two members, this takes no user profile connection id, only an int
        /// mobile id.
        /// </summary>
        Task<TypeOfWork> FetchTypeOfWorkAsync(int typeOfWorkMobileId, Notification results);
        Task<LookupTypeOfWork> FetchLookupTypeOfWorkAsync(int userProfileConnectionId, long serverId, Notification results);
    }
}

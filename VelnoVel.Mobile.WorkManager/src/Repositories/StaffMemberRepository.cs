/*
 * Reads staff member data for one user profile connection from the local database. The lookup list
 * runs through the base class's repository task runner, which takes a task label and a
 * Notification for results. The server-to-mobile id lookup instead opens its own named connection,
 * runs synchronously and disposes the connection when done.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VelnoVel.Core;
using VelnoVel.Mobile.Plugins.Storage;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public class StaffMemberRepository : RepositoryBase, IStaffMemberRepository
    {
        public StaffMemberRepository(IDbStore dbStore)
            : base(dbStore)
        {}

        /// <summary>
        /// userProfileConnectionId binds to the single ? placeholder, so only lookup rows belonging
        /// to that connection are returned.
        /// </summary>
        public async Task<List<LookupStaffMember>> FetchLookupStaffMembersAsync(int userProfileConnectionId, Notification results)
        {
            const string task = "Staff Members Repository: Fetching StaffMembers";

            return await RunRepositoryTaskAsync(
                delegate(IDbConnection connection, Notification notification)
                {
                    return connection.Query<LookupStaffMember>(SqlConstants.SqlSelectLookupStaffMembers, userProfileConnectionId);
                },
                results,
                task
            );
        }

        /// <summary>
        /// The two arguments bind in order to the two placeholders, so the result is the Id of the
        /// StaffMembers row holding this server id for this connection.
        /// </summary>
        public int? FindStaffMemberIdForServerIdAsync(int userProfileConnectionId, long serverId)
        {
            using (var connection = DbStore.CreateConnection("FindStaffMemberIdForServerIdAsync"))
            {
                return connection.ExecuteScalar<int?>(SqlConstants.SqlFindMobileIdForServerId, userProfileConnectionId, serverId);
            }
        }

        static class SqlConstants
        {
            public const string SqlSelectLookupStaffMembers =
@"SELECT * FROM LookupStaffMembers WHERE UserProfileConnectionId = ?";

            public const string SqlFindMobileIdForServerId =
@"SELECT Id FROM StaffMembers WHERE (UserProfileConnectionId = ?) AND ServerId = ?";
        }
    }
}

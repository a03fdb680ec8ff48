/*
 * Builds insert and update statements for UserProfileConnections rows from UserProfileConnection
 * records.
 */
using System.Collections.Generic;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Repositories.Builders
{
    public class UserProfileConnectionSqlBuilder : SqlBuilderBase
    {
        public SqlBuilderResult CreateInsertStatement(UserProfileConnection record)
        {
            // Id is not written on insert.
            return BuildInsertStatement(record, "UserProfileConnections", new HashSet<string> {"Id"});
        }

        public SqlBuilderResult CreateUpdateStatement(UserProfileConnection record)
        {
            var where = $"(Id = {record.Id})";
            // The row is matched by its inlined Id, and UserProfileId is left out of SET, so an
            // update never changes it.
            return BuildUpdateStatement(record, "UserProfileConnections", where, new HashSet<string> { "Id", "UserProfileId" });
        }
    }
}

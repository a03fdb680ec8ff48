/*
 * Builds insert and update statements for UserProfiles rows from UserProfile records.
 */
using System.Collections.Generic;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Repositories.Builders
{
    public class UserProfileSqlBuilder : SqlBuilderBase
    {
        public SqlBuilderResult CreateInsertStatement(UserProfile record)
        {
            // Id is not written on insert.
            return BuildInsertStatement(record, "UserProfiles", new HashSet<string> {"Id"});
        }

        public SqlBuilderResult CreateUpdateStatement(UserProfile record)
        {
            var where = $"(Id = {record.Id})";
            // The row is matched by its inlined Id, which is also kept out of the SET list.
            return BuildUpdateStatement(record, "UserProfiles", where, new HashSet<string> { "Id" });
        }
    }
}

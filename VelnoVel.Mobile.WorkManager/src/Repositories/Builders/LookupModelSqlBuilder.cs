using System.Collections.Generic;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Repositories.Builders
{
    /// <summary>
    /// The table name is looked up once per builder from LookupModelMap for T.
    /// </summary>
    public class LookupModelSqlBuilder<T> : SqlBuilderBase where T : class, ILookupModel, new()
    {
        private readonly string _databaseTableName;

        public LookupModelSqlBuilder()
        {
            _databaseTableName = LookupModelMap.GetDatabaseTableName<T>();
        }

        /// <summary>
        ///     Creates a batch of insert statements (executed as one transaction) for inserting the passed in records.
        /// </summary>
        /// <param name = "lookupModels"></param>
        /// <returns></returns>
        public List<SqlBuilderResult> CreateInsertStatements(List<T> lookupModels)
        {
            // Id is excluded so the database assigns the local key.
            return BuildInsertStatements(lookupModels, _databaseTableName, new HashSet<string> { "Id" });
        }

        public SqlBuilderResult CreateInsertStatement(T lookupModel)
        {
            return BuildInsertStatement(lookupModel, _databaseTableName, new HashSet<string>{"Id"});
        }

        /// <summary>
        ///     Creates a batch of update statements (executed as one transaction) for updating the passed in records.
        /// </summary>
        /// <param name = "lookupModels"></param>
        /// <returns></returns>
        public List<SqlBuilderResult> CreateUpdateStatements(List<T> lookupModels)
        {

            // Rows are matched by connection and server id, not by local Id, so records from the
            // server can update rows without knowing the device key. Both values are formatted
            // into the SQL text, not bound as parameters.
            return BuildUpdateStatements(lookupModels, _databaseTableName,
                                         model => string.Format("(UserProfileConnectionId = {0}) AND (ServerId = {1})",
                                                                model.UserProfileConnectionId,
                                                                model.ServerId),
                                         new HashSet<string>{"Id", "UserProfileConnectionId"});
        }
    }
}

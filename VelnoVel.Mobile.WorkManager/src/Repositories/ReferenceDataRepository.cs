/*
 * Maintains the lookup tables that work orders and labour point at: CleanupAsync deletes rows
 * nothing references any more, FetchReferenceDataByServerId loads one connection's rows keyed by
 * server id, and InsertReferenceRecords writes rows using statements from
 * ReferenceModelSqlBuilder. The fetch and insert helpers use a connection passed in by the caller.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Plugins.Storage;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories.Builders;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public class ReferenceDataRepository : RepositoryBase, IReferenceDataRepository
    {
        private readonly ReferenceModelSqlBuilder _referenceModelSqlBuilder = new ReferenceModelSqlBuilder();

        public ReferenceDataRepository(IDbStore dbStore)
            : base(dbStore)
        {
        }

        public async Task<Notification> CleanupAsync()
        {
            // Deletes rows whose Id appears in columnName of neither WorkOrders nor
            // WorkOrderOfflineState; for example, Components row 7 survives if any row in either
            // table has FailedComponentId 7. The IS NOT NULL filters matter, because in SQL a NOT
            // IN against a list holding a NULL is never true, which would delete nothing.
            Action<IDbConnection, string, string> checkWorkOrderReferences = (cnn, tableName, columnName) => {
                cnn.Execute($@"
DELETE FROM {tableName} 
WHERE 
  Id NOT IN (SELECT {columnName} FROM WorkOrders WHERE {columnName} IS NOT NULL) AND
  Id NOT IN (SELECT {columnName} FROM WorkOrderOfflineState WHERE {columnName} IS NOT NULL)
");
            };

            return await RunRepositoryTaskAsync(
                connection => {
                    checkWorkOrderReferences(connection, "Components", "FailedComponentId");
                    checkWorkOrderReferences(connection, "FailureTypes", "FailureTypeId");
                    checkWorkOrderReferences(connection, "Failures", "FailureId");
                    checkWorkOrderReferences(connection, "RootCauses", "RootCauseId");
                    checkWorkOrderReferences(connection, "RepairTypes", "RepairTypeId");

                    // Staff members are kept while a work order's StaffId or any labour row, live
                    // or offline, refers to them.
                    connection.Execute($@"
DELETE FROM StaffMembers 
WHERE 
  Id NOT IN (SELECT StaffId FROM WorkOrders WHERE StaffId IS NOT NULL) AND
  Id NOT IN (SELECT StaffMemberId FROM WorkTaskLabour WHERE StaffMemberId IS NOT NULL) AND
  Id NOT IN (SELECT StaffMemberId FROM WorkTaskLabourOfflineState WHERE StaffMemberId IS NOT NULL)
"); 
                }, "ReferenceDataRepository: Cleaning up reference data");
        }

        public Dictionary<long, T> FetchReferenceDataByServerId<T>(IDbConnection connection, int userProfileConnectionId)
            where T : class, IReferenceModel, new()
        {
            var tableName = ReferenceModelMap.GetDatabaseTableName<T>();
            var logMessage = $"ReferenceDataRepository: Fetch Reference Data from {tableName} for user profile connection id {userProfileConnectionId}";

            Mxp.Logger.Debug(logMessage);

            string sql = $"SELECT * FROM {tableName} WHERE UserProfileConnectionId = ?";
            // ToDictionary throws on a duplicate local Id, and Id.Value throws for a record with
            // no Id.
            var referenceData = connection.Query<T>(sql, userProfileConnectionId).ToDictionary(x => x.Id.Value, x => x);
            var serverRecords = new Dictionary<long, T>();

            foreach (KeyValuePair<int, T> pair in referenceData)
            {
                // Rekeys the rows by ServerId, and when two rows share a ServerId the one
                // enumerated last wins; for example, (Id 1, ServerId 500) and (Id 2, ServerId 501)
                // give {500: first, 501: second}.
                serverRecords[pair.Value.ServerId] = pair.Value;
            }

            return serverRecords;
        }

        public void InsertReferenceRecords<T>(IDbConnection connection, List<T> referenceRecords) 
            where T : class, IReferenceModel, new()
        {
            var result = _referenceModelSqlBuilder.CreateReferenceDataInsertStatements(referenceRecords);
            foreach (var statement in result)
            {
                // Statements run one at a time in the order the builder returns them, and this
                // method opens no transaction of its own.
                connection.Execute(statement.Statement, statement.Parameters);
            }
        }
    }
}

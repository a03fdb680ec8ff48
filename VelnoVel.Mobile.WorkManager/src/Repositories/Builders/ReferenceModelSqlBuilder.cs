/*
 * Builds insert and update statements for any reference model type by resolving its table name
 * from ReferenceModelMap and passing the records to the base builder helpers. Inserts leave out
 * Id. Updates match rows on Id and keep Id, ServerId and UserProfileConnectionId out of the
 * changed columns.
 */
using System.Collections.Generic;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Repositories.Builders
{
    public class ReferenceModelSqlBuilder : SqlBuilderBase
    {

        public SqlBuilderResult CreateReferenceDataInsertStatement<T>(T referenceRecord)
            where T : class, IReferenceModel, new()
        {
            var tableName = ReferenceModelMap.GetDatabaseTableName<T>();
            return  BuildInsertStatement(referenceRecord, tableName, new HashSet<string> { "Id" });
        }

        public List<SqlBuilderResult> CreateReferenceDataInsertStatements<T>(List<T> referenceData)
            where T : class, IReferenceModel, new()
        {
            var tableName = ReferenceModelMap.GetDatabaseTableName<T>();
            return BuildInsertStatements(referenceData, tableName, new HashSet<string> { "Id" });
        }

        public List<SqlBuilderResult> CreateReferenceDataUpdateStatements<T>(List<T> referenceRecords)
             where T : class, IReferenceModel, new()
        {
            var tableName = ReferenceModelMap.GetDatabaseTableName<T>();
            // The WHERE text embeds the record's Id directly, so a record with Id 12 yields " (Id
            // = 12)" and only that local row is updated.
            return BuildUpdateStatements(referenceRecords, tableName, x => string.Format(" (Id = {0})", x.Id), 
                new HashSet<string> { "Id", "ServerId", "UserProfileConnectionId" });
        }

        public SqlBuilderResult CreateInsertStatement<T>(T lookupModel) where T : class, IReferenceModel, new()
        {
            var databaseTableName = ReferenceModelMap.GetDatabaseTableName<T>();
            return BuildInsertStatement(lookupModel, databaseTableName, new HashSet<string>{"Id"});
        }
    }
}

/*
 * Adds the sync-record tables and renumbers stored error types to a newer scheme, all from
 * RunMigration. The two CREATE TABLE statements run first, and SyncRecords comes before
 * SyncRecordContent because the second table's foreign key points at it. The WorkOrderErrors
 * rewrite runs after that and uses the private OldErrorType values to find existing rows.
 */
using VelnoVel.Mobile.Plugins.Storage;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Database.Migrations
{
    public class Migration10SyncImprovements : IDataMigrator
    {
        private static class SqlConstants
        {
            /// <summary>
            /// Every sync record belongs to one work order and may also point at one document,
            /// task, labour or spare row; deleting any referenced parent cascades to the record.
            /// </summary>
            public const string SqlCreateTableSyncRecords = @"

CREATE TABLE SyncRecords 
(
    Id                      INTEGER PRIMARY KEY NOT NULL,
    WorkOrderId             INTEGER NOT NULL,
    DocumentId              INTEGER,    
    TaskId                  INTEGER,
    TaskLabourId            INTEGER,
    TaskSpareId             INTEGER,
    
    FOREIGN KEY (WorkOrderId) REFERENCES WorkOrders (Id) ON DELETE CASCADE,
    FOREIGN KEY (DocumentId) REFERENCES WorkOrderDocuments (Id) ON DELETE CASCADE,    
    FOREIGN KEY (TaskId) REFERENCES WorkTasks (Id) ON DELETE CASCADE,
    FOREIGN KEY (TaskLabourId) REFERENCES WorkTaskLabour (Id) ON DELETE CASCADE,
    FOREIGN KEY (TaskSpareId) REFERENCES WorkTaskSpares (Id) ON DELETE CASCADE
)";

            /// <summary>
            /// Content has no key of its own; SyncRecordId ties each blob to a SyncRecords row, and
            /// the blob goes when that record is deleted.
            /// </summary>
            public const string SqlCreateTableSyncRecordContent = @"

CREATE TABLE SyncRecordContent  
(
    SyncRecordId            INTEGER NOT NULL,
    Content                 BLOB NOT NULL,    --  Content will be json serialized SyncRecord

    FOREIGN KEY (SyncRecordId) REFERENCES SyncRecords (Id) ON DELETE CASCADE
)";
        }

        public void RunMigration(IDbConnection cnn)
        {
            cnn.Execute(SqlConstants.SqlCreateTableSyncRecords);
            cnn.Execute(SqlConstants.SqlCreateTableSyncRecordContent);

            ConvertWorkOrderErrors(cnn);
        }
        
        private void ConvertWorkOrderErrors(IDbConnection cnn)
        {
            
            // Each statement finds rows still holding an old numeric code and writes the new
            // ErrorType in its place; for example, a row holding 1 (old Download) becomes
            // ErrorType.DownloadSave.
            cnn.Execute("UPDATE WorkOrderErrors SET ErrorType = ? WHERE ErrorType = ?", ErrorType.DownloadSave, OldErrorType.Download);
            cnn.Execute("UPDATE WorkOrderErrors SET ErrorType = ? WHERE ErrorType = ?", ErrorType.Upload, OldErrorType.Upload);
            cnn.Execute("UPDATE WorkOrderErrors SET ErrorType = ? WHERE ErrorType = ?", ErrorType.Validation, OldErrorType.Validation);
        }
        
        /// <summary>
        /// These are the numbers existing WorkOrderErrors rows hold before this migration, and the
        /// updates above match against them.
        /// </summary>
        private enum OldErrorType
        {
            Upload = 0,
            Download = 1,
            Validation = 2
        }
    }
}

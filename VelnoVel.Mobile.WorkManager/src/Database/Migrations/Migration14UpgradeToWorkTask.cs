/*
 * Adds the boolean column TaskIsNonUsageBasedReadingRequired to the WorkTasks table. It does this
 * by handing MigrationUtils.AddColumnsInTable the table name, the new column's name and a complete
 * CREATE TABLE statement for WorkTasks that already declares that column. No data values are
 * written here.
 */
using System.Collections.Generic;
using VelnoVel.Mobile.Plugins.Storage;

namespace VelnoVel.Mobile.WorkManager.Database.Migrations
{
    public class Migration14UpgradeToWorkTask : IDataMigrator
    {
        /// <summary>
        /// All the work is delegated to a single call, so this method's behaviour on an existing or
        /// missing column depends on MigrationUtils.
        /// </summary>
        public void RunMigration(IDbConnection cnn)
        {
            // The name in this list must match the column declared in SqlCreateTableWorkTasks
            // character for character, because both arguments describe the same new column.
            MigrationUtils.AddColumnsInTable(cnn, SqlConstants.SqlCreateTableWorkTasks, "WorkTasks",
                new List<string> { "TaskIsNonUsageBasedReadingRequired" }, null, false);
        }

        /// <summary>
        /// Keeps the schema text private to this migration, so later migrations that change
        /// WorkTasks can carry their own copy of the table definition.
        /// </summary>
        private static class SqlConstants
        {
            /// <summary>
            /// Lists every WorkTasks column, ending with the new one. The two UNIQUE clauses roll
            /// back the whole transaction when a row repeats (UserProfileConnectionId, ServerId) or
            /// (ParentId, AssetTaskId, FollowUpTaskId, SubTaskId). Deleting the referenced
            /// WorkOrders or UserProfileConnections row deletes its tasks too.
            /// </summary>
            public const string SqlCreateTableWorkTasks = @"
CREATE TABLE WorkTasks 
(
    Id                          INTEGER PRIMARY KEY,
    UserProfileConnectionId     INTEGER NOT NULL,
    ServerId                    BIGINT NOT NULL,
    Version                     INTEGER NOT NULL,
    ParentId                    INTEGER NOT NULL,
    AssetSeqNumPath             TEXT,
    AssetTaskCode               TEXT,
    AssetTaskDescription        TEXT,
    AssetTaskDescriptionLong    TEXT,
    AssetTaskId                 BIGINT,
    CompletedOn                 BIGINT,
    CompletedOnMeterReading     BIGINT,
    ComponentPath               TEXT,
    ComponentSeqNumPath         TEXT,
    FollowUpTaskId              BIGINT,
    InspectionPassed            BOOLEAN,
    IsComplete                  BOOLEAN,
    IsReadingRequired           BOOLEAN,
    MonitoringPointReadingId    BIGINT,
    MonitoringPointReadingValue BIGINT,
    SequenceNumber              INTEGER,
    SubTaskId                   BIGINT,
    TaskAssetCode               TEXT,
    TaskAssetDescription        TEXT,
    TaskComponentCode           TEXT,
    TaskComponentDescription    TEXT,
    TaskIsInspection            BOOLEAN,
    TaskIsMandatory             BOOLEAN,
    TaskMeterCode               TEXT,
    TaskMeterDescription        TEXT,
    TaskMeterId                 BIGINT,
    TaskMonitoringPointId       BIGINT,
    TaskMonitoringPointCode     TEXT,
    TaskMonitoringPointDescription    TEXT,
    AssetTaskSequenceNumber     INTEGER,
    FollowUpTaskSequenceNumber  INTEGER,
    SubTaskSequenceNumber       INTEGER,
    TaskSchedulingKind          INTEGER,
    TaskSchedulingMethod        INTEGER,
    FollowUpWorkOrderId         BIGINT,
    AssetPath                   TEXT,
    MonitoringPointUnitOfMeasurementCode       TEXT,
    MeterReadingUnitOfMeasurementCode          TEXT,

    MonitoringPointTypeBoundsBasedOnReferenceValue    BOOLEAN,
    MonitoringPointTypeHasLowerCriticalBound          BOOLEAN,
    MonitoringPointTypeHasLowerWarningBound           BOOLEAN,
    MonitoringPointTypeHasUpperCriticalBound          BOOLEAN,
    MonitoringPointTypeHasUpperWarningBound           BOOLEAN,

    FollowUpTaskTriggerWhenLower2Exceeded    BOOLEAN,
    FollowUpTaskTriggerWhenLower1Exceeded    BOOLEAN,
    FollowUpTaskTriggerWhenUpper1Exceeded    BOOLEAN,
    FollowUpTaskTriggerWhenUpper2Exceeded    BOOLEAN,

    MonitoringPointLowerCriticalBound    BIGINT,
    MonitoringPointLowerWarningBound     BIGINT,
    MonitoringPointUpperCriticalBound    BIGINT,
    MonitoringPointUpperWarningBound     BIGINT,
    Notes                       TEXT,
    TaskIsNonUsageBasedReadingRequired BOOLEAN,

    UNIQUE (UserProfileConnectionId, ServerId) ON CONFLICT ROLLBACK,
    UNIQUE (ParentId, AssetTaskId, FollowUpTaskId, SubTaskId) ON CONFLICT ROLLBACK,
    FOREIGN KEY (ParentId) REFERENCES WorkOrders (Id) ON DELETE CASCADE,
    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE
)
";
        }
    }
}

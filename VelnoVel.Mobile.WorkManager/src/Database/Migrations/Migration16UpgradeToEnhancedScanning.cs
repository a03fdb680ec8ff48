/*
 * Adds two barcode-scanning columns to existing tables: BarCodeInputMethod on the work order
 * change log and TaskAssetBarcode on work tasks. RunMigration makes one
 * MigrationUtils.AddColumnsInTable call per table. Each call gets the open connection, the table's
 * full CREATE TABLE text from the nested SqlConstants, the table name and a list of new column
 * names. The SQL text is only handed on; nothing in this class runs it directly.
 */
using System.Collections.Generic;
using VelnoVel.Mobile.Plugins.Storage;
using VelnoVel.Mobile.WorkManager.Database.Migrations;

namespace VelnoVel.Mobile.WorkManager.Database.Migrations
{
    /// <summary>
    /// Implements IDataMigrator, so callers only need RunMigration and an open connection to apply
    /// this step.
    /// </summary>
    public class Migration16UpgradeToEnhancedScanning : IDataMigrator
    {
        /// <summary>
        /// Both calls use the same connection. Each column name in a list also appears in the
        /// CREATE TABLE text passed with it, near the end of that table's column definitions.
        /// </summary>
        public void RunMigration(IDbConnection cnn)
        {
            // The table name is taken from DatabaseTableNames and not typed here. The SQL passed
            // beside it names the table WorkOrderChangeLog, so the constant and the text describe
            // the same table.
            MigrationUtils.AddColumnsInTable(cnn,
                SqlConstants.SqlCreateTableWorkOrderChangeLog,
                DatabaseTableNames.SqlTableNameWorkOrderChangeLog,
                new List<string>
                {
                    "BarCodeInputMethod",
                });

            // The name here is the literal "WorkTasks". It has to be kept in step by hand with the
            // name written in SqlCreateTableWorkTasks if either one changes.
            MigrationUtils.AddColumnsInTable(cnn,
                SqlConstants.SqlCreateTableWorkTasks,
                "WorkTasks",
                new List<string>
                {
                    "TaskAssetBarcode",
                });
        }

        /// <summary>
        /// Holds full table definitions that already include the columns added above. The class is
        /// private, so later migrations cannot reuse these strings and must declare their own.
        /// </summary>
        private static class SqlConstants
        {
            /// <summary>
            /// BarCodeInputMethod is an INTEGER and TaskAssetBarcode is TEXT, and neither has NOT
            /// NULL or a default. In SQLite, ON CONFLICT ROLLBACK on the UNIQUE constraints means a
            /// duplicate pair, such as the same UserProfileConnectionId and ServerId, rolls back
            /// the whole transaction and not just the one statement. Deleting a work order, task,
            /// labour, spare or downtime row cascades to its change log rows, but
            /// PreconfiguredReasonId has no cascade.
            /// </summary>
            public const string
                SqlCreateTableWorkOrderChangeLog = @"
CREATE TABLE WorkOrderChangeLog (
    Id                      INTEGER PRIMARY KEY NOT NULL,
    WorkOrderId             INTEGER NOT NULL,
    TaskId                  INTEGER,
    TaskLabourId            INTEGER,
    Change                  INTEGER NOT NULL,
    ChangeDate              BIGINT  NOT NULL,
    DocumentId              INTEGER,                    
    SnapshotId              TEXT NOT NULL,
    GpsPosition             TEXT,
    ChangeReason            TEXT,
    TaskSpareId             INTEGER,
    PreconfiguredReasonId   INTEGER,
    WorkOrderDowntimeId     INTEGER,
    BarCodeInputMethod      INTEGER,
    
    FOREIGN KEY (WorkOrderId) REFERENCES WorkOrders (Id) ON DELETE CASCADE,
    FOREIGN KEY (TaskId) REFERENCES WorkTasks (Id) ON DELETE CASCADE,
    FOREIGN KEY (TaskLabourId) REFERENCES WorkTaskLabour (Id) ON DELETE CASCADE,
    FOREIGN KEY (TaskSpareId) REFERENCES WorkTaskSpares (Id) ON DELETE CASCADE,
    FOREIGN KEY (PreconfiguredReasonId) REFERENCES LookupWorkOrderPreconfiguredReasons (Id),
    FOREIGN KEY (WorkOrderDowntimeId) REFERENCES WorkOrderDowntimes (Id) ON DELETE CASCADE
)
",
                SqlCreateTableWorkTasks = @"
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
    TaskAssetBarcode            TEXT,

    UNIQUE (UserProfileConnectionId, ServerId) ON CONFLICT ROLLBACK,
    UNIQUE (ParentId, AssetTaskId, FollowUpTaskId, SubTaskId) ON CONFLICT ROLLBACK,
    FOREIGN KEY (ParentId) REFERENCES WorkOrders (Id) ON DELETE CASCADE,
    FOREIGN KEY (UserProfileConnectionId) REFERENCES UserProfileConnections (Id) ON DELETE CASCADE
)
";
        }
    }
}

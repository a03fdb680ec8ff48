/*
 * Produces SQL text for storing and reading work orders, their documents and the work order list
 * settings. Inserts and updates go to the base class builders with a table name and one of the
 * static ignore sets at the end, while the hand-written updates bind their values to "?"
 * placeholders in the order they are listed. Reads are built in two steps. First, a column list is
 * generated from the model's properties minus an ignore list. Then fixed columns follow that
 * choose between the row received from the server and the offline-state row. The public select
 * methods either pass in a WHERE clause with the value already written as a number, or append one
 * ending in a "?" that the caller must bind.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using JetBrains.Annotations;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Repositories.Builders
{
    /// <summary>
    /// Builds the SQL that writes work orders and their documents and reads them back. Reads merge
    /// the rows received from the server with the offline-state rows written on the device, and the
    /// offline values win wherever the statements say so.
    /// </summary>
    public class WorkOrderSqlBuilder : SqlBuilderBase
    {
        #region Public Methods
        /// <summary>
        /// The shared insert set leaves out Id, the signature, IsMine, the joined lookup codes and
        /// names, and the pause/resume fields. Those values can therefore be written only by the
        /// update methods or read through the selects, never by this insert.
        /// </summary>
        public SqlBuilderResult CreateInsertStatement(WorkOrder workOrder)
        {            
            return BuildInsertStatement(workOrder,  "WorkOrders", _ignoreWorkOrderInsertColumns);
        }

        /// <summary>
        /// Hands the whole list to the base builder with the same table and ignore set as the
        /// single insert. The NotNull attribute is only a static-analysis hint and does not check
        /// the argument at run time.
        /// </summary>
        public List<SqlBuilderResult> CreateInsertStatements([NotNull] List<WorkOrder> workOrders)
        {
            return BuildInsertStatements(workOrders, "WorkOrders", _ignoreWorkOrderInsertColumns);
        }

        /// <summary>
        /// These columns are not inserted. Id is left out, and so are the three search and sort
        /// settings.
        /// </summary>
        public SqlBuilderResult CreateInsertWorkOrderListSettings(WorkOrdersListSettings settings)
        {
            // Unlike the static sets at the end of the class, this set is built on each call, so
            // nothing in it is shared between calls.
            var ignoredColumns = new HashSet<string>
                {
                    "Id",
                    "SearchOpen",
                    "SearchString",
                    "SortDirectionAscending"
                };

            return BuildInsertStatement(settings, "WorkOrdersListSettings", ignoredColumns);
        }

        /// <summary>
        /// Returns the merged select for one document. The id is written into the text as a number,
        /// so nothing has to be bound. For example, id 42 gives "WHERE D.Id = 42".
        /// </summary>
        public string CreateSqlSelectWorkOrderDocument(int id)
        {
            return CreateSqlFetchWorkOrderDocuments($"WHERE D.Id = {id}");
        }

        /// <summary>
        /// Returns every document whose ParentId is the given work order, sorted by name. Work
        /// order 7 gives "(D.ParentId = 7)" and leaves no placeholder to bind.
        /// </summary>
        public string CreateSqlSelectWorkOrderDocuments(int workOrderId)
        {
            // Invariant culture keeps the id as plain digits with no group separators, whatever
            // the device culture is.
            var whereClause = string.Format(CultureInfo.InvariantCulture, "WHERE (D.ParentId = {0})", workOrderId);
            return CreateSqlFetchWorkOrderDocuments(whereClause);
        }

        /// <summary>
        /// This writes the four document fields that the update ignore list skips. The row is
        /// targeted by the explicit id argument, not by workOrderDocument.Id.
        /// </summary>
        public SqlBuilderResult CreateSqlUpdateWorkOrderDocumentsFromOfflineState(WorkOrderDocument workOrderDocument, int workOrderDocumentId)
        {
            // The five values are bound by position: Name, Size, MandatorySharedDocumentId,
            // WaiverResult, then the target id. Reordering either side alone would write values
            // into the wrong columns. Unlike the bulk document update, this WHERE has no
            // connection check, so the id alone selects the row.
            return new SqlBuilderResult($@"
                UPDATE WorkOrderDocuments
                    SET
                        Name = ?,
                        Size = ?,
                        MandatorySharedDocumentId = ?,
                        WaiverResult = ?
                WHERE
                    Id = ?",
                workOrderDocument.Name,
                workOrderDocument.Size,
                workOrderDocument.MandatorySharedDocumentId,
                workOrderDocument.WaiverResult,
                workOrderDocumentId);
        }

        /// <summary>
        /// Server-originated updates also skip the mobile-only columns. Otherwise a download would
        /// overwrite LatestStartedResumedDate, which is maintained on the device. Local updates
        /// still write it, because the base update ignore list leaves it out.
        /// </summary>
        public SqlBuilderResult CreateUpdateStatement(WorkOrder workOrder, bool fromServer = false)
        {
            // This copies the static set so that adding the mobile-only columns never changes the
            // shared set used by later calls.
            var ignoreColumns = new HashSet<string>(_ignoreWorkOrderUpdateColumns);

            // Example: with fromServer true, the copy holds the base set plus
            // LatestStartedResumedDate, so a downloaded work order keeps the value already on the
            // device. With the default false, the copy equals the base set and the local value is
            // written.
            if (fromServer)
            {
                foreach (var mobileOnlyBaseColumn in _mobileOnlyBaseColumns)
                {
                    // Adding a name that is already in the set does nothing, so any overlap
                    // between the two static sets has no effect on the result.
                    ignoreColumns.Add(mobileOnlyBaseColumn);
                }
            }

            // The id is written into the WHERE text instead of being bound as a parameter.
            return BuildUpdateStatement(workOrder, "WorkOrders",
                $"Id = {workOrder.Id}", ignoreColumns);
        }

        /// <summary>
        /// This writes only the status and the pause/resume tracking onto the base row, with all
        /// values bound as parameters. No other column of the work order is touched.
        /// </summary>
        public SqlBuilderResult CreateUpdateStatementForConfirmingSaveUpload(WorkOrder workOrder) 
        {
            // The placeholders are bound in argument order, with the work order Id last for the
            // WHERE. CreateUpdateStatement drops LatestStartedResumedDate when fromServer is true,
            // but this statement always writes it together with the status and both counters.
            return new SqlBuilderResult($@"
                UPDATE 
                    WorkOrders
                SET
                    MobileStatus = ?,
                    HasBeenPausedCount = ?,
                    HasBeenResumedCount = ?,
                    LatestStartedResumedDate = ?
                WHERE 
                    Id = ?",
                workOrder.MobileStatus,
                workOrder.HasBeenPausedCount,
                workOrder.HasBeenResumedCount,
                workOrder.LatestStartedResumedDate,
                workOrder.Id);

        }

        /// <summary>
        /// This sets UserProfileConnectionId on the passed document before building, so the
        /// caller's object is changed too.
        /// </summary>
        public SqlBuilderResult CreateWorkOrderDocumentInsertSql(WorkOrderDocument document, int userProfileConnectionId)
        {
            // The assignment comes before the build so that the statement carries this connection
            // id rather than whatever value the document held before.
            document.UserProfileConnectionId = userProfileConnectionId;

            // With the shared insert set, the stored document fields are written together with the
            // connection just set, while Id, HasContent and the computed columns are left out.
            var sql = BuildInsertStatement(document, "WorkOrderDocuments", _workOrderDocumentInsertIgnoredProperties);

            return sql;
        }

        /// <summary>
        /// One insert per document, with the same ignore set as the single insert. Unlike that
        /// method, no connection id is set here, so each document is written with the
        /// UserProfileConnectionId it already holds.
        /// </summary>
        public List<SqlBuilderResult> CreateWorkOrderDocumentInsertStatements(List<WorkOrderDocument> documents)
        {
            var sql = BuildInsertStatements(documents, "WorkOrderDocuments", _workOrderDocumentInsertIgnoredProperties);

            return sql;
        }

        /// <summary>
        /// Each update is limited to the document's own connection and id. ParentId, ServerId and
        /// the connection are never rewritten. MandatorySharedDocumentId and WaiverResult are
        /// changed only through the offline-state update.
        /// </summary>
        public List<SqlBuilderResult> CreateWorkOrderDocumentUpdateStatements(List<WorkOrderDocument> documents)
        {
            // The lambda builds the WHERE text for each document separately. Example: a document
            // with UserProfileConnectionId 3 and Id 12 gets " (UserProfileConnectionId = 3) AND
            // (Id = 12)", so a row with the same id under another connection is not touched.
            var sql = BuildUpdateStatements(documents, "WorkOrderDocuments",
                document =>
                    $" (UserProfileConnectionId = {document.UserProfileConnectionId}) AND (Id = {document.Id})",
                _workOrderDocumentUpdateIgnoredProperties);

            return sql;
        }

        /// <summary>
        /// The SQL ends in one "?" placeholder, so the caller must bind exactly one value, the
        /// connection id.
        /// </summary>
        public string CreateWorkOrderSelectFilterByConnectionIdSql()
        {
            // The base select ends after its last LEFT JOIN, so the WHERE can be appended
            // directly. Because of nameof, renaming the property also renames the column in the
            // SQL, so the two must stay in step.
            string sql = CreateWorkOrderSelectSql();

            sql += $" WHERE W.{nameof(WorkOrder.UserProfileConnectionId)} = ?";

            return sql;
        }

        /// <summary>
        /// The SQL ends in one "?" placeholder, and the caller binds the work order id.
        /// </summary>
        public string CreateWorkOrderSelectFilterByIdSql()
        {
            // Every join in the base select is a LEFT JOIN, so a work order is still returned when
            // it has no offline-state row or no matching lookup rows. Those columns then come back
            // NULL or fall back to the base values.
            var sql = CreateWorkOrderSelectSql();

            sql += $" WHERE W.{nameof(WorkOrder.Id)} = ?";

            return sql;
        }

        /// <summary>
        /// This reads the base table through the delayed sign-off select. Only MobileStatus,
        /// ErrorCount and IsMine look at the offline state there, and every other value is the last
        /// one received from the server. One "?" is bound to the id.
        /// </summary>
        public string CreateWorkOrderSelectFromBaseTableByIdSql()
        {
            var fetchSql = CreateWorkOrderSelectForDelayedSignOffTableSql();

            // The delayed sign-off select also ends after its joins with no WHERE, so the filter
            // is appended as plain text.
            var sql = fetchSql + $" WHERE W.{nameof(WorkOrder.Id)} = ?";

            return sql;

        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Builds the document select shared by both document lookups. whereClause is inserted as
        /// raw text between the joins and ORDER BY, so it must be empty or a complete "WHERE ..."
        /// clause.
        /// </summary>
        private string CreateSqlFetchWorkOrderDocuments(string whereClause)
        {
            // This starts empty and is grown by Aggregate below, one line for each kept property.
            var properties = string.Empty;
            // These names are left out of the generated list because the select below produces
            // each of them itself, from the offline state, a subquery or the joined work order.
            // Leaving one in the list as well would return that column twice.
            var ignoreColumns = new List<string>
                                {
                                    "ModifiedProperties",
                                    "TrackingState",
                                    "Name",
                                    "Extension",
                                    "Size",
                                    "PendingDeletion",
                                    "ErrorCount",
                                    "ServerWorkOrderId",
                                    "MandatorySharedDocumentId",
                                    "WaiverResult"
                                };

            // Every kept property is written as "D.Name," plus a line break. The text therefore
            // ends in a line break, so the final comma survives TrimEnd(','). That comma is what
            // lets the fixed columns below follow the list. If every property were ignored, {0}
            // would be empty and the select would start at W.ServerId.
            properties = GetPropertiesForSQLite<WorkOrderDocument>(true).Where(x => !ignoreColumns.Contains(x.Name)).Aggregate(properties, (current, property) => current + ("D." + property.Name + ",\r\n"));

            // The SQL contains no other braces, so Format fills only {0} with the column list, {1}
            // with the numeric value of ChangeType.DeleteDocument and {2} with the filter. Name,
            // Size, MandatorySharedDocumentId and WaiverResult take the offline value whenever an
            // offline row exists for the document, even a NULL value, because the test is on
            // WOS.WorkOrderDocumentId and not on the field. The inner JOIN drops any document
            // whose parent work order row is absent.
            var sql = string.Format(CultureInfo.InvariantCulture, @"
                        SELECT
                            {0}
                            W.ServerId ServerWorkOrderId,
                            CASE WHEN WOS.WorkOrderDocumentId NOT NULL THEN WOS.Name ELSE D.Name END as Name,
                            CASE WHEN WOS.WorkOrderDocumentId NOT NULL THEN WOS.Size ELSE D.Size END as Size,                            
                            (SELECT EXISTS(SELECT 1 FROM WorkOrderChangeLog CL WHERE ((CL.DocumentId = D.Id) AND (CL.Change = {1})))) as PendingDeletion,
                            (SELECT COUNT(WorkOrderId) FROM WorkOrderErrors WE WHERE (WE.UserProfileConnectionId = D.UserProfileConnectionId) AND (WE.WorkOrderId = D.ParentId) AND (WE.DocumentId = D.Id)) as ErrorCount,
                            CASE WHEN WOS.WorkOrderDocumentId NOT NULL THEN WOS.MandatorySharedDocumentId ELSE D.MandatorySharedDocumentId END as MandatorySharedDocumentId,                            
                            CASE WHEN WOS.WorkOrderDocumentId NOT NULL THEN WOS.WaiverResult ELSE D.WaiverResult END as WaiverResult
                        FROM 
                            WorkOrderDocuments D    
                            JOIN WorkOrders W ON W.Id = D.ParentId
                            LEFT JOIN WorkOrderDocumentsOfflineState WOS ON ((WOS.WorkOrderDocumentId = D.Id))                            
                            {2}
                        ORDER BY
                            Name",
                properties.TrimEnd(','), (int)ChangeType.DeleteDocument, whereClause);
            // PendingDeletion comes back as 1 when the change log holds a delete entry for the
            // document, and as 0 otherwise. ErrorCount is 0 when no error row matches the
            // connection, work order and document. ORDER BY Name sorts on the merged Name alias,
            // and the text holds no "?" to bind.
            return sql;
        }

        /// <summary>
        /// Builds the merged work order select used by both public filters. It has no WHERE, so
        /// each caller appends its own.
        /// </summary>
        private string CreateWorkOrderSelectSql()
        {
            var properties = string.Empty;
            // Every name here is either computed by the select below or comes from a join instead
            // of from W. Adding a WorkOrder property without adding it here puts it in the list as
            // a plain W. column.
            var ignoreColumns = new List<string>
                                {
                                    "ServerAssetId",
                                    "AssetCode",
                                    "AssetDescription",
                                    "AssetSerialNumber",
                                    "AssetBarcode",
                                    "AssetLookupFreeText",
                                    "HasChanges",
                                    "WorkStartedOn",
                                    "CompletedOn",
                                    "ContractorWorkPerformed",
                                    "MobileStatus",
                                    "Code",
                                    "Signature",
                                    "SignatureName",
                                    "ErrorCount",
                                    "ServerWorkOrderId",
                                    "ServerStaffId",
                                    "StaffCode",
                                    "StaffDescription",
                                    "StaffFirstName",
                                    "StaffLastName",
                                    "IsMine",
                                    "FailureTypeCode",
                                    "FailureTypeDescription",
                                    "FailureCode",
                                    "FailureDescription",
                                    "RootCauseCode",
                                    "RootCauseDescription",
                                    "RepairTypeCode",
                                    "RepairTypeDescription",
                                    "FailureTypeServerId",
                                    "FailureServerId",
                                    "RootCauseServerId",
                                    "RepairTypeServerId",
                                    "FailedComponentCode",
                                    "FailedComponentDescription",
                                    "FailedComponentServerId",
                                    "Notes",
                                    "TypeOfWorkServerId",
                                    "TypeOfWorkCode",
                                    "TypeOfWorkDescription",
                                    "HasBeenPausedCount",
                                    "HasBeenResumedCount",
                                    "LatestStartedResumedDate"
                                };

            // As in the document select, the trailing comma after the last W. column is kept on
            // purpose. It is needed because the fixed columns follow it.
            properties = GetPropertiesForSQLite<WorkOrder>(true).Where(x => !ignoreColumns.Contains(x.Name)).Aggregate(properties, (current, property) => current + ("W." + property.Name + ",\r\n"));

            // Two merge rules are used, and they differ on NULL. Columns tested on WOS.WorkOrderId
            // (ContractorWorkPerformed, MobileStatus and the pause/resume fields) take the offline
            // value whenever an offline row exists, so an offline NULL is returned as NULL.
            // Columns tested on the field itself fall back to W when the offline value is NULL.
            // For example, WOS.WorkStartedOn NULL with W.WorkStartedOn set returns the server
            // date. Code also falls back when the offline code is an empty string. ErrorCount is 0
            // when no error row matches.
            var sql = String.Format(CultureInfo.InvariantCulture, @"
                SELECT
                    {0}
                    CASE WHEN WOS.WorkStartedOn NOT NULL THEN WOS.WorkStartedOn ELSE W.WorkStartedOn END as WorkStartedOn,
                    CASE WHEN WOS.CompletedOn NOT NULL THEN WOS.CompletedOn ELSE W.CompletedOn END as CompletedOn,
                    
                    -- Always use the Offline state fields when there are a record. ContractorWorkPerformed can for one be cleared and must indicate as such on the UI
                    CASE WHEN WOS.WorkOrderId NOT NULL THEN WOS.ContractorWorkPerformed ELSE W.ContractorWorkPerformed END as ContractorWorkPerformed,
                    CASE WHEN WOS.WorkOrderId NOT NULL THEN WOS.MobileStatus ELSE W.MobileStatus END as MobileStatus,

                    -- When the server generated a code and was synced down we must use that                    
                    CASE WHEN ((WOS.Code NOT NULL) AND (WOS.Code <> '')) THEN WOS.Code ELSE W.Code END as Code, 

                    CASE WHEN WOS.ServerAssetId NOT NULL THEN WOS.ServerAssetId ELSE W.ServerAssetId END as ServerAssetId,
                    CASE WHEN WOS.AssetCode NOT NULL THEN WOS.AssetCode ELSE W.AssetCode END as AssetCode,
                    CASE WHEN WOS.AssetDescription NOT NULL THEN WOS.AssetDescription ELSE W.AssetDescription END as AssetDescription,
                    CASE WHEN WOS.AssetSerialNumber NOT NULL THEN WOS.AssetSerialNumber ELSE W.AssetSerialNumber END as AssetSerialNumber,
                    CASE WHEN WOS.AssetBarcode NOT NULL THEN WOS.AssetBarcode ELSE W.AssetBarcode END as AssetBarcode,
                    CASE WHEN WOS.AssetLookupFreeText NOT NULL THEN WOS.AssetLookupFreeText ELSE NULL END as AssetLookupFreeText,
                    CASE WHEN WOS.WorkRequired NOT NULL THEN WOS.WorkRequired ELSE W.WorkRequired END as WorkRequired,
                    CASE WHEN WOS.Notes NOT NULL THEN WOS.Notes ELSE W.Notes END as Notes,
                    (SELECT COUNT(WorkOrderId) FROM WorkOrderErrors WE WHERE (WE.UserProfileConnectionId = W.UserProfileConnectionId) AND (WE.WorkOrderId = W.Id)) as ErrorCount,
                    WOS.Signature,
                    WOS.SignatureName,                     
                    SM.Code StaffCode,
                    SM.FirstName StaffFirstName,
                    SM.LastName StaffLastName,
                    CASE WHEN WOS.IsMine NOT NULL THEN WOS.IsMine ELSE 1 END as IsMine, -- Field does not exist on the base table, there for return true always if there are not offline state
                    CASE WHEN WOS.FailureTypeId NOT NULL THEN FTWOS.Id ELSE FTW.Id END as FailureTypeId,
                    CASE WHEN WOS.FailureTypeId NOT NULL THEN FTWOS.ServerId ELSE FTW.ServerId END as FailureTypeServerId,
                    CASE WHEN WOS.FailureTypeId NOT NULL THEN FTWOS.Code ELSE FTW.Code END as FailureTypeCode,
                    CASE WHEN WOS.FailureTypeId NOT NULL THEN FTWOS.Description ELSE FTW.Description END as FailureTypeDescription,
                    CASE WHEN WOS.FailureId NOT NULL THEN FWOS.Id ELSE FW.Id END as FailureId,
                    CASE WHEN WOS.FailureId NOT NULL THEN FWOS.ServerId ELSE FW.ServerId END as FailureServerId,
                    CASE WHEN WOS.FailureId NOT NULL THEN FWOS.Code ELSE FW.Code END as FailureCode,
                    CASE WHEN WOS.FailureId NOT NULL THEN FWOS.Description ELSE FW.Description END as FailureDescription,
                    CASE WHEN WOS.RootCauseId NOT NULL THEN RCWOS.Id ELSE RCW.Id END as RootCauseId,
                    CASE WHEN WOS.RootCauseId NOT NULL THEN RCWOS.ServerId ELSE RCW.ServerId END as RootCauseServerId,
                    CASE WHEN WOS.RootCauseId NOT NULL THEN RCWOS.Code ELSE RCW.Code END as RootCauseCode,
                    CASE WHEN WOS.RootCauseId NOT NULL THEN RCWOS.Description ELSE RCW.Description END as RootCauseDescription,

                    CASE WHEN WOS.RepairTypeId NOT NULL THEN RTWOS.Id ELSE RTW.Id END as RepairTypeId,
                    CASE WHEN WOS.RepairTypeId NOT NULL THEN RTWOS.ServerId ELSE RTW.ServerId END as RepairTypeServerId,
                    CASE WHEN WOS.RepairTypeId NOT NULL THEN RTWOS.Code ELSE RTW.Code END as RepairTypeCode,
                    CASE WHEN WOS.RepairTypeId NOT NULL THEN RTWOS.Description ELSE RTW.Description END as RepairTypeDescription,

                    CASE WHEN WOS.FailedComponentId NOT NULL THEN CWOS.Id ELSE CW.Id END as FailedComponentId,
                    CASE WHEN WOS.FailedComponentId NOT NULL THEN CWOS.ServerId ELSE CW.ServerId END as FailedComponentServerId,
                    CASE WHEN WOS.FailedComponentId NOT NULL THEN CWOS.Code ELSE CW.Code END as FailedComponentCode,
                    CASE WHEN WOS.FailedComponentId NOT NULL THEN CWOS.Description ELSE CW.Description END as FailedComponentDescription,

                    CASE WHEN WOS.TypeOfWorkId NOT NULL THEN TOWWOS.Id ELSE TOWW.Id END as TypeOfWorkId,
                    CASE WHEN WOS.TypeOfWorkId NOT NULL THEN TOWWOS.ServerId ELSE TOWW.ServerId END as TypeOfWorkServerId,
                    CASE WHEN WOS.TypeOfWorkId NOT NULL THEN TOWWOS.Code ELSE TOWW.Code END as TypeOfWorkCode,
                    CASE WHEN WOS.TypeOfWorkId NOT NULL THEN TOWWOS.Description ELSE TOWW.Description END as TypeOfWorkDescription,

                    CASE WHEN WOS.WorkOrderId NOT NULL THEN WOS.HasBeenPausedCount ELSE W.HasBeenPausedCount END as HasBeenPausedCount,
                    CASE WHEN WOS.WorkOrderId NOT NULL THEN WOS.HasBeenResumedCount ELSE W.HasBeenResumedCount END as HasBeenResumedCount,
                    CASE WHEN WOS.WorkOrderId NOT NULL THEN WOS.LatestStartedResumedDate ELSE W.LatestStartedResumedDate END as LatestStartedResumedDate,
                     
                    CASE WHEN WOS.StaffId NOT NULL THEN SMS.Id ELSE SM.Id END as StaffId,
                    CASE WHEN WOS.StaffId NOT NULL THEN SMS.ServerId ELSE SM.ServerId END as ServerStaffId ,
                    CASE WHEN WOS.StaffId NOT NULL THEN SMS.Code ELSE SM.Code END as StaffCode,
                    CASE WHEN WOS.StaffId NOT NULL THEN SMS.FirstName ELSE SM.FirstName END as StaffFirstName,
                    CASE WHEN WOS.StaffId NOT NULL THEN SMS.LastName ELSE SM.LastName END as StaffLastName
                FROM 
                    WorkOrders W    
                        LEFT JOIN WorkOrderOfflineState WOS ON (WOS.WorkOrderId = W.Id)
                        LEFT JOIN FailureTypes FTWOS ON (FTWOS.Id = WOS.FailureTypeId)
                        LEFT JOIN FailureTypes FTW ON (FTW.Id = W.FailureTypeId)
                        LEFT JOIN Failures FWOS ON (FWOS.Id = WOS.FailureId)
                        LEFT JOIN Failures FW ON (FW.Id = W.FailureId)
                        LEFT JOIN RootCauses RCWOS ON (RCWOS.Id = WOS.RootCauseId)
                        LEFT JOIN RootCauses RCW ON (RCW.Id = W.RootCauseId)
                        LEFT JOIN RepairTypes RTWOS ON (RTWOS.Id = WOS.RepairTypeId)
                        LEFT JOIN RepairTypes RTW ON (RTW.Id = W.RepairTypeId)
                        LEFT JOIN StaffMembers SM ON (SM.Id = W.StaffId)
                        LEFT JOIN Components CWOS ON (CWOS.Id = WOS.FailedComponentId)
                        LEFT JOIN Components CW ON (CW.Id = W.FailedComponentId)
                        LEFT JOIN TypesOfWork TOWWOS ON (TOWWOS.Id = WOS.TypeOfWorkId)
                        LEFT JOIN TypesOfWork TOWW ON (TOWW.Id = W.TypeOfWorkId)
                        LEFT JOIN StaffMembers SMS ON (SMS.Id = WOS.StaffId)
                ", properties.TrimEnd(','));
            // Each lookup group (failure type, failure, root cause, repair type, component, type
            // of work, staff) is switched as a whole on its offline foreign key. For example, when
            // WOS.FailureTypeId is set, all four failure type columns come from the FTWOS join,
            // and otherwise from FTW. The id, server id, code and description therefore describe
            // the same lookup row. AssetLookupFreeText stays NULL unless an offline row supplies
            // it, and IsMine is 1 when no offline value exists.
            return sql;
        }

        /// <summary>
        /// Builds the select used by CreateWorkOrderSelectFromBaseTableByIdSql. The lookup tables
        /// are joined only through the base row's ids, so a failure, component, type of work or
        /// staff member chosen offline is not shown here.
        /// </summary>
        private string CreateWorkOrderSelectForDelayedSignOffTableSql()
        {
            var properties = string.Empty;
            // These names are produced by the fixed columns below. WorkStartedOn, CompletedOn,
            // Code, Notes, WorkRequired and the asset columns are not listed. Any of them that the
            // property list returns is read straight from W with no offline override.
            var ignoreColumns = new List<string>
                                    {
                                        "AssetLookupFreeText",
                                        "MobileStatus",
                                        "ErrorCount",
                                        "Signature",
                                        "SignatureName",
                                        "ServerStaffId",
                                        "StaffCode",
                                        "StaffDescription",
                                        "StaffFirstName",
                                        "StaffLastName",
                                        "IsMine",
                                        "FailureTypeCode",
                                        "FailureTypeDescription",
                                        "FailureCode",
                                        "FailureDescription",
                                        "RootCauseCode",
                                        "RootCauseDescription",
                                        "RepairTypeCode",
                                        "RepairTypeDescription",
                                        "FailureTypeServerId",
                                        "FailureServerId",
                                        "RootCauseServerId",
                                        "RepairTypeServerId",
                                        "FailedComponentCode",
                                        "FailedComponentDescription",
                                        "FailedComponentServerId",
                                        "TypeOfWorkServerId",
                                        "TypeOfWorkCode",
                                        "TypeOfWorkDescription",
                                        "HasBeenPausedCount",
                                        "HasBeenResumedCount",
                                        "LatestStartedResumedDate",
                                        "HasChanges",
                                        "ServerWorkOrderId"
                                    };

            // If this ignore list and the fixed columns below get out of step, a column either
            // appears twice in the result or is missing from it.
            properties = GetPropertiesForSQLite<WorkOrder>(true).Where(x => !ignoreColumns.Contains(x.Name)).Aggregate(properties, (current, property) => current + ("W." + property.Name + ",\r\n"));

            // AssetLookupFreeText is always NULL here, and IsMine is 1 unless the offline row sets
            // it. The pause/resume fields are read from W, the columns that the confirming-save
            // update writes.
            var sql = string.Format(CultureInfo.InvariantCulture, @"
                SELECT                
                    {0}                    

                    -- Offline state fields only - Start
                    NULL as AssetLookupFreeText,
                    CASE WHEN WOS.WorkOrderId NOT NULL THEN WOS.MobileStatus ELSE W.MobileStatus END as MobileStatus,
                    (SELECT COUNT(WorkOrderId) FROM WorkOrderErrors WE WHERE (WE.UserProfileConnectionId = W.UserProfileConnectionId) AND (WE.WorkOrderId = W.Id)) as ErrorCount,
                    -- Offline state fields only - End

                    SM.Code as StaffCode,
                    SM.FirstName as StaffFirstName,
                    SM.LastName as StaffLastName,
                    CASE WHEN WOS.IsMine NOT NULL THEN WOS.IsMine ELSE 1 END as IsMine, -- Field does not exist on the base table, there for return true always if there are not offline state
                    FTW.Id as FailureTypeId,
                    FTW.ServerId as FailureTypeServerId,
                    FTW.Code as FailureTypeCode,
                    FTW.Description as FailureTypeDescription,
                    FW.Id as FailureId,
                    FW.ServerId as FailureServerId,
                    FW.Code as FailureCode,
                    FW.Description as FailureDescription,
                    RCW.Id as RootCauseId,
                    RCW.ServerId as RootCauseServerId,
                    RCW.Code as RootCauseCode,
                    RCW.Description as RootCauseDescription,

                    RTW.Id as RepairTypeId,
                    RTW.ServerId as RepairTypeServerId,
                    RTW.Code as RepairTypeCode,
                    RTW.Description as RepairTypeDescription,

                    CW.Id as FailedComponentId,
                    CW.ServerId as FailedComponentServerId,
                    CW.Code as FailedComponentCode,
                    CW.Description as FailedComponentDescription,

                    TOWW.Id as TypeOfWorkId,
                    TOWW.ServerId as TypeOfWorkServerId,
                    TOWW.Code as TypeOfWorkCode,
                    TOWW.Description as TypeOfWorkDescription,

                    W.HasBeenPausedCount as HasBeenPausedCount,
                    W.HasBeenResumedCount as HasBeenResumedCount,
                    W.LatestStartedResumedDate as LatestStartedResumedDate,
                     
                    SM.Id as StaffId,
                    SM.ServerId as ServerStaffId ,
                    SM.Code as StaffCode,
                    SM.FirstName as StaffFirstName,
                    SM.LastName as StaffLastName
                FROM 
                    WorkOrders W    
                        LEFT JOIN WorkOrderOfflineState WOS ON (WOS.WorkOrderId = W.Id)
                        LEFT JOIN FailureTypes FTW ON (FTW.Id = W.FailureTypeId)
                        LEFT JOIN Failures FW ON (FW.Id = W.FailureId)
                        LEFT JOIN RootCauses RCW ON (RCW.Id = W.RootCauseId)
                        LEFT JOIN RepairTypes RTW ON (RTW.Id = W.RepairTypeId)
                        LEFT JOIN StaffMembers SM ON (SM.Id = W.StaffId)
                        LEFT JOIN Components CW ON (CW.Id = W.FailedComponentId)
                        LEFT JOIN TypesOfWork TOWW ON (TOWW.Id = W.TypeOfWorkId)
                        LEFT JOIN StaffMembers SMS ON (SMS.Id = WOS.StaffId)
                ", properties.TrimEnd(','));
            // Like the other work order select, the text ends after its joins with no WHERE, ready
            // for the caller to append one.
            return sql;
        }
        #endregion
       
        #region Fields

        /// <summary>
        /// These are computed or joined read-only columns, plus Id. They are not written when a
        /// work order is inserted.
        /// </summary>
        private static readonly HashSet<string> _ignoreWorkOrderInsertColumns = new HashSet<string>
        {
            nameof(WorkOrder.Id),
            "ErrorCount",
            "HasChanges",
            "Signature",
            "SignatureName",
            "IsMine",
            "AssetLookupFreeText",
            nameof(WorkOrder.CanSync),
            "FailureTypeCode",
            "FailureTypeDescription",
            "FailureCode",
            "FailureDescription",
            "RootCauseCode",
            "RootCauseDescription",
            "RepairTypeCode",
            "RepairTypeDescription",
            nameof(WorkOrder.FailureTypeServerId),
            nameof(WorkOrder.FailureServerId),
            nameof(WorkOrder.RootCauseServerId),
            nameof(WorkOrder.RepairTypeServerId),
            "ServerStaffId",
            "StaffCode",
            "StaffDescription",
            "StaffFirstName",
            "StaffLastName",
            "FailedComponentCode",
            "FailedComponentDescription",
            "FailedComponentServerId",
            "TypeOfWorkServerId",
            "TypeOfWorkCode",
            "TypeOfWorkDescription",
            "HasBeenPausedCount",
            "HasBeenResumedCount",
            "LatestStartedResumedDate"
        };

        /// <summary>
        /// Id and UserProfileConnectionId identify the row and are never changed. MobileStatus and
        /// the pause/resume counters change only through the confirming-save update.
        /// </summary>
        private static readonly HashSet<string> _ignoreWorkOrderUpdateColumns = new HashSet<string>
        {
            nameof(WorkOrder.Id),
            nameof(WorkOrder.UserProfileConnectionId),
            "ErrorCount",
            "MobileStatus",
            "HasChanges",
            "Signature",
            "SignatureName",
            "IsMine",
            "AssetLookupFreeText",
            nameof(WorkOrder.CanSync),
            "FailureTypeCode",
            "FailureTypeDescription",
            "FailureCode",
            "FailureDescription",
            "RootCauseCode",
            "RootCauseDescription",
            "RepairTypeCode",
            "RepairTypeDescription",
            nameof(WorkOrder.FailureTypeServerId),
            nameof(WorkOrder.FailureServerId),
            nameof(WorkOrder.RootCauseServerId),
            nameof(WorkOrder.RepairTypeServerId),
            "ServerStaffId",
            "StaffCode",
            "StaffDescription",
            "StaffFirstName",
            "StaffLastName",
            "FailedComponentCode",
            "FailedComponentDescription",
            "FailedComponentServerId",
            "TypeOfWorkServerId",
            "TypeOfWorkCode",
            "TypeOfWorkDescription",
            "HasBeenPausedCount",
            "HasBeenResumedCount"
        };

        /// <summary>
        /// These columns are owned by the device. They are skipped only when the update comes from
        /// the server.
        /// </summary>
        private static readonly HashSet<string> _mobileOnlyBaseColumns = new HashSet<string>
        {
            "LatestStartedResumedDate"
        };

        /// <summary>
        /// Holds Id plus the computed document columns. Unlike the update set, it keeps ParentId,
        /// ServerId, UserProfileConnectionId, MandatorySharedDocumentId and WaiverResult, so a new
        /// document row stores them directly.
        /// </summary>
        private static readonly HashSet<string> _workOrderDocumentInsertIgnoredProperties = new HashSet<string>
        {
            nameof(WorkOrderDocument.Id),
            "HasContent",
            "PendingDeletion",
            "ErrorCount",
            "ServerWorkOrderId"
        };

        /// <summary>
        /// These are the key and ownership columns, plus the two fields owned by the offline-state
        /// update.
        /// </summary>
        private static readonly HashSet<string> _workOrderDocumentUpdateIgnoredProperties = new HashSet<string>
        {
            nameof(WorkOrderDocument.Id),
            "ParentId",
            "ServerId",
            "UserProfileConnectionId",
            "PendingDeletion",
            "ErrorCount",
            "ServerWorkOrderId",
            "MandatorySharedDocumentId",
            "WaiverResult"
        };
        #endregion
    }
}

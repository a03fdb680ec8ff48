/*
 * Writes downloaded work orders into the local store. FetchExistingDownloadWorkOrders finds which
 * server ids already have local rows for a profile connection and reports their effective mobile
 * status. InsertDownloadedWorkOrders and UpdateDownloadedWorkOrders run statements from a shared
 * WorkOrderSqlBuilder on the caller's connection. Each update is followed by a call to the
 * conflict handler for updates.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Plugins.Storage;
using VelnoVel.Mobile.WorkManager.Commands;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories.Builders;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public class SyncWorkOrderDownloadSavesRepository : RepositoryBase, ISyncWorkOrderDownloadSavesRepository
    {
	    private readonly ISyncRecordConflictHandlerForWorkOrder _conflictHandler;
	    private readonly WorkOrderSqlBuilder _sqlBuilder = new WorkOrderSqlBuilder();
		private static class SqlConstants
    {
		/// <summary>
		/// When an offline state row exists, its MobileStatus overrides the work order's own. The
		/// server ids are placed directly in the IN list, and only the profile connection id is
		/// bound to the ? parameter.
		/// </summary>
		public const string FetchWorkOrders = @"
SELECT 
  w.Id MobileId, w.ServerId, CASE WHEN o.MobileStatus IS NULL THEN w.MobileStatus ELSE o.MobileStatus END AS MobileStatus   
FROM WorkOrders w
LEFT OUTER JOIN WorkOrderOfflineState o ON o.WorkOrderId = w.Id
WHERE (w.UserProfileConnectionId = ?) AND (w.ServerId IN ({0}))";
    }

        public SyncWorkOrderDownloadSavesRepository(IDbStore dbStore, 
            ISyncRecordConflictHandlerForWorkOrder conflictHandler)
            : base(dbStore)
        {
            _conflictHandler = conflictHandler;
        }

        public List<WorkOrderDownloadData> FetchExistingDownloadWorkOrders(IDbConnection connection, int userProfileConnectionId, IEnumerable<long> serverIds)
        {
            // Ids are joined with commas; e.g. [7, 8] becomes "7,8", so the clause reads IN (7,8).
            var id = string.Join(",", serverIds);
            return connection.Query<WorkOrderDownloadData>(
                string.Format(CultureInfo.InvariantCulture, SqlConstants.FetchWorkOrders, id),
                new object[]
                    {
                        userProfileConnectionId
                    });
        }

        public void InsertDownloadedWorkOrders(IDbConnection connection, List<WorkOrder> downloadedWorkOrders)
        {
            // An empty list returns before the builder is asked for any statements.
            if (downloadedWorkOrders.Count <= 0)
            {
                return;
            }

            var sqlBuilderResults = _sqlBuilder.CreateInsertStatements(downloadedWorkOrders);
            // The builder may return several statements; they are executed in the order given.
            foreach (var result in sqlBuilderResults)
            {
                connection.Execute(result.Statement, result.Parameters);
            }
        }

        public void UpdateDownloadedWorkOrders(IDbConnection connection, List<WorkOrder> downloadedWorkOrders)
        {
            foreach (var downloadedWorkOrder in downloadedWorkOrders)
            {
                var t = _sqlBuilder.CreateUpdateStatement(downloadedWorkOrder, true);
                connection.Execute(t.Statement, t.Parameters);

                var context = WorkOrderConflictContext.CreateForWorkOrder(downloadedWorkOrder.UserProfileConnectionId,
                    downloadedWorkOrder.Id.Value, downloadedWorkOrder.HasChanges, null);
                // The conflict handler checks each update right after its statement runs. An
                // invalid result throws MxpException, which leaves the remaining work orders
                // unprocessed while earlier updates stay executed on the connection.
                var notification = _conflictHandler.ForUpdate(connection, context);
                if (!notification.IsValid())
                {
                    throw new MxpException(notification.ToString());
                }
            }
        }
    }
}

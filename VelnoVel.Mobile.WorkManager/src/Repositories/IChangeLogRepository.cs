/*
 * Declares change log storage for work orders. It builds a list from existing entries plus a new
 * entry, saves and deletes single entries, fetches entries per user profile or per work order, and
 * checks whether a work order has changes. Every call except CreateChangeLog and
 * FetchWorkOrderChangeLogAsync works on an IDbConnection passed in by the caller.
 */
using System.Collections.Generic;
using VelnoVel.Core;
using VelnoVel.Mobile.Plugins.Storage;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public interface IChangeLogRepository
    {

        List<WorkOrderChangeLogEntry> CreateChangeLog(List<WorkOrderChangeLogEntry> existingEntries, WorkOrderChangeLogEntry newEntry);


        void DeleteWorkOrderChangeLogEntry(IDbConnection connection, WorkOrderChangeLogEntry entry);


        List<WorkOrderChangeLogEntry> FetchChangeLog(IDbConnection connection, int userProfileId);


        List<WorkOrderChangeLogEntry> FetchWorkOrderChangeLog(IDbConnection connection, int workOrderId);
        System.Threading.Tasks.Task<List<WorkOrderChangeLogEntry>> FetchWorkOrderChangeLogAsync(int workOrderId);


        bool SaveWorkOrderChangeLogEntry(IDbConnection connection, WorkOrderChangeLogEntry newEntry, Notification results);
        bool HasWorkOrderChanges(IDbConnection connection, int workOrderId);
    }
}

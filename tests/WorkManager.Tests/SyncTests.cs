/*
 * End-to-end sync tests against the host's fake server. The first test checks that a sync brings
 * down the user's work orders and tasks but not another staff member's. It then records a read and
 * a start offline, syncs, and checks that the change log is empty and the server holds both
 * activities in order with the start's reason. The second test reassigns a work order on the
 * server while the order still has an unsynced read. The delete must be parked as a sync record
 * with a DownloadDelete error and must stay parked while the change remains. Once the offline
 * changes are undone, the next sync removes the order, its record and its errors.
 */
using System.Linq;
using System.Threading.Tasks;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.WorkManager;
using VelnoVel.Mobile.WorkManager.Commands;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Sync;
using Xunit;

namespace WorkManagerTests
{
    [Collection(AppCollection.Name)]
    public class SyncTests
    {
        private readonly WorkManagerHost _host;

        public SyncTests(WorkManagerHost host) => _host = host;

        private int ConnectionId => _host.Connection.Id.Value;

        /// <summary>
        /// Returns null rather than throwing when no work order has the code, which the second test
        /// relies on once WO1002 is deleted.
        /// </summary>
        private async Task<WorkOrder> FetchWorkOrderAsync(string code) =>
            (await _host.Store.WorkOrders.FetchWorkOrdersAsync(ConnectionId)).SingleOrDefault(x => x.Code == code);

        [Fact]
        public async Task SyncDownloadsTheUsersWorkAndUploadsWhatWasDoneOffline()
        {
            await _host.SyncAsync();

            var codes = (await _host.Store.WorkOrders.FetchWorkOrdersAsync(ConnectionId)).Select(x => x.Code).ToList();
            Assert.Contains("WO1001", codes);
            Assert.DoesNotContain("WO1003", codes); // allotted to another staff member
            var workOrder = await FetchWorkOrderAsync("WO1001");
            Assert.NotEmpty(await _host.Store.WorkTasks.FetchTasksAsync(workOrder.Id.Value, new Notification(), false));

            WorkManagerHost.AssertValid(await _host.Store.WorkOrders.ReadAsync(workOrder.Id.Value, null));
            // The start is queued with the reason "On site", which is checked below in the
            // uploaded activity's body.
            WorkManagerHost.AssertValid(await _host.Store.WorkOrders.StartAsync(workOrder.Id.Value, null, "On site", null, null));
            Assert.Equal(MobileStatus.Started, (await _host.Store.WorkOrders.FetchWorkOrderAsync(workOrder.Id.Value, false)).MobileStatus);
            // Starting requests a sync. The last recorded request must be delayed by one minute
            // rather than run at once.
            Assert.Equal(1, WorkManagerHost.SyncRequests.Last().DelayedExecutionInMinutes);

            await _host.SyncAsync();

            // An empty change log after the sync shows that both queued changes were uploaded.
            Assert.Empty(await _host.Store.ChangeLog.FetchWorkOrderChangeLogAsync(workOrder.Id.Value));
            var server = _host.ServerState();
            var activity = server["Activity"].Where(x => (long)x["WorkOrderId"] == 1001).ToList();
            // The server keeps the activities in the order they were done offline: the read, then
            // the start.
            Assert.Equal(new[] { "Read", "Start" }, activity.Select(x => (string)x["Action"]));
            Assert.Equal("On site", (string)activity[1]["Body"]["Reason"]);
            // The server's copy of the work order now carries the status sent with the start,
            // stored as a raw integer.
            Assert.Equal(20, (int)server["Entities"]["WorkOrder"].Single(x => (long)x["Id"] == 1001)["MobileStatus"]);
            Assert.Equal(MobileStatus.Started, (await FetchWorkOrderAsync("WO1001")).MobileStatus);
        }

        [Fact]
        public async Task ServerDeleteOfAWorkOrderWithOfflineChangesIsParkedUntilTheChangesAreGone()
        {
            await _host.SyncAsync();
            var workOrder = await FetchWorkOrderAsync("WO1002");
            WorkManagerHost.AssertValid(await _host.Store.WorkOrders.ReadAsync(workOrder.Id.Value, null));

            // Moving the work order to another staff member drops it from this user's download,
            // which the app treats as a delete.
            _host.ChangeServerState(state => state["Entities"]["WorkOrder"].Single(x => (long)x["Id"] == 1002)["StaffId"] = 102); // given to another staff member
            await Mxp.App.SyncMonitor().ExecuteSyncAsync(new SyncOptions(true));

            // Kept with its change, the delete parked as a sync record, and the user told.
            Assert.NotNull(await FetchWorkOrderAsync("WO1002"));
            // Exactly one record is parked: the delete, holding the server id and pointing at the
            // local work order.
            var parked = Assert.Single(await _host.Store.SyncRecords.FetchAllAsync(ConnectionId, new Notification()));
            Assert.Equal(workOrder.Id, parked.WorkOrderId);
            Assert.Equal(1002, parked.Content.Id);
            Assert.Contains(await _host.Store.Errors.FetchErrorsAsync(workOrder.Id.Value, new Notification()), x => x.ErrorType == ErrorType.DownloadDelete);

            var operation = new WorkManagerOperation(Mxp.App.State().ActiveUserProfileConnection.ToWorkManagerContext());
            // Processing parked records while the read is still unsynced must leave both the work
            // order and its record in place.
            WorkManagerHost.AssertValid((await Mxp.IoC.Resolve<IProcessOfflineSyncRecordsCommand>().ExecuteAsync(new ProcessOfflineSyncRecordsCommandContext(operation))).Notification);
            Assert.NotNull(await FetchWorkOrderAsync("WO1002"));
            Assert.Single(await _host.Store.SyncRecords.FetchAllAsync(ConnectionId, new Notification()));

            // Undoing the offline changes removes the read, so nothing holds back the parked
            // delete on the next sync.
            WorkManagerHost.AssertValid((await Mxp.IoC.Resolve<IUndoOfflineChangesCommand>().ExecuteAsync(new UndoOfflineChangesCommandContext(ConnectionId, workOrder.Id.Value))).Notification);
            await _host.SyncAsync();

            // After that sync the work order, its parked record and its DownloadDelete error are
            // all gone.
            Assert.Null(await FetchWorkOrderAsync("WO1002"));
            Assert.Empty(await _host.Store.SyncRecords.FetchAllAsync(ConnectionId, new Notification()));
            Assert.Empty(await _host.Store.Errors.FetchErrorsAsync(workOrder.Id.Value, new Notification()));
        }
    }
}

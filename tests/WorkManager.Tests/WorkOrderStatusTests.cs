/*
 * Runs a work order created in the field through the offline store's status moves and checks what
 * each one leaves behind: the order's status, timestamps and counters, and the change log entries
 * that a sync would upload. Each test creates its own order with CreateWorkOrderAsync and deletes
 * it in a finally block, so the store that the shared host keeps holds no extra orders for later
 * tests. ChangesAsync reduces the change log to its change types, which lets the tests compare
 * whole logs as arrays.
 */
using System.Linq;
using System.Threading.Tasks;
using VelnoVel.Mobile.WorkManager.Models;
using Xunit;

namespace WorkManagerTests
{
    /// <summary>
    /// Work on an order created in the field, through the app's offline store: each status move is checked, applied to
    /// the order and logged for upload; a refused move changes and logs nothing. The order is removed afterwards.
    /// </summary>
    [Collection(AppCollection.Name)]
    public class WorkOrderStatusTests
    {
        /// <summary>
        /// The shared host, which gives access to its store and connection.
        /// </summary>
        private readonly WorkManagerHost _host;

        /// <summary>
        /// xUnit passes in the collection's single host instance.
        /// </summary>
        public WorkOrderStatusTests(WorkManagerHost host) => _host = host;

        /// <summary>
        /// Creates the order through the offline save, so its first change log entry is Create.
        /// </summary>
        private async Task<int> CreateWorkOrderAsync()
        {
            // NotStarted is the state from which only Start is allowed; IsMine marks the order as
            // the user's own.
            var workOrder = new WorkOrder { MobileStatus = MobileStatus.NotStarted, IsMine = true, Code = "FIELD-1" };
            // Saves under the host connection; the save fills in workOrder.Id, which is read on
            // the next line.
            WorkManagerHost.AssertValid(await _host.Store.WorkOrders.SaveOfflineWorkOrderAsync(_host.Connection.Id.Value, workOrder));
            return workOrder.Id.Value;
        }

        /// <summary>
        /// Change types in the order the log returns them, so whole histories can be compared as
        /// arrays.
        /// </summary>
        private async Task<ChangeType[]> ChangesAsync(int id) =>
            (await _host.Store.ChangeLog.FetchWorkOrderChangeLogAsync(id)).Select(x => x.Change).ToArray();

        [Fact]
        public async Task StartPauseResumeStopSubmitFollowTheStatusRules()
        {
            var workOrders = _host.Store.WorkOrders;
            var id = await CreateWorkOrderAsync();
            try
            {
                // Pausing an order that has not started is refused, and the message says that only
                // Started is allowed.
                Assert.Contains("can only be changed to Started", (await workOrders.PauseAsync(id, null, null, "Lunch")).ToString());
                // Moving an order to the state it is already in is refused as well.
                Assert.Contains("already NotStarted", (await workOrders.ReadAsync(id, null)).ToString());
                // Neither refused move changed the log: only Create is there.
                Assert.Equal(new[] { ChangeType.Create }, await ChangesAsync(id));

                // Start records a GPS position and how the barcode was entered; both are checked
                // on the log entry below.
                WorkManagerHost.AssertValid(await workOrders.StartAsync(id, "POINT (1 2)", null, null, BarcodeInputMethodType.ScannedIn));
                WorkManagerHost.AssertValid(await workOrders.PauseAsync(id, null, null, "Lunch"));
                WorkManagerHost.AssertValid(await workOrders.ResumeAsync(id, null));
                WorkManagerHost.AssertValid(await workOrders.StopAsync(id, null));
                // An order that has been stopped cannot be started again; only Submit follows.
                Assert.False((await workOrders.StartAsync(id, null, null, null, null)).IsValid());
                WorkManagerHost.AssertValid(await workOrders.SubmitAsync(id, null));
                // After Submit the order is completed and every further move is refused.
                Assert.Contains("no other state changes", (await workOrders.ResumeAsync(id, null)).ToString());

                var workOrder = await workOrders.FetchWorkOrderAsync(id, false);
                Assert.Equal(MobileStatus.Completed, workOrder.MobileStatus);
                // One pause and one resume, so each counter is exactly 1.
                Assert.Equal((1, 1), (workOrder.HasBeenPausedCount, workOrder.HasBeenResumedCount));
                Assert.NotNull(workOrder.WorkStartedOn);
                Assert.NotNull(workOrder.CompletedOn);
                var log = await _host.Store.ChangeLog.FetchWorkOrderChangeLogAsync(id);
                // Each allowed move adds exactly one entry, in the order the moves were made; the
                // two refused moves at the start added none.
                Assert.Equal(new[] { ChangeType.Create, ChangeType.Start, ChangeType.Pause, ChangeType.Resume, ChangeType.Stop, ChangeType.Submit },
                    log.Select(x => x.Change));
                // log[1] is the Start entry, and it carries the position and barcode method given
                // to StartAsync.
                Assert.Equal(("POINT (1 2)", BarcodeInputMethodType.ScannedIn), (log[1].GpsPosition, log[1].BarcodeInputMethod));
                // log[2] is the Pause entry, and the reason given to PauseAsync is stored on it.
                Assert.Equal("Lunch", log[2].ChangeReason);
            }
            finally
            {
                // Deleting in finally also removes the order when an assertion failed.
                await workOrders.DeleteWorkOrderBaseRecordAsync(id);
            }
        }

        [Fact]
        public async Task SavesAreLoggedOnceAndRefusedOnceCompleted()
        {
            var workOrders = _host.Store.WorkOrders;
            var id = await CreateWorkOrderAsync();
            try
            {
                // The order is fetched back so that the saves below send the stored record with
                // new notes.
                var workOrder = await workOrders.FetchWorkOrderAsync(id, false);
                workOrder.Notes = "First";
                WorkManagerHost.AssertValid(await workOrders.SaveOfflineWorkOrderAsync(_host.Connection.Id.Value, workOrder));
                workOrder.Notes = "Second";
                // A second save before any upload does not add a second entry.
                WorkManagerHost.AssertValid(await workOrders.SaveOfflineWorkOrderAsync(_host.Connection.Id.Value, workOrder));
                // Two saves produce a single Save entry after Create.
                Assert.Equal(new[] { ChangeType.Create, ChangeType.Save }, await ChangesAsync(id));

                WorkManagerHost.AssertValid(await workOrders.StartAsync(id, null, null, null, null));
                WorkManagerHost.AssertValid(await workOrders.StopAsync(id, null));
                // Submit moves the order to Completed, which is why the save below is refused.
                WorkManagerHost.AssertValid(await workOrders.SubmitAsync(id, null));
                workOrder = await workOrders.FetchWorkOrderAsync(id, false);
                workOrder.Notes = "Late";
                // Saving a completed order is refused.
                Assert.False((await workOrders.SaveOfflineWorkOrderAsync(_host.Connection.Id.Value, workOrder)).IsValid());

                // The refused save did not reach the store: the notes are still those of the
                // second save.
                Assert.Equal("Second", (await workOrders.FetchWorkOrderAsync(id, false)).Notes);
                // The one Save entry now comes after Stop and before Submit, and the refused late
                // save added nothing.
                Assert.Equal(new[] { ChangeType.Create, ChangeType.Start, ChangeType.Stop, ChangeType.Save, ChangeType.Submit }, await ChangesAsync(id));
            }
            finally
            {
                // Deleting in finally also removes the order when an assertion failed.
                await workOrders.DeleteWorkOrderBaseRecordAsync(id);
            }
        }
    }
}

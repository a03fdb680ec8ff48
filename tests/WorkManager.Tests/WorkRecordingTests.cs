/*
 * Records field work through the screens' own view models, then checks the offline store and,
 * after a sync pass, the server's persisted JSON. OpenAsync starts a view model the way the view
 * loader would, taking its parameters from the navigation request that TestUi recorded, so one
 * screen's command leads to the next screen just as a user's tap does. PickAsync plays the user
 * choosing a row by its code in a lookup, and UntilAsync waits for work that commands run in the
 * background. WorkRecordingRuleTests reuse these helpers on order 1007 to check refusals and
 * defaults rather than uploads.
 */
using System;
using System.Collections;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Commands;
using Newtonsoft.Json.Linq;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Navigation;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.ViewModels;
using Xunit;

namespace WorkManagerTests
{
    /// <summary>
    /// Feedback, failure analysis, tasks, labour, spares and downtimes through the screens' own view models: each
    /// screen is opened with the parameters its navigation request carries (as the views do), the user's edits go into
    /// the model, and its commands save; then a sync pass must bring the change to the server stand-in. WO1004:
    /// feedback and failure analysis; WO1005: tasks, labour and downtimes; WO1006: spares.
    /// </summary>
    [Collection(AppCollection.Name)]
    public class WorkRecordingTests
    {
        /// <summary>
        /// The shared host; each test syncs through it and reads the store and server state from
        /// it.
        /// </summary>
        private readonly WorkManagerHost _host;

        /// <summary>
        /// xUnit builds a new instance for every test, so this constructor runs before each one.
        /// </summary>
        public WorkRecordingTests(WorkManagerHost host)
        {
            _host = host;
            // Resets the shared UI recorder, so alerts or answers from the previous test cannot
            // affect this one.
            Ui.Clear();
        }

        /// <summary>
        /// The one TestUi that the bootstrapper registered; the rule tests use it through this
        /// property as well.
        /// </summary>
        internal static TestUi Ui => TestUi.Instance;

        /// <summary>
        /// Syncs first, so the server's order is downloaded or refreshed, then finds it by server
        /// id among this connection's orders; Single fails if it is missing or appears twice.
        /// </summary>
        private async Task<WorkOrder> SyncAndFetchAsync(long serverId)
        {
            await _host.SyncAsync();
            // The local order has its own Id, which the screens take as WorkOrderId, while
            // ServerId is the server's id.
            return (await _host.Store.WorkOrders.FetchWorkOrdersAsync(_host.Connection.Id.Value)).Single(x => x.ServerId == serverId);
        }

        /// <summary>
        /// Finds one entity of a type in the server's persisted JSON by Id, or gives null if it is
        /// absent, which is how deletions are checked.
        /// </summary>
        private JToken Server(string type, long id) => _host.ServerState()["Entities"][type].SingleOrDefault(x => (long)x["Id"] == id);

        /// <summary>
        /// Checks that the screen's save queued something for upload and that the sync pass
        /// uploaded all of it.
        /// </summary>
        private async Task SyncAndCheckUploadedAsync(WorkOrder workOrder)
        {
            // Without a queued change the pass below would have nothing to upload, and the test
            // would prove nothing.
            Assert.NotEmpty(await _host.Store.ChangeLog.FetchWorkOrderChangeLogAsync(workOrder.Id.Value));
            await _host.SyncAsync();
            // The log for the order is empty only once every change in it has been uploaded.
            Assert.Empty(await _host.Store.ChangeLog.FetchWorkOrderChangeLogAsync(workOrder.Id.Value));
        }

        /// <summary>
        /// Loads a screen's view model as the view model loader does, with the parameters of the last navigation
        /// request for that screen (or the ones given) and the saved state if given, and waits for its start.
        /// </summary>
        internal static async Task<T> OpenAsync<T>(object parametersOrKey, IMxpBundle savedState = null) where T : IMxpViewModel
        {
            // A bundle is used as it is; a string is a screen key, and the parameters come from
            // the newest request with that key that is not a back navigation.
            var parameters = parametersOrKey as IMxpBundle
                ?? Ui.Requests.Last(x => x.Key == (string)parametersOrKey && !(x is GoBackNavigationRequest)).Context.Parameters;
            // Resolved from the container, so the view model gets the same store and services as
            // the app.
            var viewModel = Mxp.IoC.Resolve<T>();
            viewModel.Initialise(parameters);
            // Saved state is loaded after Initialise and before start, which is how a recreated
            // screen brings back what the user had entered.
            if (savedState != null)
                viewModel.LoadState(savedState);
            // Events are subscribed before start, so messages published while the screen starts or
            // is open reach it.
            viewModel.SubscribeEvents();
            await viewModel.StartAsync();
            // A wizard's steps show the wizard view model itself, so it is set as its own current
            // step.
            if (viewModel is IMxpWizardViewModel wizard)
                wizard.CurrentStep = (IMxpWizardStepViewModel)wizard; // the step fragments show the wizard's own view model
            return viewModel;
        }

        /// <summary>
        /// The user picks the item with the code in the list look-up the last navigation request opened.
        /// </summary>
        internal static async Task PickAsync<T>(string code, string items = "Items", string select = "SelectCommand") where T : IMxpViewModel
        {
            // The lookup was opened by the command that ran just before, so the newest navigation
            // request carries its key and parameters.
            var lookup = await OpenAsync<T>(Ui.Requests.Last().Key);
            // An alert at this point means that the lookup could not load its items.
            Assert.Empty(Ui.Alerts);
            // Items are found by reflection: the first item with any non-indexed property holding
            // an ILookupModel with the given code. Rows that only wrap a lookup model therefore
            // work as well.
            var item = ((IEnumerable)typeof(T).GetProperty(items).GetValue(lookup)).Cast<object>().First(x => x.GetType().GetProperties()
                .Where(p => p.GetIndexParameters().Length == 0).Select(p => p.GetValue(x)).OfType<ILookupModel>().Any(m => m.Code == code));
            ((IMvxCommand)typeof(T).GetProperty(select).GetValue(lookup)).Execute(item);
        }

        /// <summary>
        /// Polls up to 100 times, 50 ms apart, about five seconds in all, for work that commands
        /// finish in the background; the final check turns a timeout into a failed assertion.
        /// </summary>
        internal static async Task UntilAsync(Func<Task<bool>> condition)
        {
            for (var i = 0; i < 100 && !await condition(); i++)
                await Task.Delay(50);
            Assert.True(await condition());
        }

        /// <summary>
        /// Feedback is saved with the type of work picked from a lookup; the order code is stored
        /// in upper case, and the sync pass sends all of these fields to the server.
        /// </summary>
        [Fact]
        public async Task FeedbackWithTypeOfWorkIsSavedOfflineAndPatchedToTheServer()
        {
            // The sync before the fetch downloads server order 1004 into the store.
            var workOrder = await SyncAndFetchAsync(1004);
            var feedback = await OpenAsync<WorkOrderFeedbackViewModel>(MxpBundle.WithParameter("WorkOrderId", workOrder.Id));
            feedback.WorkOrder.ContractorWorkPerformed = "Replaced the bearing and greased the shaft.";
            feedback.WorkOrder.Notes = "Check again in a month.";
            // Entered in lower case; the check after saving expects WO1004.
            feedback.WorkOrder.Code = "wo1004";
            feedback.WorkOrder.WorkStartedOn = new DateTime(2025, 3, 5, 8, 0, 0);
            // This command opens the type of work lookup, and PickAsync then chooses PM.
            feedback.ViewTypeOfWorkCommand.Execute();
            await PickAsync<TypeOfWorkLookupViewModel>("PM");
            // Picking from the lookup already marks the screen as having unsaved changes.
            Assert.True(feedback.HasChanges);
            await feedback.SaveFeedbackCommand.ExecuteAsync();

            Assert.Empty(Ui.Alerts);
            // Saving clears the screen's changed state.
            Assert.False(feedback.HasChanges);
            var saved = await _host.Store.WorkOrders.FetchWorkOrderAsync(workOrder.Id.Value, false);
            // PM maps to type of work id 302, and the code was stored as WO1004.
            Assert.Equal(("WO1004", 302L, "Check again in a month."), (saved.Code, saved.TypeOfWorkServerId.Value, saved.Notes));
            await SyncAndCheckUploadedAsync(workOrder);

            var server = Server("WorkOrder", 1004);
            // The server holds both the type of work code and its id.
            Assert.Equal(("Replaced the bearing and greased the shaft.", "Check again in a month.", "PM", 302L),
                ((string)server["ContractorWorkPerformed"], (string)server["Notes"], (string)server["TypeOfWorkCode"], (long)server["TypeOfWorkId"]));
            Assert.Equal(new DateTime(2025, 3, 5, 8, 0, 0), (DateTime)server["WorkStartedOn"]);
        }

        /// <summary>
        /// Each of the five lookups opens from its command and is answered with a code; the server
        /// then holds the ids of the items picked.
        /// </summary>
        [Fact]
        public async Task FailureAnalysisPickedFromLookupsIsUploaded()
        {
            var workOrder = await SyncAndFetchAsync(1004);
            var analysis = await OpenAsync<FailureAnalysisViewModel>(MxpBundle.WithParameter("WorkOrderId", workOrder.Id));
            // Each lookup command records a navigation request, and PickAsync opens the screen for
            // the newest one.
            analysis.LookupFailedComponentCommand.Execute();
            await PickAsync<AssetComponentLookupViewModel>("SEAL");
            analysis.LookupFailureTypeCommand.Execute();
            await PickAsync<FailureTypeLookupViewModel>("MECH");
            analysis.LookupFailureCommand.Execute();
            await PickAsync<FailureLookupViewModel>("LEAK");
            analysis.LookupRootCauseCommand.Execute();
            await PickAsync<RootCauseLookupViewModel>("AGE");
            analysis.LookupRepairTypeCommand.Execute();
            await PickAsync<RepairTypeLookupViewModel>("REPL");
            // One save stores all five picks.
            await analysis.SaveFailureAnalysisCommand.ExecuteAsync();

            Assert.Empty(Ui.Alerts);
            var saved = await _host.Store.WorkOrders.FetchWorkOrderAsync(workOrder.Id.Value, false);
            // The store holds the codes of the component, failure and repair type.
            Assert.Equal(("SEAL", "LEAK", "REPL"), (saved.FailedComponentCode, saved.FailureCode, saved.RepairTypeCode));
            await SyncAndCheckUploadedAsync(workOrder);

            var server = Server("WorkOrder", 1004);
            // The ids come back in the order of the names: component SEAL 5101, failure type MECH
            // 201, failure LEAK 211, root cause AGE 231, repair type REPL 221.
            Assert.Equal(new long[] { 5101, 201, 211, 231, 221 },
                new[] { "FailedComponentId", "FailureTypeId", "FailureId", "RootCauseId", "RepairTypeId" }.Select(x => (long)server[x]));
        }

        /// <summary>
        /// Task 2005 is completed with a meter reading and notes, and task 2006 is started from its
        /// detail screen after an asset scan; the server then holds the completion and a TaskStart
        /// activity.
        /// </summary>
        [Fact]
        public async Task TaskIsCompletedWithAReadingAndAnotherStartedByScan()
        {
            var workOrder = await SyncAndFetchAsync(1005);
            var tasks = await OpenAsync<TasksViewModel>(MxpBundle.WithParameter("WorkOrderId", workOrder.Id));
            // The Tasks list can hold rows without a WorkTask, which is why the lookup uses ?.
            await tasks.ViewTaskCommand.ExecuteAsync(tasks.Tasks.Single(x => x.WorkTask?.ServerId == 2005));
            // ViewTaskCommand recorded a ViewTask request, whose parameters open this detail
            // screen.
            var detail = await OpenAsync<TasksDetailViewModel>("ViewTask");
            detail.WorkTask.IsComplete = true;
            detail.WorkTask.CompletedOnMeterReading = 1520;
            detail.WorkTask.Notes = "Oil was dark.";
            await detail.SaveTaskDetailsCommand.ExecuteAsync();

            await tasks.ViewTaskCommand.ExecuteAsync(tasks.Tasks.Single(x => x.WorkTask?.ServerId == 2006));
            var second = await OpenAsync<TasksDetailViewModel>("ViewTask");
            // The start asks for an asset scan, which opens AssetScanView.
            await second.StartWorkTaskCommand.ExecuteAsync(true);
            var scan = await OpenAsync<AssetScanViewModel>("AssetScanView");
            scan.Barcode = "P101-BC";
            // Finishing the scan lets the pending task start go on in the background.
            await scan.CompleteScanCommand.ExecuteAsync();
            // Waits until the StartTask entry appears in the change log, because the start does
            // not finish before this await returns.
            await UntilAsync(async () => (await _host.Store.ChangeLog.FetchWorkOrderChangeLogAsync(workOrder.Id.Value)).Any(x => x.Change == ChangeType.StartTask));
            scan.UnsubscribeEvents(); // the scan screen is gone: a later test's scan must not reach it
            Assert.Empty(Ui.Alerts);
            // The completion and the task start are uploaded in one pass.
            await SyncAndCheckUploadedAsync(workOrder);

            var server = Server("WorkOrderTask", 2005);
            Assert.Equal((true, 1520.0, "Oil was dark."), ((bool)server["IsComplete"], (double)server["CompletedOnMeterReading"], (string)server["Notes"]));
            // A started task shows on the server as a TaskStart activity for task 2006.
            Assert.Contains(_host.ServerState()["Activity"], x => (string)x["Action"] == "TaskStart" && (long?)x["TaskId"] == 2006);
        }

        /// <summary>
        /// A new labour item is booked on staff member MJONES and existing item 3002 is edited;
        /// both reach the server with their times in minutes.
        /// </summary>
        [Fact]
        public async Task LabourIsAddedForAStaffMemberAndAnotherItemEdited()
        {
            var workOrder = await SyncAndFetchAsync(1005);
            var labour = await OpenAsync<WorkOrderLabourViewModel>(MxpBundle.WithParameter("WorkOrderId", workOrder.Id));
            // AddLabourCommand is cast to the async command type so that the test can await it
            // before opening the detail screen.
            await ((IMvxAsyncCommand)labour.AddLabourCommand).ExecuteAsync();
            var added = await OpenAsync<LabourDetailViewModel>("AddLabourDetails");
            added.LookupStaffMemberCommand.Execute();
            // The staff lookup lists StaffMembers and selects with AssignStaffMemberCommand, not
            // the default property names.
            await PickAsync<LabourStaffLookupViewModel>("MJONES", "StaffMembers", "AssignStaffMemberCommand");
            added.Model.PerformedOn = new DateTime(2025, 3, 5, 10, 0, 0);
            // NormalTime 90 and Overtime1 15 arrive on the server as NormalTimeInMinutes and
            // Overtime1InMinutes.
            added.Model.NormalTime = 90;
            added.Model.Overtime1 = 15;
            await added.SaveLabourCommand.ExecuteAsync();

            // The labour list holds group rows, which are skipped so that the row's WorkTaskLabour
            // exists.
            labour.ViewLabourCommand.Execute(labour.Labour.Single(x => !x.IsGroup && x.WorkTaskLabour.ServerId == 3002));
            var edited = await OpenAsync<LabourDetailViewModel>("ViewLabourDetails");
            edited.Model.NormalTime = 45;
            await edited.SaveLabourCommand.ExecuteAsync();
            Assert.Empty(Ui.Alerts);
            await SyncAndCheckUploadedAsync(workOrder);

            var items = _host.ServerState()["Entities"]["WorkTaskLabourItem"].Where(x => (long)x["WorkOrderId"] == 1005).ToList();
            // MJONES is staff id 102 on the server.
            Assert.Contains(items, x => (long)x["StaffId"] == 102 && (int)x["NormalTimeInMinutes"] == 90 && (int)x["Overtime1InMinutes"] == 15);
            Assert.Equal(45, (int)Server("WorkTaskLabourItem", 3002)["NormalTimeInMinutes"]);
        }

        /// <summary>
        /// Spare 3102 is approved and issued from the list, edited to 1.5 used, and spare 3103 is
        /// deleted; the server then shows the quantities and no longer holds 3103.
        /// </summary>
        [Fact]
        public async Task SparesAreApprovedIssuedEditedAndDeleted()
        {
            var workOrder = await SyncAndFetchAsync(1006);
            var spares = await OpenAsync<SparesViewModel>(MxpBundle.WithParameter("WorkOrderId", workOrder.Id));
            var seal = spares.Spares.Single(x => x.Spare.ServerId == 3102);
            // The spare belongs to task 2007, whose id its uploads are sent under.
            Assert.Equal(2007L, seal.Spare.ParentServerId); // the task id the spare's uploads are sent under
            spares.SelectSpareCommand.Execute(seal);
            // Approving runs in the background, so the store is polled until QuantityApproved
            // reaches 2.
            spares.ApproveSparesCommand.Execute();
            await UntilAsync(async () => (await _host.Store.WorkTaskSpares.FetchWorkTaskSparesByWorkOrderIdAsync(workOrder.Id.Value, new Notification()))
                .Single(x => x.ServerId == 3102).QuantityApproved == 2);
            // Issuing while the approval task is still busy would run into it, so the test waits
            // for the flag to clear.
            await UntilAsync(() => Task.FromResult(!spares.IsBusyWithApproveAllBackgroundTask));
            // The spare is selected again from the current list rows.
            spares.SelectSpareCommand.Execute(spares.Spares.Single(x => x.Spare.ServerId == 3102));
            spares.IssueSparesCommand.Execute();
            // Issuing sets QuantityUsed to 2, again in the background.
            await UntilAsync(async () => (await _host.Store.WorkTaskSpares.FetchWorkTaskSparesByWorkOrderIdAsync(workOrder.Id.Value, new Notification()))
                .Single(x => x.ServerId == 3102).QuantityUsed == 2);

            spares.ViewSpareCommand.Execute(spares.Spares.Single(x => x.Spare.ServerId == 3102));
            var edited = await OpenAsync<SpareDetailViewModel>("ViewSpare");
            // The edit lowers the used quantity from 2 to 1.5.
            edited.Model.QuantityUsed = 1.5;
            await edited.SaveSpareCommand.ExecuteAsync();
            spares.ViewSpareCommand.Execute(spares.Spares.Single(x => x.Spare.ServerId == 3103));
            var oil = await OpenAsync<SpareDetailViewModel>("ViewSpare");
            // Deleting here removes 3103 from the server after the sync.
            await oil.DeleteSpareCommand.ExecuteAsync();
            Assert.Empty(Ui.Alerts);
            await SyncAndCheckUploadedAsync(workOrder);

            var server = Server("WorkTaskSpare", 3102);
            // The server stores the approved quantity in ApprovedQuantityRequired and the used
            // quantity in NettQuantityUsed.
            Assert.Equal((2.0, 1.5), ((double)server["ApprovedQuantityRequired"], (double)server["NettQuantityUsed"]));
            Assert.Null(Server("WorkTaskSpare", 3103));
        }

        /// <summary>
        /// A stock item and a direct purchase item are added through their wizards, each recreated
        /// from saved state partway through, so that state restore is covered; the server then
        /// holds both spares.
        /// </summary>
        [Fact]
        public async Task SparesAreAddedThroughTheStockItemAndDirectPurchaseWizards()
        {
            var workOrder = await SyncAndFetchAsync(1006);
            var spares = await OpenAsync<SparesViewModel>(MxpBundle.WithParameter("WorkOrderId", workOrder.Id));
            // The argument picks which wizard opens: stock item or direct purchase.
            spares.AddSpareCommand.Execute((int)WorkTaskSpareItemType.StockItem);
            var stock = await OpenAsync<StockItemWizardViewModel>("StockItemWizard");
            stock.LookupWarehouseCommand.Execute();
            await PickAsync<WarehouseLookupViewModel>("MAIN");
            stock.LookupStockItemCommand.Execute();
            await PickAsync<StockItemLookupViewModel>("OIL-10");
            var state = new MxpBundle();
            // Save state, then OpenAsync with that state, stands in for the screen being destroyed
            // and rebuilt; the picks made so far must survive it.
            stock.SaveState(state); // the screen is recreated from its saved state
            // Reopened with the same navigation parameters plus the saved state.
            stock = await OpenAsync<StockItemWizardViewModel>("StockItemWizard", state);
            stock.QuantityRequired = 4;
            // Completing the wizard saves the spare.
            await stock.CompleteWizardCommand.ExecuteAsync();

            spares.AddSpareCommand.Execute((int)WorkTaskSpareItemType.DirectPurchaseItem);
            var purchase = await OpenAsync<DirectPurchaseItemWizardViewModel>("DirectPurchaseItemWizard");
            purchase.Spare.ItemDescription = "Coupling guard";
            // Moves past the description step.
            purchase.StepNextCommand.Execute(null);
            // A fresh bundle, so nothing saved from the stock wizard leaks into this one.
            purchase.SaveState(state = new MxpBundle());
            purchase = await OpenAsync<DirectPurchaseItemWizardViewModel>("DirectPurchaseItemWizard", state);
            purchase.LookupSupplierCommand.Execute();
            await PickAsync<SupplierLookupViewModel>("PUMPCO");
            purchase.LookupUnitOfMeasurementCommand.Execute();
            await PickAsync<UnitOfMeasurementLookupViewModel>("EA");
            purchase.QuantityRequired = 1;
            // Moves to the price step.
            purchase.StepNextCommand.Execute(null);
            purchase.UnitPrice = 350m;
            await purchase.CompleteWizardCommand.ExecuteAsync();
            Assert.Empty(Ui.Alerts);
            await SyncAndCheckUploadedAsync(workOrder);

            var added = _host.ServerState()["Entities"]["WorkTaskSpare"].Where(x => (long)x["WorkOrderId"] == 1006).ToList();
            // Stock items reach the server as ItemType 0, and OIL-10 in warehouse MAIN is
            // warehouse item 5502.
            Assert.Contains(added, x => (int)x["ItemType"] == 0 && (long?)x["WarehouseItemId"] == 5502 && (double)x["QuantityRequired"] == 4);
            // PUMPCO is supplier 5301, EA is unit 5401, and the price is kept in
            // UnitPriceInSourceCurrency.
            Assert.Contains(added, x => (int)x["ItemType"] == (int)WorkTaskSpareItemType.DirectPurchaseItem && (string)x["ItemDescription"] == "Coupling guard"
                && (long?)x["SupplierId"] == 5301 && (long?)x["UnitId"] == 5401 && (double)x["UnitPriceInSourceCurrency"] == 350);
        }

        /// <summary>
        /// A new downtime with a reason, times and notes is saved, and downtime 3202 is deleted;
        /// the server keeps the duration in minutes.
        /// </summary>
        [Fact]
        public async Task DowntimeIsRecordedAndAnotherDeleted()
        {
            var workOrder = await SyncAndFetchAsync(1005);
            var downtimes = await OpenAsync<WorkOrderDowntimesViewModel>(MxpBundle.WithParameter("WorkOrderId", workOrder.Id));
            downtimes.AddWorkOrderDowntimeCommand.Execute();
            var added = await OpenAsync<WorkOrderDowntimeDetailViewModel>("AddWorkOrderDowntime");
            added.LookupTimeLossReasonCommand.Execute();
            // BRKDN is downtime loss id 601 on the server.
            await PickAsync<TimeLossReasonLookupViewModel>("BRKDN");
            added.Model.DownFrom = new DateTime(2025, 3, 5, 13, 0, 0);
            // From 13:00 to 14:30 is 90 minutes, the Duration expected on the server.
            added.Model.DownTo = new DateTime(2025, 3, 5, 14, 30, 0);
            added.Model.Notes = "Seal failed again.";
            await added.SaveDowntimeCommand.ExecuteAsync();

            downtimes.ViewWorkOrderDowntimeCommand.Execute(downtimes.WorkOrderDowntimes.Single(x => x.WorkOrderDowntime.ServerId == 3202));
            var existing = await OpenAsync<WorkOrderDowntimeDetailViewModel>("ViewWorkOrderDowntime");
            // Deleting here removes 3202 from the server after the sync.
            await existing.DeleteDowntimeCommand.ExecuteAsync();
            Assert.Empty(Ui.Alerts);
            await SyncAndCheckUploadedAsync(workOrder);

            Assert.Null(Server("WorkOrderDowntime", 3202));
            // The new downtime is found by its parent order, reason id, duration and notes,
            // because its server id is not known in advance.
            Assert.Contains(_host.ServerState()["Entities"]["WorkOrderDowntime"], x => (long)x["ParentWorkOrderId"] == 1005
                && (long)x["DowntimeLossId"] == 601 && (int)x["Duration"] == 90 && (string)x["Notes"] == "Seal failed again.");
        }
    }

    /// <summary>
    /// Rules the task, labour, spare and downtime screens rest on, on WO1007: completing tasks in bulk, approving and
    /// issuing spares in bulk, the manual labour prompt and its defaults, the spare wizard's steps, and editing a
    /// downtime.
    /// </summary>
    [Collection(AppCollection.Name)]
    public class WorkRecordingRuleTests
    {
        /// <summary>
        /// The shared host.
        /// </summary>
        private readonly WorkManagerHost _host;
        /// <summary>
        /// Set by WorkOrder1007Async, so ErrorOfAsync and the store checks need that call to run
        /// first in each test.
        /// </summary>
        private WorkOrder _workOrder;

        /// <summary>
        /// xUnit builds a new instance for every test, so this constructor runs before each one.
        /// </summary>
        public WorkRecordingRuleTests(WorkManagerHost host)
        {
            _host = host;
            // Resets the shared UI recorder, so alerts or answers from the previous test cannot
            // affect this one.
            WorkRecordingTests.Ui.Clear();
        }

        /// <summary>
        /// The same shared TestUi the recording tests use.
        /// </summary>
        private static TestUi Ui => WorkRecordingTests.Ui;

        /// <summary>
        /// Syncs, remembers local order 1007 and gives the parameters the order's screens open
        /// with.
        /// </summary>
        private async Task<IMxpBundle> WorkOrder1007Async()
        {
            await _host.SyncAsync();
            _workOrder = (await _host.Store.WorkOrders.FetchWorkOrdersAsync(_host.Connection.Id.Value)).Single(x => x.ServerId == 1007);
            return MxpBundle.WithParameter("WorkOrderId", _workOrder.Id);
        }

        /// <summary>
        /// Finds this order's single validation error that matches the predicate, or null; more
        /// than one match fails the test.
        /// </summary>
        private async Task<WorkOrderError> ErrorOfAsync(Func<WorkOrderError, bool> record) =>
            (await _host.Store.Errors.FetchErrorsAsync(_workOrder.Id.Value, new Notification())).SingleOrDefault(x => record(x) && x.ErrorType == ErrorType.Validation);

        /// <summary>
        /// Complete all finishes the tasks it can and leaves a task that needs a meter reading
        /// incomplete, with a validation error naming that field.
        /// </summary>
        [Fact]
        public async Task CompleteAllCompletesTheTasksAndLeavesATaskWithoutItsMeterReadingWithAnError()
        {
            var tasks = await WorkRecordingTests.OpenAsync<TasksViewModel>(await WorkOrder1007Async());
            // Completing runs in the background, so the test then waits until task 2010 has its
            // validation error.
            tasks.CompleteAllCommand.Execute();
            var hours = tasks.Tasks.Single(x => x.WorkTask?.ServerId == 2010).WorkTask;
            await WorkRecordingTests.UntilAsync(async () => await ErrorOfAsync(x => x.WorkTaskId == hours.Id) != null);

            var saved = await _host.Store.WorkTasks.FetchTasksAsync(_workOrder.Id.Value, new Notification(), false);
            // Sorted by server id, the first task is complete and the second is not; a null
            // IsComplete counts as false.
            Assert.Equal(new bool?[] { true, false }, saved.OrderBy(x => x.ServerId).Select(x => x.IsComplete ?? false).Cast<bool?>());
            Assert.Contains("CompletedOnMeterReading", (await ErrorOfAsync(x => x.WorkTaskId == hours.Id)).Error);
            // Only the task that was completed is logged, as one SaveTask.
            Assert.Equal(new[] { ChangeType.SaveTask }, (await _host.Store.ChangeLog.FetchWorkOrderChangeLogAsync(_workOrder.Id.Value))
                .Where(x => x.TaskId != null).Select(x => x.Change));
        }

        /// <summary>
        /// Approve all and issue all set the quantities on spares that have a required quantity,
        /// and record a validation error for spare 3104, which has none.
        /// </summary>
        [Fact]
        public async Task ApproveAndIssueAllSetTheQuantitiesAndRefuseASpareWithNoQuantityRequired()
        {
            var spares = await WorkRecordingTests.OpenAsync<SparesViewModel>(await WorkOrder1007Async());
            // Both bulk actions must be on for this order.
            Assert.True(spares.CanApproveAll && spares.CanIssueAll); // material manager without requisitions
            var empty = spares.Spares.Single(x => x.Spare.ServerId == 3104).Spare;
            // The stock filter adds warehouse heading rows with no Spare, so the bulk commands
            // also have to cope with such rows.
            spares.FilterTags.SelectTag(WorkTaskSpareFilter.Stock); // the stock view puts a warehouse heading row above its spares
            Assert.Contains(spares.Spares, x => x.Spare == null);
            spares.ApproveAllSparesCommand.Execute();
            // The error for the empty spare shows that the approve-all pass has reached it; the
            // busy flag then shows it has finished.
            await WorkRecordingTests.UntilAsync(async () => await ErrorOfAsync(x => x.WorkTaskSpareId == empty.Id) != null);
            await WorkRecordingTests.UntilAsync(() => Task.FromResult(!spares.IsBusyWithApproveAllBackgroundTask));
            spares.IssueAllSparesCommand.Execute();
            // Issue all also runs in the background and is finished when its busy flag clears.
            await WorkRecordingTests.UntilAsync(() => Task.FromResult(!spares.IsBusyWithIssueAllBackgroundTask));

            var saved = await _host.Store.WorkTaskSpares.FetchWorkTaskSparesByWorkOrderIdAsync(_workOrder.Id.Value, new Notification());
            // Spare 3104 ends with 1 approved and 0 used.
            Assert.Equal((1.0, 0.0), (saved.Single(x => x.ServerId == 3104).QuantityApproved.Value, saved.Single(x => x.ServerId == 3104).QuantityUsed.Value));
            // Spare 3105 is approved and issued with 3 of each.
            Assert.Equal((3.0, 3.0), (saved.Single(x => x.ServerId == 3105).QuantityApproved.Value, saved.Single(x => x.ServerId == 3105).QuantityUsed.Value));
            // Trim is needed because the stored error text has whitespace around the resource
            // message.
            Assert.Equal(AppResources.QuantityRequiredNotSpecified, (await ErrorOfAsync(x => x.WorkTaskSpareId == empty.Id)).Error.Trim());
        }

        /// <summary>
        /// Manual labour is added only after the user confirms, and the new item defaults to staff
        /// 101 and the current time.
        /// </summary>
        [Fact]
        public async Task ManualLabourIsAskedForAndANewItemIsBookedOnTheUsersOwnStaffMember()
        {
            var labour = await WorkRecordingTests.OpenAsync<WorkOrderLabourViewModel>(await WorkOrder1007Async());
            // With the confirmation answered No, the labour detail screen must not open.
            Ui.Confirm = false; // labour is created from start/pause/stop, so the user is asked first
            await ((IMvxAsyncCommand)labour.AddLabourCommand).ExecuteAsync();
            Assert.DoesNotContain(Ui.Requests, x => x.Key == "AddLabourDetails");

            Ui.Confirm = true;
            await ((IMvxAsyncCommand)labour.AddLabourCommand).ExecuteAsync();
            // Confirmed this time, so the request is there and the screen opens from it.
            var added = await WorkRecordingTests.OpenAsync<LabourDetailViewModel>("AddLabourDetails");
            // Only the time is set; staff and performed-on time are left to their defaults.
            added.Model.NormalTime = 20;
            await added.SaveLabourCommand.ExecuteAsync();

            Assert.Empty(Ui.Alerts);
            // The order's only labour item is this new one.
            var saved = Assert.Single(await _host.Store.WorkTaskLabour.FetchWorkTaskLabourByWorkOrderAsync(_workOrder.Id.Value, new Notification()));
            // Staff 101 is the signed-in user's own staff member.
            Assert.Equal((101L, 20), (saved.ServerStaffMemberId.Value, saved.NormalTime));
            // PerformedOn defaults to the current UTC time, so it must lie within the last five
            // minutes.
            Assert.True(saved.PerformedOn <= DateTime.UtcNow && saved.PerformedOn > DateTime.UtcNow.AddMinutes(-5));
        }

        /// <summary>
        /// The stock item wizard stays on a step, with a toast, until that step has a warehouse, an
        /// item and a non-zero quantity; a refused completion saves nothing.
        /// </summary>
        [Fact]
        public async Task TheStockItemWizardMovesOnOnlyWithAWarehouseAnItemAndAQuantity()
        {
            var spares = await WorkRecordingTests.OpenAsync<SparesViewModel>(await WorkOrder1007Async());
            spares.AddSpareCommand.Execute((int)WorkTaskSpareItemType.StockItem);
            var wizard = await WorkRecordingTests.OpenAsync<StockItemWizardViewModel>("StockItemWizard");
            // Without a warehouse the wizard stays on step 0, and the toast gives the reason.
            wizard.StepNextCommand.Execute(null);
            Assert.Equal((0, AppResources.CanStepNextWarehouseRequired), (wizard.CurrentStepIndex, Ui.Toasts.Last()));
            wizard.LookupWarehouseCommand.Execute();
            await WorkRecordingTests.PickAsync<WarehouseLookupViewModel>("MAIN");
            wizard.StepNextCommand.Execute(null);
            // With a warehouse picked, the step moves on to 1.
            Assert.Equal(1, wizard.CurrentStepIndex);
            wizard.LookupStockItemCommand.Execute();
            await WorkRecordingTests.PickAsync<StockItemLookupViewModel>("SEAL-32");
            wizard.QuantityRequired = 0;
            // Quantity 0 is refused at completion, so the wizard stops at step 2.
            await wizard.CompleteWizardCommand.ExecuteAsync();

            Assert.Equal((2, AppResources.CanStepNextQuantityRequired), (wizard.CurrentStepIndex, Ui.Toasts.Last()));
            // The order still has its two existing spares, so nothing was saved.
            Assert.Equal(2, (await _host.Store.WorkTaskSpares.FetchWorkTaskSparesByWorkOrderIdAsync(_workOrder.Id.Value, new Notification())).Count);
        }

        /// <summary>
        /// Editing downtime 3203 sends its new reason and its new duration to the server and keeps
        /// the duration in the store as well.
        /// </summary>
        [Fact]
        public async Task AnEditedDowntimeIsPatchedWithItsNewReasonAndTimes()
        {
            var downtimes = await WorkRecordingTests.OpenAsync<WorkOrderDowntimesViewModel>(await WorkOrder1007Async());
            downtimes.ViewWorkOrderDowntimeCommand.Execute(downtimes.WorkOrderDowntimes.Single(x => x.WorkOrderDowntime.ServerId == 3203));
            var detail = await WorkRecordingTests.OpenAsync<WorkOrderDowntimeDetailViewModel>("ViewWorkOrderDowntime");
            detail.LookupTimeLossReasonCommand.Execute();
            await WorkRecordingTests.PickAsync<TimeLossReasonLookupViewModel>("BRKDN");
            // DownTo is set to DownFrom plus 45 minutes, so Duration should become 45.
            detail.Model.DownTo = detail.Model.DownFrom.Value.AddMinutes(45);
            await detail.SaveDowntimeCommand.ExecuteAsync();
            Assert.Empty(Ui.Alerts);
            // A plain sync: unlike SyncAndCheckUploadedAsync, it does not check the change log.
            await _host.SyncAsync();

            var server = _host.ServerState()["Entities"]["WorkOrderDowntime"].Single(x => (long)x["Id"] == 3203);
            // The server holds both the reason's id 601 and its code BRKDN, together with the new
            // duration.
            Assert.Equal((601L, "BRKDN", 45), ((long)server["DowntimeLossId"], (string)server["DowntimeLossCode"], (int)server["Duration"]));
            // The stored downtime also has Duration 45.
            Assert.Equal(45, (await _host.Store.WorkOrderDowntimes.FetchWorkOrderDowntimesAsync(_workOrder.Id.Value, new Notification()))
                .Single(x => x.ServerId == 3203).Duration);
        }
    }
}

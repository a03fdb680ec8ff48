/*
 * Drives the Android app end to end through a hosted device, as a user on a fresh install would,
 * against a local server process. The FreshInstall fixture, shared by every test in FirstRunTests,
 * starts that server, reads its address from the first output line and starts the app host on an
 * empty temporary folder. Profile, Connection and LogOn each run the step before them and record
 * progress in _jobsDone, so tests can call the furthest step they need in any order and finished
 * steps are skipped. Tests send text commands to the host and match the screen text it returns.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using AndroidHost;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.WorkManager;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories;
using Xunit;

namespace StartTests
{
    /// <summary>
    /// The server stand-in on 127.0.0.1 (port 0) and the app started by the host on an empty data folder, as on a fresh
    /// install. The device is one per process, so the three jobs share it and each first does the jobs before it.
    /// </summary>
    public sealed class FreshInstall : IDisposable
    {
        /// <summary>
        /// Server process started in the constructor and killed in Dispose.
        /// </summary>
        private readonly Process _server;
        /// <summary>
        /// Number of setup steps done: 0 none, 1 profile, 2 connection, 3 logged on. It only grows,
        /// because the device state carries over from test to test.
        /// </summary>
        private int _jobsDone;

        public FreshInstall()
        {
            // TrimEnd drops the trailing separator, so the DirectoryInfo's name is the last folder
            // rather than empty.
            var output = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            // Five parents climb from the output folder to the repository root, and the last two
            // folder names are reused so the server built with the same configuration is run. For
            // an output of root/tests/Start.Tests/bin/Release/tfm the path becomes
            // root/stubs/Server/bin/Release/tfm/Server.dll.
            var dll = Path.Combine(output.Parent.Parent.Parent.Parent.Parent.FullName, "stubs", "Server", "bin", output.Parent.Name, output.Name, "Server.dll");
            // Port 0 lets the server choose a free port; output is redirected because its first
            // line carries the address.
            _server = Process.Start(new ProcessStartInfo("dotnet") { ArgumentList = { dll, "--port", "0" }, RedirectStandardOutput = true });
            // ReadLine blocks until the first line or the end of output; null means the process
            // ended without writing anything.
            var firstLine = _server.StandardOutput.ReadLine() ?? throw new InvalidOperationException("The server stand-in did not start: " + dll);
            // The rest of the output is drained in the background, so the server never blocks
            // writing to a full pipe.
            _ = _server.StandardOutput.ReadToEndAsync();
            ServerUrl = firstLine.Substring(firstLine.LastIndexOf("http://", StringComparison.Ordinal)).Trim() + "/";
            // A new temporary folder gives the app no saved data, as after a fresh install.
            Host = new Host(Directory.CreateTempSubdirectory("start-tests").FullName);
        }

        public Host Host { get; }

        public string ServerUrl { get; }

        /// <summary>
        /// Looked up in the container on each access rather than captured when the fixture is
        /// built.
        /// </summary>
        public IOfflineStore Store => Mxp.IoC.Resolve<IOfflineStore>();

        /// <summary>Reads the screen until it shows the text (at most 20 s) and returns it.</summary>
        public string WaitFor(string text)
        {
            // Polls every 100 ms; the assertion checks the last screen read and fails with that
            // text if the deadline came first.
            var deadline = DateTime.UtcNow.AddSeconds(20);
            string screen;
            while (!(screen = Host.Screen()).Contains(text) && DateTime.UtcNow < deadline)
                Thread.Sleep(100);
            Assert.Contains(text, screen);
            return screen;
        }

        /// <summary>The first screen asks for the profile; Next saves it and opens the connection screen.</summary>
        public void Profile()
        {
            // A step is skipped once done; each later step checks its own level only after calling
            // the step before it.
            if (_jobsDone >= 1)
                return;
            WaitFor("title \"Add user profile\"");
            Host.Do("type user_profile_first_name John");
            Host.Do("type user_profile_last_name Smith");
            Host.Do("tap user_profile_next");
            WaitFor("title \"Add connection\"");
            _jobsDone = 1;
        }

        /// <summary>The server's connections are fetched from the address typed; Next saves the connection and asks to log on.</summary>
        public void Connection()
        {
            Profile();
            if (_jobsDone >= 2)
                return;
            // Next on an empty form first brings up the name validation, which is dismissed before
            // the address is typed.
            Host.Do("tap connection_next");
            WaitFor("Name is required.");
            Host.Do("dialog OK");
            Host.Do("type connection_server_url " + ServerUrl);
            // Refresh fetches the server's connections from the typed address, and the wait ends
            // once Main is listed.
            Host.Do("tap connection_refresh");
            WaitFor("connection_server_connection TextView \"Main\"");
            Host.Do("type connection_name Plant");
            Host.Do("tap connection_next");
            WaitFor("dialog \"Log on\"");
            _jobsDone = 2;
        }

        /// <summary>Offline the log-on is refused with a toast and stays usable; a wrong password is refused with the server's message; the right one opens the work list.</summary>
        public void LogOn()
        {
            Connection();
            if (_jobsDone >= 3)
                return;
            Host.Do("type login_user_name tech");
            Host.Do("type login_password wrong");
            // The wrong password is typed before the network goes off, so the same credentials are
            // tried again once Wi-Fi returns.
            Host.Do("network off");
            Assert.Contains("toast \"No Wi-Fi or a cellular network", Host.Do("tap login_logon"));
            // Turning Wi-Fi back on must not show a progress indicator, so the refused attempt
            // left nothing running.
            Assert.DoesNotContain("progress_text", Host.Do("network wifi"));
            Host.Do("tap login_logon");
            WaitFor("The user name or password is incorrect.");
            Host.Do("dialog OK");
            Host.Do("type login_password Field#2024");
            Host.Do("tap login_logon");
            WaitFor("title \"Work list\"");
            _jobsDone = 3;
        }

        /// <summary>Back presses, at most that many, until the work list shows.</summary>
        public void BackToWorkList(int mostBacks)
        {
            // The screen is checked before each press, so nothing is pressed when the list already
            // shows; reaching the limit does not fail here.
            for (var i = 0; i < mostBacks && !Host.Screen().Contains("title \"Work list\""); i++)
                Host.Do("back");
        }

        /// <summary>Back to the work list (signed on), then the work order with that code opened from it.</summary>
        public string Open(string code)
        {
            LogOn();
            // Up to eight presses leave whatever deeper screen an earlier test ended on.
            BackToWorkList(8);
            // List rows read like "[4] WO1002 | ...", and the text between the brackets is the row
            // index, so this row picks item 4. Matching "] code |" with both delimiters keeps a
            // code from matching a longer one.
            var line = WaitFor("] " + code + " |").Split('\n').First(l => l.Contains("] " + code + " |"));
            Host.Do("pick WorkOrders_List " + line.Substring(line.IndexOf('[') + 1, line.IndexOf(']') - line.IndexOf('[') - 1));
            return WaitFor("title \"" + code + "\"");
        }

        /// <summary>
        /// Blocks on the store for the active connection's orders; Single fails if no order, or
        /// more than one, has that code.
        /// </summary>
        public WorkOrder WorkOrder(string code) =>
            Store.WorkOrders.FetchWorkOrdersAsync(Mxp.App.State().ActiveUserProfileConnection.Id.Value).Result.Single(x => x.Code == code);

        public void Dispose()
        {
            _server.Kill();
            _server.Dispose();
        }
    }

    /// <summary>
    /// One FreshInstall serves the whole class, so each test sees the state earlier tests left, and
    /// the tests that change shared settings reset them in finally blocks.
    /// </summary>
    public class FirstRunTests : IClassFixture<FreshInstall>
    {
        private readonly FreshInstall _app;

        public FirstRunTests(FreshInstall app)
        {
            _app = app;
        }

        [Fact]
        public void New_user_fills_the_profile_and_it_is_saved()
        {
            _app.Profile();

            // Blocking on Result reads the store from a synchronous test.
            var profile = _app.Store.UserProfiles.FetchSingleUserProfileAsync(new Notification()).Result;
            Assert.Equal(("John", "Smith"), (profile.FirstName, profile.LastName));
        }

        [Fact]
        public void Connection_to_the_server_is_added_with_the_server_connection_picked()
        {
            _app.Connection();

            var profile = _app.Store.UserProfiles.FetchSingleUserProfileAsync(new Notification()).Result;
            var connection = _app.Store.UserProfileConnections.FetchUserProfileConnectionAsync(profile.LastActiveConnectionId.Value, new Notification()).Result;
            // The connection saved by the step is found through the profile's last active
            // connection id.
            Assert.Equal(("Plant", "Main", _app.ServerUrl, "5.18.3.0"), (connection.Name, connection.ServerConnectionName, connection.ServerUrl, connection.ServerVersion));
        }

        [Fact]
        public void User_logs_on_and_the_first_sync_fills_the_work_list()
        {
            _app.LogOn();

            // The first sync after log-on fills the list, and waiting for the code allows for the
            // time it takes.
            var screen = _app.WaitFor("WO1001 |");
            Assert.Contains("Pump P-101 leaks at the mechanical seal.", screen);
            Assert.True(Mxp.App.State().ActiveUserProfileConnection.IsLoggedIn);
        }

        [Fact]
        public void Activation_link_sets_up_the_connection_and_the_user_chooses_a_password()
        {
            _app.LogOn();
            // The link carries the activation code, server address, server connection, connection
            // name and user as query parameters, and opens a prefilled connection screen.
            _app.Host.Do("open " + Constants.AppLinks.DataScheme + "://activate?ActivationCode=K7Q2&ServerUrl=" + _app.ServerUrl + "&Connection=Main&ConnectionName=Office&User=mjones");
            Assert.Contains("connection_server_url EditText \"" + _app.ServerUrl + "\"", _app.WaitFor("connection_name EditText \"Office\""));
            _app.Host.Do("tap connection_next");
            Assert.Contains("login_user_name EditText \"mjones\"", _app.WaitFor("dialog \"Activate user\""));
            _app.Host.Do("type login_password Pump#7");
            _app.Host.Do("type login_confirm_password Pump#8");
            // A confirmation that differs from the password is refused on the tap, with a message
            // on the screen.
            Assert.Contains("The passwords do not match.", _app.Host.Do("tap login_logon"));
            _app.Host.Do("dialog OK");
            _app.Host.Do("type login_confirm_password Pump#7");
            _app.Host.Do("tap login_logon");
            Assert.DoesNotContain("WO1001 |", _app.WaitFor("] WO1003 |")); // Mary Jones' work order only
            var connection = Mxp.App.State().ActiveUserProfileConnection;
            // The staff member code is expected in upper case, although the link gives the user in
            // lower case.
            Assert.Equal(("Main", "5.18.3.0", "MJONES"), (connection.ServerConnectionName, connection.ServerVersion, connection.StaffMemberCode));
            foreach (var step in new[] { "menu home", "tap drawer_switch_connection", "dialog Plant" })
                _app.Host.Do(step); // back to John Smith's connection for the other tests
            _app.WaitFor("] WO1001 |");
        }

        [Fact]
        public void Drawer_header_shows_the_user_and_switches_the_connection()
        {
            // Opening an order first makes sure the app is logged on and showing a known screen.
            _app.Open("WO1002");
            _app.Host.Do("back");
            _app.Host.Do("menu home");
            _app.WaitFor("drawer_user_profile_name TextView \"John Smith\"");
            _app.Host.Do("tap drawer_switch_connection");
            _app.WaitFor("dialog \"Select connection\"");
            // Picking the connection already in use closes the dialog.
            _app.Host.Do("dialog Plant");
            Assert.DoesNotContain("Select connection", _app.Host.Screen());
        }

        [Fact]
        public void Feedback_typed_on_its_tab_is_saved_from_the_save_item()
        {
            _app.Open("WO1004");
            // Tab 1 holds the feedback fields; the save item shows only after the notes change,
            // hence the wait.
            _app.Host.Do("pick Tabs 1");
            _app.Host.Do("type feedback_notes Seal checked");
            _app.WaitFor("WorkOrderDetails_SaveFeedback \"Save\"");
            _app.Host.Do("menu WorkOrderDetails_SaveFeedback");
            // Saving from the menu writes the notes to the stored work order.
            Assert.Equal("Seal checked", _app.WorkOrder("WO1004").Notes);
        }

        [Fact]
        public void Labour_added_from_its_tab_is_saved_and_the_screen_closes()
        {
            _app.Open("WO1005");
            // Tab 3 is the one that offers an Add action.
            Assert.Contains("action_add \"Add\"", _app.Host.Do("pick Tabs 3"));
            _app.Host.Do("menu action_add");
            _app.Host.Do("dialog Yes");
            _app.Host.Do("tap NormalTimeLookupLayout");
            // Time is typed as hours and minutes, so 0:40 is expected back as 40 in NormalTime.
            _app.Host.Do("type - 0:40");
            _app.Host.Do("dialog OK");
            _app.Host.Do("menu saveMenuItem");
            // Saving closes the labour screen and returns to the work order.
            _app.WaitFor("title \"WO1005\"");
            var labour = _app.Store.WorkTaskLabour.FetchWorkTaskLabourByWorkOrderAsync(_app.WorkOrder("WO1005").Id.Value, new Notification()).Result;
            Assert.Contains(labour, x => x.NormalTime == 40);
        }

        [Fact]
        public void Signed_off_work_order_leaves_the_work_list_on_its_own()
        {
            _app.Open("WO1007");
            _app.Host.Do("tap viewMobileStatus_buttonCenter"); // start: the asset's label is typed in, another asset's first
            _app.Host.Do("type scan_barcode F201-BC");
            _app.Host.Do("tap scan_next");
            // Another asset's barcode is refused; the order's own label then starts the work.
            _app.WaitFor("The scanned barcode does not match the asset.");
            _app.Host.Do("dialog OK");
            _app.Host.Do("type scan_barcode P101-BC");
            _app.Host.Do("tap scan_next");
            // The change log's start entry records that the barcode was typed in rather than
            // scanned.
            var start = _app.Store.ChangeLog.FetchWorkOrderChangeLogAsync(_app.WorkOrder("WO1007").Id.Value).Result.Single(x => x.Change == ChangeType.Start);
            Assert.Equal(BarcodeInputMethodType.TypedIn, start.BarcodeInputMethod);
            _app.Host.Do("pick Tabs 1");
            _app.Host.Do("type feedback_work_performed Checked and greased.");
            _app.Host.Do("menu WorkOrderDetails_SaveFeedback");
            _app.Host.Do("pick Tabs 0");
            _app.Host.Do("tap viewMobileStatus_imageButtonRight"); // stop
            _app.Host.Do("tap viewMobileStatus_buttonCenter");
            _app.Host.Do("dialog Yes"); // sign off rather than submit
            // One image from the Android project's resources is used for both signatures.
            var signature = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../VelnoVel.Mobile.WorkManager.Android/Resources/drawable/ic_assets.png"));
            foreach (var step in new[] { "type sign_off_contractor_name John Smith", "sign " + signature, "tap imageViewContractorSignature", "tap buttonNext",
                         "tap buttonNext", "tap buttonNext", "type sign_off_client_name Peter Brown", "sign " + signature, "tap imageViewClientSignature", "tap buttonComplete" })
                _app.Host.Do(step);
            _app.WaitFor("title \"Work list\"");
            Assert.Equal(MobileStatus.Completed, _app.WorkOrder("WO1007").MobileStatus);
            // The fragment back stack must be empty once the list shows; the count is read on the
            // device through Run.
            Assert.Equal(0, _app.Host.Run(() => ((AndroidX.Fragment.App.FragmentActivity)Android.App.HostDevice.TopActivity).SupportFragmentManager.BackStackEntryCount));
        }

        [Fact]
        public void Upload_error_shows_the_work_list_error_bar_which_filters_the_list_until_the_change_is_undone()
        {
            _app.Open("WO1013");
            foreach (var step in new[] { "tap viewMobileStatus_buttonCenter", "menu menuScanSkip", "dialog Barcode label missing", "tap viewMobileStatus_imageButtonRight", "back" })
                _app.Host.Do(step); // started and stopped: the automatic labour has no task on the server
            // Sync is requested up to 20 times, a second apart, until the screen it returns
            // mentions the error bar.
            for (var i = 0; i < 20 && !_app.Host.Do("menu WorkOrders_FetchWorkOrders").Contains("WorkOrders_Errors"); i++)
                _app.Host.Do("wait 1000");
            Assert.Contains("notification 1 \"Work order sync failed: ", _app.Host.Do("wait 3000")); // not left "in progress"
            // Tapping the bar filters the list to the orders that have errors.
            var filtered = _app.Host.Do("tap WorkOrders_Errors");
            Assert.Contains("] WO1013 |", filtered);
            Assert.DoesNotContain("] WO1001 |", filtered);
            Assert.Contains("The work order has no task to book labour on.", _app.Host.Do("tap work_order_card_errors")); // the card's errors
            _app.Host.Do("back");
            // Splitting on both brackets turns "[2] WO1013 | ..." into "2", the row held to bring
            // up the undo action.
            _app.Host.Do("hold WorkOrders_List " + filtered.Split('\n').First(l => l.Contains("] WO1013 |")).Split('[', ']')[1]);
            _app.Host.Do("menu WorkOrders_UndoChanges");
            var screen = _app.Host.Do("dialog Yes");
            // The bar stays only while other orders have errors; without it the whole list is back.
            Assert.True(screen.Contains("WorkOrders_Errors") ? !screen.Contains("] WO1013 |") : screen.Contains("] WO1001 |"), screen);
        }

        [Fact]
        public void Connection_held_in_the_list_is_copied_into_a_new_connection_with_its_address()
        {
            _app.Open("WO1001");
            _app.Host.Do("back");
            _app.Host.Do("menu home");
            _app.Host.Do("menu menu_connections");
            // Holding the first connection row offers Copy, and copying opens the connection
            // screen with the held connection's address.
            Assert.Contains("action_copy \"Copy\"", _app.Host.Do("hold user_profile_connections 0"));
            Assert.Contains("connection_server_url EditText \"" + _app.ServerUrl + "\"", _app.Host.Do("menu action_copy"));
            _app.BackToWorkList(4);
            _app.WaitFor("title \"Work list\"");
        }

        [Fact]
        public void Asset_row_of_a_synced_work_order_shows_the_asset_tree_path()
        {
            _app.Open("WO1001");
            var screen = _app.Host.Do("tap LookupAsset");
            Assert.Contains("dialog \"Asset\"", screen);
            // The asset dialog shows the asset's place in the tree, with a parent's code in
            // brackets before its name.
            Assert.Contains("[COOL] | Cooling", screen);
            _app.Host.Do("back");
        }

        [Fact]
        public void Asset_picked_for_a_new_work_order_clears_its_no_asset_error()
        {
            _app.Open("WO1001");
            foreach (var step in new[] { "back", "menu WorkOrders_CreateWorkOrder", "tap buttonNext", "type text_work_required Yard gate motor hums.", "tap buttonNext", "tap buttonNext",
                         "tap work_order_create_allocate_to_me", "tap buttonComplete" })
                _app.Host.Do(step);
            // The new order is found by its typed text, because the test knows no code for it.
            var order = _app.Store.WorkOrders.FetchWorkOrdersAsync(Mxp.App.State().ActiveUserProfileConnection.Id.Value).Result.Single(x => x.WorkRequired == "Yard gate motor hums.");
            // The new order has no asset yet, so a validation error is stored for it.
            Assert.Contains(_app.Store.Errors.FetchErrorsAsync(order.Id.Value, new Notification()).Result, x => x.ErrorType == ErrorType.Validation);
            _app.Host.Do("pick WorkOrders_List " + _app.WaitFor("Yard gate motor hums.").Split('\n').First(l => l.Contains("Yard gate motor hums.")).Split('[', ']')[1]);
            _app.Host.Do("tap LookupAsset");
            // The search lists the assets, and the P-101 row is picked by its bracketed index.
            _app.Host.Do("pick recyclerList " + _app.Host.Do("tap asset_lookup_search").Split('\n').First(l => l.Contains("] P-101 |")).Split('[', ']')[1]);
            // Picking the asset removes the validation error and saves the asset code on the
            // order.
            Assert.DoesNotContain(_app.Store.Errors.FetchErrorsAsync(order.Id.Value, new Notification()).Result, x => x.ErrorType == ErrorType.Validation);
            Assert.Equal("P-101", _app.Store.WorkOrders.FetchWorkOrderAsync(order.Id.Value).Result.AssetCode);
            _app.Host.Do("back");
        }

        [Fact]
        public void New_downtime_shows_its_times_and_duration_and_discarding_clears_the_typed_notes()
        {
            _app.Open("WO1014");
            _app.Host.Do("pick Tabs 1");
            _app.Host.Do("tap feedback_downtimes");
            var screen = _app.Host.Do("menu add_action");
            // A new downtime starts with the From field filled in and a duration of 0.
            Assert.DoesNotContain("workDowntimeDetailsFromField MxpLookupLayout \"\"", screen);
            Assert.Contains("downtime_duration TextView \"0\"", screen);
            _app.Host.Do("type downtime_notes Gone");
            _app.Host.Do("back");
            // Yes discards the change, and the notes field then reads empty.
            Assert.Contains("downtime_notes MxpTextEditLayout \"\"", _app.Host.Do("dialog Yes"));
            _app.BackToWorkList(4);
        }

        [Fact]
        public void Tasks_tab_scan_bar_opens_the_scanner_when_tasks_start_by_scan()
        {
            _app.LogOn();
            var connectionId = Mxp.App.State().ActiveUserProfileConnection.Id.Value;
            var options = _app.Store.Settings.FetchSystemOptionsAsync(connectionId, new Notification()).Result;
            // The option is saved for the active connection, and the finally block turns it off
            // again because the fixture is shared.
            options.WorkTaskScanToStart = true;
            _app.Store.Settings.SaveSystemOptionsAsync(connectionId, options).Wait();
            try
            {
                _app.Open("WO1006");
                // Tab 2 is the tasks tab, where the scan bar is expected while the option is on.
                Assert.Contains("tasks_scan_to_activate", _app.Host.Do("pick Tabs 2"));
                Assert.Contains("title \"Scan barcode\"", _app.Host.Do("tap tasks_scan_to_activate"));
            }
            finally
            {
                options.WorkTaskScanToStart = false;
                _app.Store.Settings.SaveSystemOptionsAsync(connectionId, options).Wait();
            }
            _app.BackToWorkList(4);
        }

        [Fact]
        public void Sign_off_waiver_step_lists_the_mandatory_documents_to_answer()
        {
            _app.Open("WO1006");
            var connectionId = Mxp.App.State().ActiveUserProfileConnection.Id.Value;
            // The shared WOFORM document is made mandatory on stop for this test only and reset in
            // the finally block.
            var form = _app.Store.Documents.FetchSharedDocumentsAsync(connectionId, string.Empty, new Notification()).Result.Single(x => x.Code == "WOFORM");
            form.Mandatory = ExpressFeedbackDocumentMandatoryOption.OnStop;
            _app.Store.Documents.SaveSharedDocumentAsync(connectionId, form).Wait();
            try
            {
                foreach (var step in new[] { "tap viewMobileStatus_buttonCenter", "menu menuScanSkip", "dialog Barcode label missing", "pick Tabs 1", "type feedback_work_performed Pump overhauled.",
                             "menu WorkOrderDetails_SaveFeedback", "pick Tabs 0", "tap viewMobileStatus_imageButtonRight", "pick documents 0", "answer", "wait 2500", "back", "tap viewMobileStatus_buttonCenter", "dialog Yes" })
                    _app.Host.Do(step); // started, stopped with the mandatory form filled in, then signed off
                // The waiver step lists one document, the answered form, named from the order and
                // form codes.
                Assert.Contains("[0] WO1006_WOFORM_", _app.WaitFor("list sign_off_waiver_documents (1 items)"));
                // The screens from both taps are joined, so the contractor name field may appear
                // after either one.
                Assert.Contains("sign_off_contractor_name", _app.Host.Do("tap sign_off_waiver_yes") + _app.Host.Do("tap buttonNext"));
            }
            finally
            {
                form.Mandatory = ExpressFeedbackDocumentMandatoryOption.NotApplicable;
                _app.Store.Documents.SaveSharedDocumentAsync(connectionId, form).Wait();
            }
            _app.BackToWorkList(4);
        }
    }
}

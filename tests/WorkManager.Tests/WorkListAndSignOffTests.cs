/*
 * Drives the app's screens through their view models against the shared host and fake server. It
 * covers the connection list and drawer, the work list's search, sort, filter tags and saved
 * settings, opening a work order, the sign-off wizard, the sign-off option, and starting work by
 * scanning or skipping the scan. Ui records alerts and navigation requests and supplies the user's
 * answers through OptionIndex and Confirm. OpenAsync with a key starts the screen the app last
 * asked for. ReadyAsync syncs once idle and applies local read, start or stop changes. Tests that
 * change system options or the active connection restore them in finally blocks, because the whole
 * collection shares one host.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Navigation;
using VelnoVel.Mobile.Plugins.Barcode;
using VelnoVel.Mobile.Plugins.SignaturePad;
using VelnoVel.Mobile.WorkManager;
using VelnoVel.Mobile.WorkManager.Converters;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.ViewModels;
using Xunit;
using ZXing.Mobile;
using static WorkManagerTests.WorkRecordingTests;

namespace WorkManagerTests
{
    /// <summary>
    /// The connection list, the work list, opening, signing off and starting work orders through the screens' own
    /// view models. WO1021-WO1025 (assets C-301 and C-302) are this file's: WO1021 is browsed and read, WO1022 signed
    /// off, WO1023 started by scanning its asset label, WO1024 submitted, WO1025 started without a scan.
    /// </summary>
    [Collection(AppCollection.Name)]
    public class WorkListAndSignOffTests
    {
        private readonly WorkManagerHost _host;

        public WorkListAndSignOffTests(WorkManagerHost host)
        {
            _host = host;
            // The constructor clears the alerts and requests left by earlier tests, so checks on
            // Alerts and Last() see only this test's.
            Ui.Clear();
        }

        /// <summary>A picture of a Code 128 barcode (a label, or a "signature") as a PNG file.</summary>
        internal static string Png(string text)
        {
            // The text is drawn as a 240 by 60 Code 128 barcode with a 10-pixel margin. The file
            // is named after the text, so the same text always overwrites the same file.
            var pixels = new ZXing.BarcodeWriterPixelData { Format = ZXing.BarcodeFormat.CODE_128, Options = { Width = 240, Height = 60, Margin = 10 } }.Write(text);
            var path = Path.Combine(WorkManagerHost.Folder, text + ".png");
            // The using block closes the file before the path is returned, so the fake scanner or
            // signature pad can read it.
            using (var file = File.Create(path))
                new StbImageWriteSharp.ImageWriter().WritePng(pixels.Pixels, pixels.Width, pixels.Height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, file);
            return path;
        }

        private async Task<WorkOrder> ReadyAsync(string code, params ChangeType[] changes)
        {
            await _host.SyncWhenIdleAsync();
            var workOrder = await _host.WorkOrderAsync(code);
            var workOrders = _host.Store.WorkOrders;
            // Changes are applied in the order given, and any value other than Read or Start is
            // applied as a stop. For example, (Read, Start, Stop) leaves the order read, started
            // and stopped, ready to submit.
            foreach (var change in changes)
                WorkManagerHost.AssertValid(change == ChangeType.Read ? await workOrders.ReadAsync(workOrder.Id.Value, null)
                    : change == ChangeType.Start ? await workOrders.StartAsync(workOrder.Id.Value, null, null, null, null)
                    : await workOrders.StopAsync(workOrder.Id.Value, null));
            // The order is fetched again so the returned object reflects the changes applied
            // above, not the copy fetched before them.
            return await workOrders.FetchWorkOrderAsync(workOrder.Id.Value, false);
        }

        private async Task<SystemOptions> OptionsAsync() =>
            await _host.Store.Settings.FetchSystemOptionsAsync(_host.ConnectionId(), new VelnoVel.Core.Notification());

        [Fact]
        public async Task ConnectionCopiedInTheListIsAddedSwitchedToAndBackAndDeleted()
        {
            var list = await OpenAsync<UserProfileConnectionListViewModel>(new MxpBundle());
            // Copying asks for the connection screen, and the next line starts that screen from
            // the request's parameters.
            list.CopyUserProfileConnectionCommand.Execute(list.UserProfileConnections.Single(x => x.Name == "Main"));
            var copy = await OpenAsync<UserProfileConnectionViewModel>("UserProfileConnection");
            // The copy carries the original connection's server URL.
            Assert.Equal(_host.Connection.ServerUrl, copy.UserProfileConnection.ServerUrl);
            await copy.RefreshServerConnectionsCommand.ExecuteAsync();
            copy.UserProfileConnection.Name = "Night shift";
            copy.UserProfileConnection.UserName = "tech";
            copy.UserProfileConnection.Password = "Field#2024";
            await copy.SaveUserProfileConnectionCommand.ExecuteAsync();
            // No alerts means the save passed validation and went through.
            Assert.Empty(Ui.Alerts);
            var added = list.UserProfileConnections.Single(x => x.Name == "Night shift");

            var drawer = await OpenAsync<MainViewModel>(new MxpBundle());
            // OptionIndex answers the choice the switch command offers; here it picks the new
            // connection's position in the list.
            Ui.OptionIndex = list.UserProfileConnections.IndexOf(added);
            try
            {
                await drawer.SwitchConnectionCommand.ExecuteAsync();
                Assert.Equal(added.Id, Mxp.App.State().ActiveUserProfileConnection.Id);
                Assert.Equal("Night shift (5.18.3.0)", drawer.UserProfileConnectionDetails);
                // Switching also stores the new connection as the profile's last active
                // connection.
                Assert.Equal(added.Id, (await _host.Store.UserProfiles.FetchSingleUserProfileAsync(new VelnoVel.Core.Notification())).LastActiveConnectionId);
            }
            finally
            {
                // This switches back to Main even if an assertion above failed, so later tests run
                // on the host's connection.
                Ui.OptionIndex = list.UserProfileConnections.IndexOf(list.UserProfileConnections.Single(x => x.Name == "Main"));
                await drawer.SwitchConnectionCommand.ExecuteAsync();
            }
            Assert.Equal(_host.Connection.Id, Mxp.App.State().ActiveUserProfileConnection.Id);
            Assert.Equal("Main (5.18.3.0)", drawer.UserProfileConnectionDetails);

            // The added connection is viewed and deleted from its own screen, which must remove it
            // from the list screen that is still open.
            list.ViewUserProfileConnectionCommand.Execute(added);
            var night = await OpenAsync<UserProfileConnectionViewModel>("UserProfileConnection");
            await night.DeleteUserProfileConnectionCommand.ExecuteAsync();
            Assert.Empty(Ui.Alerts);
            Assert.DoesNotContain(list.UserProfileConnections, x => x.Name == "Night shift");
        }

        [Fact]
        public async Task WorkListIsSearchedSortedFilteredAndKeepsItsSettings()
        {
            await _host.SyncWhenIdleAsync();
            var list = await OpenAsync<WorkOrderCollectionViewModel>(new MxpBundle());
            Assert.Contains(list.WorkOrders, x => x.WorkOrder.Code == "WO1001");
            Assert.DoesNotContain(list.WorkOrders, x => x.WorkOrder.Code == "WO1003");

            // The lower-case search still matches the assets C-301 and C-302.
            list.ListSettings.SearchString = "c-30";
            list.FilterWorkOrdersCommand.Execute();
            var mine = new[] { "WO1021", "WO1022", "WO1023", "WO1024", "WO1025" }; // a work order created by another test may have a C-301 too
            // Only this file's work orders are kept, in their list order, so orders added by other
            // tests cannot change the result.
            string[] Codes() => list.WorkOrders.Select(x => x.WorkOrder.Code).Where(mine.Contains).ToArray();
            Assert.Equal(new[] { "WO1022", "WO1024", "WO1021", "WO1025", "WO1023" }, Codes()); // by importance: HIGH, LOW, MEDIUM

            list.ShowGroupingAndSortingSettingsViewCommand.Execute();
            var sorting = await OpenAsync<SortingGroupingViewModel>("SortingGroupingView");
            // The list is sorted on CompleteBy, descending.
            sorting.SelectListSortingColumnCommand.Execute(sorting.ListSortingColumns.Single(x => x.ColumnName == "CompleteBy"));
            sorting.SortAscending = false;
            sorting.ApplySortingGroupingCommand.Execute();
            var byDate = new[] { "WO1025", "WO1021", "WO1023", "WO1022", "WO1024" }; // latest first, no date last
            // Applying the sort updates the list in the background, so the order is polled for
            // rather than asserted at once.
            await UntilAsync(() => Task.FromResult(Codes().SequenceEqual(byDate)));

            async Task TapAsync(WorkOrderCollectionViewModel screen, WorkListFilterTag tag)
            {
                screen.SelectFilterTagCommand.Execute(screen.FilterTags[tag]);
                // The tag's command is not awaited by Execute. Once IsRunning clears, the filter
                // has finished, and the tag's count must equal the number of rows shown.
                await UntilAsync(() => Task.FromResult(!((MvvmCross.Commands.MvxAsyncCommand)screen.FilterTags[tag].SelectCommand).IsRunning));
                Assert.Equal(screen.FilterTags[tag].Count, screen.WorkOrders.Count);
            }
            // The search is cleared before the tags are tapped, so the filters below are not
            // limited to the C-30 matches.
            list.ListSettings.SearchString = null;
            await TapAsync(list, WorkListFilterTag.NotStarted);
            Assert.Contains(list.WorkOrders, x => x.WorkOrder.Code == "WO1021");
            await TapAsync(list, WorkListFilterTag.All);
            await TapAsync(list, WorkListFilterTag.Started);
            // The Started tag shows both started and paused work orders.
            Assert.All(list.WorkOrders, x => Assert.Contains(x.WorkOrder.MobileStatus, new[] { MobileStatus.Started, MobileStatus.Paused }));

            // A list opened later shows the same tag and order.
            var again = await OpenAsync<WorkOrderCollectionViewModel>(new MxpBundle());
            // A new list opens with the tag chosen on the earlier list.
            Assert.True(again.FilterTags[WorkListFilterTag.Started].IsSelected);
            await TapAsync(again, WorkListFilterTag.All);
            again.ListSettings.SearchString = "C-30";
            again.FilterWorkOrdersCommand.Execute();
            // The new list keeps the descending CompleteBy order, so the sort setting was saved as
            // well.
            Assert.Equal(byDate, again.WorkOrders.Select(x => x.WorkOrder.Code).Where(mine.Contains));

            again.ViewWorkOrderDetailsCommand.Execute(again.WorkOrders[0]);
            // Tapping a row asks for DetailsView with that row's WorkOrderId.
            Assert.Equal(again.WorkOrders[0].WorkOrder.Id, Ui.Requests.Last(x => x.Key == "DetailsView").Context.Parameters.Read<int>("WorkOrderId"));
            again.SelectWorkOrderCommand.Execute(again.WorkOrders[1]); // a long press, then "give feedback"
            await again.GiveWorkOrderFeedbackCommand.ExecuteAsync();
            var feedback = Ui.Requests.Last(x => x.Key == "DetailsView").Context.Parameters;
            // Giving feedback on the selected second row asks for DetailsView on tab 1.
            Assert.Equal((again.WorkOrders[1].WorkOrder.Id, 1), (feedback.Read<int>("WorkOrderId"), feedback.Read<int>("SelectedTab")));
            list.UnsubscribeEvents(); // both work lists are gone: a later test's sync events must not reach them
            again.UnsubscribeEvents();
        }

        [Fact]
        public async Task OpeningANewWorkOrderMarksItReadWhereTheUserIsAndUploadsTheRead()
        {
            var workOrder = await ReadyAsync("WO1021");
            // A freshly synced WO1021 has not been read yet.
            Assert.Equal(MobileStatus.NotRead, workOrder.MobileStatus);
            // The fake position supplies the GPS reading, and the finally block resets it to null
            // so later tests see no position.
            CrossGeolocator.DevicePosition = new Position(-26.2041, 28.0473);
            try
            {
                var details = await OpenAsync<DetailsViewModel>(MxpBundle.WithParameter("WorkOrderId", workOrder.Id.Value));
                Assert.Equal("Compressor C-301 loses pressure. Check the unloader valve.", details.WorkOrder.WorkRequired);
            }
            finally
            {
                CrossGeolocator.DevicePosition = null;
            }
            Assert.Empty(Ui.Alerts);
            // Opening the details screen marks the order read, which moves it locally from NotRead
            // to NotStarted.
            Assert.Equal(MobileStatus.NotStarted, (await _host.Store.WorkOrders.FetchWorkOrderAsync(workOrder.Id.Value, false)).MobileStatus);

            await _host.SyncAsync();
            var read = _host.ServerState()["Activity"].Single(x => (long)x["WorkOrderId"] == 1021 && (string)x["Action"] == "Read");
            // The uploaded read carries the longitude that the position was set to.
            Assert.Contains("28.0473", (string)read["Body"]["GpsPosition"]);
            Assert.Equal(10, (int)_host.ServerState()["Entities"]["WorkOrder"].Single(x => (long)x["Id"] == 1021)["MobileStatus"]);
        }

        [Fact]
        public async Task SignOffWithBothSignaturesUploadsTheFilledSignOffFormAndTheSignOff()
        {
            // The order is read, started and stopped so that it can be submitted.
            var workOrder = await ReadyAsync("WO1022", ChangeType.Read, ChangeType.Start, ChangeType.Stop);
            workOrder.ContractorWorkPerformed = "Intake filter replaced.";
            // The work performed is saved offline, and it is checked later inside the uploaded
            // sign-off PDF.
            WorkManagerHost.AssertValid(await _host.Store.WorkOrders.SaveOfflineWorkOrderAsync(_host.ConnectionId(), workOrder));
            // Submitting must ask for the sign-off screen, which OpenAsync starts below from the
            // last request.
            await Mxp.IoC.Resolve<IActionLauncher>().SubmitAsync(new ActionContext(workOrder.Id.Value, await OptionsAsync()));
            Assert.Empty(Ui.Alerts);

            var signOff = await OpenAsync<SignOffViewModel>("SignOffView");
            // The signature pad returns the next image path; a barcode picture serves as the
            // signature image. The false argument goes with the artisan's signature and true with
            // the client's.
            SignaturePadTask.NextSignaturePath = Png("John Smith");
            await signOff.SignCommand.ExecuteAsync(false);
            signOff.WorkOrder.SignatureName = "John Smith";
            while (signOff.CurrentStepIndex < signOff.WizardStepsCount - 1) // details, feedback, then the client's signature
                signOff.StepNextCommand.Execute(null);
            SignaturePadTask.NextSignaturePath = Png("Peter Brown");
            await signOff.SignCommand.ExecuteAsync(true);
            signOff.WorkOrder.ClientSignatureName = "Peter Brown";
            // Completing the wizard must navigate to the work list and leave the order Completed.
            await signOff.CompleteWizardCommand.ExecuteAsync();
            Assert.Empty(Ui.Alerts);
            Assert.Equal("WorkOrderCollection", Ui.Requests.Last().Key);
            Assert.Equal(MobileStatus.Completed, (await _host.WorkOrderAsync("WO1022")).MobileStatus);

            await _host.SyncAsync();
            var server = _host.ServerState();
            Assert.Equal("SignOff", (string)server["Activity"].Last(x => (long)x["WorkOrderId"] == 1022)["Action"]);
            // The uploaded sign-off form is the one file for 1022 whose name starts with
            // WO1022_SIGNOFF_.
            var file = _host.ServerFiles(1022).Single(x => ((string)x["FileName"]).StartsWith("WO1022_SIGNOFF_"));
            // Latin1 maps each byte to one character, so the PDF bytes become text that can be
            // searched for markers without decoding errors.
            var pdf = Encoding.Latin1.GetString((byte[])server["Files"].Single(x => (long)x["Id"] == (long)file["Id"])["Content"]);
            Assert.StartsWith("%PDF", pdf);
            Assert.Contains("Intake filter replaced.", pdf);
            // At least one image object, for the signatures, is embedded in the PDF.
            Assert.Contains("/Image", pdf);
        }

        /// <summary>
        /// The server's sign-off option: Yes opens the sign-off wizard, No submits at once, Maybe asks the user.
        /// </summary>
        [Theory]
        [InlineData(SignOff.Yes, false, true)]
        [InlineData(SignOff.Maybe, true, true)]
        [InlineData(SignOff.Maybe, false, false)]
        [InlineData(SignOff.No, true, false)]
        public async Task SignOffOptionChoosesBetweenTheSignOffWizardAndSubmitting(SignOff option, bool userSaysYes, bool wizard)
        {
            // Each case prepares WO1024 again. The finally block undoes its offline changes, so
            // every case starts from the synced state.
            var workOrder = await ReadyAsync("WO1024", ChangeType.Read, ChangeType.Start, ChangeType.Stop);
            workOrder.ContractorWorkPerformed = "Condensate drained.";
            WorkManagerHost.AssertValid(await _host.Store.WorkOrders.SaveOfflineWorkOrderAsync(_host.ConnectionId(), workOrder));
            var options = await OptionsAsync();
            options.SignOff = option;
            // The option is saved locally and also passed straight to the launcher.
            WorkManagerHost.AssertValid(await _host.Store.Settings.SaveSystemOptionsAsync(_host.ConnectionId(), options));
            // Confirm answers the question the Maybe option asks; the other options never use it.
            Ui.Confirm = userSaysYes;
            try
            {
                await Mxp.IoC.Resolve<IActionLauncher>().SubmitAsync(new ActionContext(workOrder.Id.Value, options));

                Assert.Empty(Ui.Alerts);
                Assert.Equal(wizard, Ui.Requests.Any(x => x.Key == "SignOffView"));
                var changes = await _host.Store.ChangeLog.FetchWorkOrderChangeLogAsync(workOrder.Id.Value);
                // Submitting directly writes a Submit change, while the wizard path does not write
                // one at this point.
                Assert.Equal(!wizard, changes.Any(x => x.Change == ChangeType.Submit));
                Assert.Equal(wizard ? MobileStatus.AwaitingCompletion : MobileStatus.Completed, (await _host.WorkOrderAsync("WO1024")).MobileStatus);
            }
            finally
            {
                options.SignOff = SignOff.Maybe; // the server's option
                await _host.Store.Settings.SaveSystemOptionsAsync(_host.ConnectionId(), options);
                // Undoing the offline changes returns WO1024 to its synced state for the next
                // case.
                await Mxp.IoC.Resolve<VelnoVel.Mobile.WorkManager.Commands.IUndoOfflineChangesCommand>()
                    .ExecuteAsync(new VelnoVel.Mobile.WorkManager.Commands.UndoOfflineChangesCommandContext(_host.ConnectionId(), workOrder.Id.Value));
            }
        }

        [Fact]
        public async Task TheCameraMustSeeTheAssetLabelBeforeTheWorkOrderStarts()
        {
            var workOrder = await ReadyAsync("WO1023", ChangeType.Read);
            // Starting WO1023 must ask for the asset scan screen.
            await Mxp.IoC.Resolve<IActionLauncher>().StartAsync(new StartActionContext(workOrder.Id.Value, await OptionsAsync()));
            var scan = await OpenAsync<AssetScanViewModel>("AssetScanView");
            // The screen expects the label of the work order's own asset.
            Assert.Equal("C302-BC", scan.WorkOrderAssetBarcode);

            // The scan screen's camera (as BarcodeScanFragment starts it) first sees another asset's label.
            var camera = new BarcodeScannerFragment();
            // The first image the camera reads is the label of the other asset.
            MobileBarcodeScanner.NextImagePath = Png("C301-BC");
            camera.StartScanning(null);
            try
            {
                // Scanning runs in the background, so the test waits for the failure alert.
                await UntilAsync(() => Task.FromResult(Ui.Alerts.Count > 0));
                Assert.Equal(AppResources.MessageAssetScanFailed, Ui.Alerts.Single());
                // Swapping the image lets the running camera see the right label, which starts the
                // work order.
                MobileBarcodeScanner.NextImagePath = Png("C302-BC");
                await UntilAsync(async () => (await _host.WorkOrderAsync("WO1023")).MobileStatus == MobileStatus.Started);
            }
            finally
            {
                // The camera is stopped in finally so that it stops scanning after this test.
                camera.StopScanning();
            }
            var start = (await _host.Store.ChangeLog.FetchWorkOrderChangeLogAsync(workOrder.Id.Value)).Single(x => x.Change == ChangeType.Start);
            // The queued start records that the barcode was scanned in.
            Assert.Equal(BarcodeInputMethodType.ScannedIn, start.BarcodeInputMethod);

            await _host.SyncAsync();
            var started = _host.ServerState()["Activity"].Single(x => (long)x["WorkOrderId"] == 1023 && (string)x["Action"] == "Start");
            Assert.Equal((int)BarcodeInputMethodType.ScannedIn, (int)started["Body"]["BarcodeInputMethod"]);
        }

        [Fact]
        public async Task ScanSkippedWithAPreconfiguredReasonStartsTheWorkOrderAndTheReasonIsUploaded()
        {
            var workOrder = await ReadyAsync("WO1025", ChangeType.Read);
            await Mxp.IoC.Resolve<IActionLauncher>().StartAsync(new StartActionContext(workOrder.Id.Value, await OptionsAsync()));
            var scan = await OpenAsync<AssetScanViewModel>("AssetScanView");
            Ui.OptionIndex = 0; // "Barcode label missing"
            // Skipping with the first reason must start the work order without a scan.
            await scan.SkipScanCommand.ExecuteAsync();
            await UntilAsync(async () => (await _host.WorkOrderAsync("WO1025")).MobileStatus == MobileStatus.Started);

            await _host.SyncAsync();
            var body = _host.ServerState()["Activity"].Single(x => (long)x["WorkOrderId"] == 1025 && (string)x["Action"] == "Start")["Body"];
            // The uploaded start carries the Skipped input method together with the chosen
            // reason's server id.
            Assert.Equal(((int)BarcodeInputMethodType.Skipped, 403L), ((int)body["BarcodeInputMethod"], (long)body["PreconfiguredReasonServerId"]));
        }
    }
}

/*
 * Drives field work through view models against the host's server. The tests cover creating a work
 * order in the wizard, finding assets, contacting a site, opening shared documents, showing and
 * undoing order errors, sync settings and profile reset, help pages, connectivity, and sync
 * progress. Each test opens screens through TestSteps and runs their commands. It then checks the
 * local store, the server's state after a sync, or what the messaging, maps and UI recorders took
 * in. The sync interval and the network state are put back after the tests that change them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.ExternalMaps;
using Plugin.Media;
using Plugin.Messaging;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Plugins.Network;
using VelnoVel.Mobile.WorkManager;
using VelnoVel.Mobile.WorkManager.Common;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.Sync;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.ViewModels;
using Xunit;

namespace WorkManagerTests
{
    [Collection(AppCollection.Name)]
    public class FieldOrdersAssetsSettingsAndSyncTests
    {
        private readonly WorkManagerHost _host;

        public FieldOrdersAssetsSettingsAndSyncTests(WorkManagerHost host)
        {
            _host = host;
            TestDevice.Install();
        }

        [Fact]
        public async Task WorkOrderCreatedInTheFieldIsInsertedOnTheServerAndGetsItsId()
        {
            await _host.SyncWhenIdleAsync();
            const string required = "Compressor C-301 trips on overload.";
            var wizard = await TestSteps.OpenAsync<WorkOrderCreateViewModel>();
            var assetStep = await TestSteps.OpenAsync<AssetLookupViewModel>();
            wizard.CurrentStep = assetStep; // the wizard's view sets the step it shows
            // True opens the search screen, picked up below as a requested view.
            assetStep.SearchCommand.Execute(true);
            var search = await TestSteps.OpenRequestedAsync<AssetLookupSearchViewModel>("AssetLookupSearch");
            search.SearchPhrase = "compressor";
            await search.SubmitSearchCommand.ExecuteAsync();
            search.SelectAssetCommand.Execute(Assert.Single(search.Assets));
            // Choosing the asset moves the wizard on by itself, so this polls until it reaches the
            // work-required step.
            await TestSteps.UntilAsync(() => Task.FromResult(wizard.CurrentStepIndex == WorkOrderCreateWizardStepsRegistry.StepWorkRequired));

            // From here the wizard drives its own steps: work required, photo, then allocation.
            wizard.CurrentStep = wizard;
            wizard.WorkOrder.WorkRequired = required;
            wizard.StepNextCommand.Execute(null);
            CrossMedia.NextPhotoPath = TestSteps.Write("c301.jpg", "JPEG compressor photo");
            await wizard.TakePhotoCommand.ExecuteAsync();
            wizard.StepNextCommand.Execute(null);
            wizard.AllocateCommand.Execute(false);
            await wizard.CompleteWizardCommand.ExecuteAsync();
            Assert.Empty(TestUi.Instance.Alerts);

            // Found by its work-required text, which only this test uses.
            var created = (await _host.Store.WorkOrders.FetchWorkOrdersAsync(_host.ConnectionId())).Single(x => x.WorkRequired == required);
            // The photo taken in the wizard is its only document.
            Assert.Single(await _host.DocumentsAsync(created));

            await _host.SyncWhenIdleAsync();
            var onServer = _host.ServerState()["Entities"]["WorkOrder"].Single(x => (string)x["WorkRequired"] == required);
            Assert.Equal(("C-301", 101L), ((string)onServer["AssetCode"], (long)onServer["StaffId"]));
            // The server's new id was written back to the local order.
            Assert.Equal((long)onServer["Id"], (await _host.Store.WorkOrders.FetchWorkOrderAsync(created.Id.Value, false)).ServerId);
            // The photo was uploaded under the order's new server id.
            Assert.Matches(@"_\d{14}\.jpg$", (string)Assert.Single(_host.ServerFiles((long)onServer["Id"]))["FileName"]);
        }

        [Fact]
        public async Task AssetsAreFoundOnThePhoneAndComponentInfoWithItsTreePathOnTheServer()
        {
            await _host.SyncWhenIdleAsync();
            // False keeps the search on the data already on the phone.
            var search = await TestSteps.OpenAsync<AssetLookupSearchViewModel>(("SearchOnlineOnly", false));
            search.SearchPhrase = "standby";
            search.FilterCommand.Execute(null);
            Assert.Equal("P-102", Assert.Single(search.Assets).Asset.Code);

            // The component is fetched by server id, together with its path through the asset
            // tree.
            var info = await TestSteps.OpenAsync<AssetComponentInfoViewModel>(("AssetComponentServerId", 5101L));
            Assert.Equal("Mechanical seal", info.AssetComponent.Description);
            Assert.Equal(new[] { "PLANT1", "COOL", "P-101" }, info.AssetPathCollection.Select(x => x.Code));
            Assert.Equal("SEAL", info.LastPathComponent.Code);

            info.ViewAssetPathCommand.Execute(null);
            var tree = await TestSteps.OpenRequestedAsync<AssetPathViewModel>("AssetPath");
            // Each of the three path levels is marked first, middle or last.
            Assert.Equal(new[] { ("Plant 1", AssetPathPosition.First), ("Cooling", AssetPathPosition.Middle), ("P-101", AssetPathPosition.Last) },
                tree.AssetPathCollection.Select(x => (x.Description, x.Position)));
        }

        [Fact]
        public async Task SiteContactIsCalledAndMailedAndTheMapsAppNavigatesThere()
        {
            await _host.SyncWhenIdleAsync();
            var workOrder = await _host.WorkOrderAsync("WO1012");
            var details = await TestSteps.OpenAsync<DetailsViewModel>(("WorkOrderId", workOrder.Id.Value));
            await details.EmailContactCommand.ExecuteAsync();
            // The last entries of the outbox and of the maps requests are the ones made by these
            // commands.
            Assert.StartsWith("E-mail to: mary.jones@plant.example;", CrossMessaging.Outbox.Last());
            await details.ViewWorkOrderGeoLocationCommand.ExecuteAsync();
            Assert.Equal("Navigate (Default) to Main plant: -26.2041, 28.0473", CrossExternalMaps.Requests.Last());

            details.ViewContact1DetailsCommand.Execute(null);
            var contact = await TestSteps.OpenRequestedAsync<ContactDetailsViewModel>("Contacts1");
            contact.PhoneSiteContactCommand.Execute(contact.WorkOrder.SiteContact1Phone);
            Assert.Equal("Call: +27 11 555 0101 (Peter Brown)", CrossMessaging.Outbox.Last());
            // The site navigation goes to the street address, where the work order's location used
            // coordinates.
            await contact.NavigateToSiteCommand.ExecuteAsync();
            Assert.Equal("Navigate (Default) to Main plant: 1 Works Road, Industria", CrossExternalMaps.Requests.Last());
        }

        [Fact]
        public async Task SharedDocumentsAreSearchedAndOpenedAsFileOrWebPage()
        {
            await _host.SyncWhenIdleAsync();
            Mxp.IoC.Resolve<MainViewModel>().ShowSharedDocumentsCommand.Execute(null);
            var library = await TestSteps.OpenRequestedAsync<SharedDocumentsViewModel>("SharedDocuments");
            Assert.Contains(library.Documents, x => x.Code == "WOFORM");

            library.SearchText = "sign-off";
            // The new search text takes effect only when the documents are fetched again.
            await library.FetchDocumentsCommand.ExecuteAsync();
            await library.LaunchDocumentCommand.ExecuteAsync(Assert.Single(library.Documents));
            // The sign-off document opens as a file with PDF content.
            Assert.StartsWith("%PDF", TestDevice.Instance.Opened.Single().Content);

            library.SearchText = "web form";
            await library.FetchDocumentsCommand.ExecuteAsync();
            await library.LaunchDocumentCommand.ExecuteAsync(Assert.Single(library.Documents));
            Assert.StartsWith("https://forms.example/safety?", TestDevice.Instance.Urls.Single());
            Assert.Empty(TestUi.Instance.Alerts);
        }

        [Fact]
        public async Task ErrorOfAnOrderCreatedWithoutAssetIsShownAndUndoDeletesTheOrder()
        {
            const string required = "Water on the workshop floor; source unknown.";
            var wizard = await TestSteps.OpenAsync<WorkOrderCreateViewModel>();
            wizard.CurrentStep = wizard;
            // Jumps to the done step, so no asset is ever chosen.
            wizard.CurrentStepIndex = WorkOrderCreateWizardStepsRegistry.StepDone; // asset step skipped
            wizard.WorkOrder.WorkRequired = required;
            await wizard.CompleteWizardCommand.ExecuteAsync();
            var created = (await _host.Store.WorkOrders.FetchWorkOrdersAsync(_host.ConnectionId())).Single(x => x.WorkRequired == required);

            var details = await TestSteps.OpenAsync<DetailsViewModel>(("WorkOrderId", created.Id.Value));
            // Completing saved the order anyway; the missing asset shows up as an error on it.
            Assert.True(details.HasErrors);
            await details.ShowErrorsCommand.ExecuteAsync();
            var errors = await TestSteps.OpenRequestedAsync<WorkOrderErrorsViewModel>("WorkOrderErrors");
            Assert.Equal(1, errors.ErrorCount);
            // The one ungrouped error is the missing asset.
            Assert.Equal(AppResources.AssetNotSpecified, errors.Errors.Single(x => x.GroupType == null).Error.Error);

            // Undo deletes the unsynced order, and its errors go with it.
            await details.ProcessUndoOfflineChangesCommand.ExecuteAsync();
            Assert.DoesNotContain(await _host.Store.WorkOrders.FetchWorkOrdersAsync(_host.ConnectionId()), x => x.Id == created.Id);
            Assert.Empty(await _host.Store.Errors.FetchErrorsAsync(created.Id.Value, new Notification()));
        }

        [Fact]
        public async Task SettingsChangeTheSyncScheduleAndAResetSyncProfileIsRecreatedOnTheServer()
        {
            await _host.SyncWhenIdleAsync();
            var settings = await TestSteps.OpenAsync<SettingsViewModel>();
            var interval = settings.Settings.SyncIntervalMinutes;
            settings.Settings.SyncIntervalMinutes = interval + 15;
            settings.SaveSettingChanges();
            // The new interval reaches both the sync monitor and the newest scheduled sync
            // request.
            Assert.Equal(interval + 15, Mxp.App.SyncMonitor().Settings.IntervalInMinutes);
            Assert.Equal(interval + 15, WorkManagerHost.SyncRequests.Last().DelayedExecutionInMinutes);
            // Put back so later tests keep the usual schedule.
            settings.Settings.SyncIntervalMinutes = interval;
            settings.SaveSettingChanges();

            // Server profile count before the reset, for comparison after the sync.
            var profiles = _host.ServerState()["SyncProfiles"].Count();
            await settings.ResetSyncProfileCommand.ExecuteAsync();
            // The reset clears the profile URL locally at once.
            Assert.Null((await _host.Store.UserProfileConnections.FetchUserProfileConnectionAsync(_host.ConnectionId(), new Notification())).SyncProfileUrl);
            await _host.SyncWhenIdleAsync();
            var server = _host.ServerState();
            Assert.Equal(profiles + 1, server["SyncProfiles"].Count());
            // The sync created a new server profile, and its id is stored as the connection's
            // profile URL.
            Assert.Equal((string)server["SyncProfiles"].Last()["Id"], (await _host.Store.UserProfileConnections.FetchUserProfileConnectionAsync(_host.ConnectionId(), new Notification())).SyncProfileUrl);
        }

        [Fact]
        public async Task HelpPagesOpenFromTheDrawerAndSettingsAndFirstTimeHelpShowsOnce()
        {
            Mxp.IoC.Resolve<MainViewModel>().ShowHelpCommand.Execute(null);
            Assert.Equal("file:///android_asset/help/default.html", (await TestSteps.OpenRequestedAsync<HelpViewModel>("HelpView")).HtmlPage);
            (await TestSteps.OpenAsync<SettingsViewModel>()).ShowRecentChangesCommand.Execute(null);
            Assert.Equal("file:///android_asset/help/recentchanges.html", (await TestSteps.OpenRequestedAsync<HelpViewModel>("HelpViewPage")).HtmlPage);

            var app = (App)Mxp.App;
            // Marks the page as not yet shown, so the first-time request below applies.
            app.MarkHelpPage(HelpPage.GettingStarted, false);
            // Cleared so that only the request made here is recorded.
            TestUi.Instance.Clear();
            Mxp.App.NavigationService().ShowHelpPage(HelpPage.GettingStarted, HelpPageMode.FirstTimeUse);
            // Polls until the app has marked the page as shown.
            await TestSteps.UntilAsync(() => Task.FromResult(app.HasShownHelpPage(HelpPage.GettingStarted)));
            Assert.Equal(HelpPage.GettingStarted, Assert.Single(TestUi.Instance.Requests).Context.Parameters.Read<HelpPage>("HelpPage"));
        }

        [Fact]
        public async Task DeviceConnectivityIsFollowedAndTheServerIsPingedBeforeGoingOnline()
        {
            var monitor = Mxp.Platform.NetworkMonitor();
            var operation = new WorkManagerOperation(Mxp.App.State().ActiveUserProfileConnection.ToWorkManagerContext());
            Assert.True(await monitor.IsHostReachableAsync(new Uri(_host.Connection.ServerUrl), RetrySettings.NoRetry()));
            // With the device connected and the server answering, the app may connect.
            Assert.Equal(NetworkState.Connected, await Mxp.App.NetworkUtilities().CanConnectAsync(operation));

            var states = new List<ConnectivityState>();
            using (Mxp.Messenger.Subscribe<ConnectivityChangedEvent>(x => states.Add(x.State)))
            {
                // The device now reports no network, and the change is published to subscribers.
                NetworkDevice.State = ConnectivityState.NotConnected;
                try
                {
                    Assert.Equal(NetworkState.NoConnectivity, await Mxp.App.NetworkUtilities().CanConnectAsync(operation));
                    // The only toast is the no-connectivity message.
                    Assert.Equal(AppResources.NoNetworkConnectivity, TestUi.Instance.Toasts.Single());
                    // The host counts as unreachable while the device is disconnected, even though
                    // the server runs.
                    Assert.False(await monitor.IsHostReachableAsync(new Uri(_host.Connection.ServerUrl)));
                }
                finally
                {
                    // Restored even on failure, so later tests stay online.
                    NetworkDevice.State = ConnectivityState.ConnectedViaWifiNetwork;
                }
                // Both changes were published, in order.
                Assert.Equal(new[] { ConnectivityState.NotConnected, ConnectivityState.ConnectedViaWifiNetwork }, states);
            }
            Assert.False(await monitor.IsHostReachableAsync(new Uri("http://127.0.0.1:9/"), RetrySettings.NoRetry())); // nothing answers there
        }

        [Fact]
        public async Task SyncProgressIsCountedPublishedAndSummarised()
        {
            await _host.SyncWhenIdleAsync();
            var workOrder = await _host.WorkOrderAsync("WO1014");
            workOrder.ContractorWorkPerformed = "Seal replaced; pump test-run for 10 minutes.";
            // An offline change that the next sync must upload.
            WorkManagerHost.AssertValid(await _host.Store.WorkOrders.SaveOfflineWorkOrderAsync(_host.ConnectionId(), workOrder));

            var progress = new List<SyncProgressStatus?>();
            // Events without a result add null, which the last check relies on.
            using (Mxp.Messenger.Subscribe<SyncProgressEvent>(x => progress.Add(x.Args.Result?.Status)))
            {
                await _host.SyncAsync();
            }

            var notifier = WorkManagerHost.Notifier;
            // Exactly one work order was uploaded.
            Assert.Equal(1, notifier[SyncProgressRecordType.WorkOrders].UploadCount);
            Assert.Equal(1, notifier.TotalDownloadUpdatedWorkOrderCount); // the server's new version of it
            Assert.Contains(AppResources.SyncProgressWorkOrderUpdates, notifier.CompletedText);
            Assert.Contains(SyncProgressStatus.Uploading, progress);
            Assert.Contains(SyncProgressStatus.Completed, progress);
            Assert.Null(progress.Last()); // the screens are told no sync runs any more
        }
    }
}

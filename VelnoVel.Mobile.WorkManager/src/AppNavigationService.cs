/*
 * Builds navigation requests for the work-manager app's screens and hands each one to the
 * INavigationService resolved from the IoC container. Most public Show methods pack their
 * arguments into an MxpBundle under string keys that the target page reads back. They then wrap
 * the bundle in a NavigationContext and a NavigationRequest with a page name and, where needed,
 * navigation flags, and send it through the two static Navigate helpers at the bottom.
 * NavigateToFirstView is the startup entry: it reads the stored user profile and its last active
 * connection from the offline store, picks one of the profile, connection, login or work-list
 * startup pages, and may then schedule the recent-changes help page. The list lookups share one
 * shape, a criteria object plus LookupPageSettings(0, 50) wrapped in a lookup context under
 * "ListLookupContext". The error screens share another, an "ErrorPath" or "ErrorList" parameter
 * routed through ShowErrors.
 */
namespace VelnoVel.Mobile.WorkManager
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Links;
    using Models;
    using VelnoVel.Core;
    using VelnoVel.Mobile.Core;
    using VelnoVel.Mobile.Core.Navigation;
    using VelnoVel.Mobile.Core.Threading;
    using VelnoVel.Mobile.Core.ViewModels;
    using VelnoVel.Mobile.WorkManager.Lookups;
    using VelnoVel.Mobile.WorkManager.Resources;
    using Repositories;
    using ViewModels;
    using static VelnoVel.Mobile.Core.Mxp;

    /// <summary>
    /// Apart from the two injected services the class keeps no state, so each call builds a fresh
    /// bundle and request. Many methods are virtual, and the protected ShowErrors and
    /// ShowHelpPage(NavigationRequest) are the single points through which the error and help
    /// navigations pass, so a subclass can change those screens in one place.
    /// </summary>
    public class AppNavigationService: IAppNavigationService
    {
        /// <summary>
        /// The offline store is read only by FetchNavigationState during startup, and the delayer
        /// only by first-time help pages in ShowHelpPage.
        /// </summary>
        public AppNavigationService(IOfflineStore offlineStore, IAsyncDelayer asyncDelayer)
        {
            _offlineStore = offlineStore;
            _asyncDelayer = asyncDelayer;
        }

        /// <summary>
        /// launchArgs is tested against ActivateUserLink and AppShortcut with "as", so any other
        /// object, or null, leaves both casts null and startup proceeds as a plain launch. The
        /// branches below are checked in order and exactly one startup page is chosen. For example,
        /// with a stored profile, a stored connection whose AuthIssued is empty and no link, the
        /// first two tests fail and the login page is shown.
        /// </summary>
        public void NavigateToFirstView(object launchArgs = null)
        {
            // Do we have all the data we need to know where to go?
            var results = new Notification();

            // Get the current state
            var currentState = FetchNavigationState(results);

            // FetchNavigationState records its failures in results, so when the offline store
            // could not be read no page is opened at all and only an error is logged.
            if (results.IsValid())
            {
                // Have we been activated with a shortcut link?
                var activateUserLink = launchArgs as ActivateUserLink;
                var appShortcut = launchArgs as AppShortcut;

                // Analyze the current state
                var noUserProfile = currentState.UserProfile == null;
                // A profile whose LastActiveConnectionId is null also ends up here, because
                // FetchNavigationState then never loads a connection.
                var noConnection = currentState.UserProfileConnection == null;

                // Connection names are compared with OrdinalIgnoreCase, so "Main" in the link and
                // "MAIN" on the stored connection give 0 and count as the same. When there is no
                // stored connection the link name is compared with null, which is non-zero for any
                // non-null link name; that case is already covered by noConnection.
                var userProfileChanged =
                    activateUserLink != null && 
                    string.Compare(activateUserLink.ConnectionName, currentState.UserProfileConnection?.Name, StringComparison.OrdinalIgnoreCase) != 0;

                // This is also true when there is no connection, but that case is caught by the
                // earlier noConnection branch, so the login page is reached only for an existing
                // connection with a null or empty AuthIssued.
                var userLoginRequired = string.IsNullOrEmpty(currentState.UserProfileConnection?.AuthIssued);

                // Have we been asked to create a work order?
                var createWorkOrder = appShortcut != null && appShortcut.Equals(AppShortcut.CreateWorkOrder);

                // Navigate to the right place
                if (noUserProfile)
                {
                    // Show user profiles
                    ShowUserProfileAtStartup(activateUserLink);
                }
                else if (noConnection || userProfileChanged)
                {
                    // Show a add server screen
                    ShowCreateUserProfileConnectionAtStartup(currentState.UserProfile.Id.Value, true, activateUserLink);
                }
                else if (userLoginRequired)
                {
                    // Show a log in screen
                    ShowUserProfileLoginAtStartup(currentState.UserProfileConnection.Id.Value, true);
                }
                else 
                {
                    // Go to the work list
                    ShowWorkListAtStartup(true, createWorkOrder);
                }

                // Show the help screen
                if (appShortcut == null)
                {
                    // Any shortcut launch skips help. ShowHelpAtStartup also skips it on first
                    // launch or when a user link was supplied, so help is queued only on an
                    // ordinary later launch, on top of whichever page was chosen above.
                    ShowHelpAtStartup(activateUserLink);
                }
            }
            else
            {
                // Just log it
                Logger.Error("AppNavigationService: Could not navigate to first view. " + results.ToStringWithLineFeeds());
            }
        }

        public void ShowAddCodedNonStockItemSpareWizard(int workOrderId)
        {
            // A new bundle is built on every call, so parameters never leak from one navigation to
            // the next.
            var context = new MxpBundle();

            context.Write("WorkOrderId", workOrderId);

            Navigate("CodedNonStockItemWizard", new NavigationContext(context));
        }

        public void ShowAddContractorItemSpareWizard(int workOrderId)
        {
            var context = new MxpBundle();

            context.Write("WorkOrderId", workOrderId);
            // The contractor and direct-purchase spare wizards open the same
            // "DirectPurchaseItemWizard" page and differ only in this flag, true here and false in
            // the method below.
            context.Write("IsContractorItemWizard", true);

            Navigate("DirectPurchaseItemWizard", new NavigationContext(context));
        }

        public void ShowAddDirectPurchaseItemSpareWizard(int workOrderId)
        {
            var context = new MxpBundle();

            context.Write("WorkOrderId", workOrderId);
            // The flag is written explicitly as false rather than left out, so the wizard page
            // always finds the key.
            context.Write("IsContractorItemWizard", false);

            Navigate("DirectPurchaseItemWizard", new NavigationContext(context));
        }

        public virtual void ShowAddLabour(long workOrderId)
        {
            // Unlike the neighbouring methods, this one writes straight into the new context's
            // Parameters bundle, and the work order id is a long here rather than an int.
            var context = new NavigationContext();

            context.Parameters.Write("WorkOrderId", workOrderId);

            Navigate("AddLabourDetails", context);
        }

        public void ShowAddStockItemSpareWizard(int workOrderId)
        {
            var context = new MxpBundle();

            context.Write("WorkOrderId", workOrderId);

            Navigate("StockItemWizard", new NavigationContext(context));
        }

        public void ShowAddWorkOrderDowntime(int workOrderId)
        {
            var context = new MxpBundle();

            context.Write("WorkOrderId", workOrderId);

            Navigate("AddWorkOrderDowntime", new NavigationContext(context));
        }

        public virtual void ShowAllErrors(int userConnectionProfileId, ErrorClassification classification)
        {
            var context = new NavigationContext();

            // The error path is built from the connection profile id alone, and the result is
            // shown through ShowErrors like every other error screen.
            context.Parameters.Write("ErrorPath", ErrorPathBuilder.ForGeneral(userConnectionProfileId));

            ShowErrors(context);
        }

        public void ShowAssetComponentInfo(long assetComponentServerId)
        {
            var context = new MxpBundle();

            context.Write("AssetComponentServerId", assetComponentServerId);

            Navigate("ViewAssetComponentInfo", new NavigationContext(context));
        }

        public void ShowAssetComponentLookup(long assetServerId)
        {
            // The null first argument means the lookup opens with no search phrase, filtered only
            // by the asset id.
            var criteria = new AssetComponentLookupCriteria(null, assetServerId);
            // Every list lookup in this class uses the same LookupPageSettings(0, 50).
            var options = new LookupOptions(new LookupPageSettings(0, 50));

            // The same page name goes into the lookup context here and into the NavigationRequest
            // below, so the two strings must be kept in step when a page is renamed.
            var listContext = new AssetComponentLookupContext(
                "AssetComponentListLookup",
                AppResources.TitleFailedComponent,
                true,
                criteria,
                options);

            var context = new NavigationContext();

            context.Parameters.Write("ListLookupContext", listContext);

            Navigate(new NavigationRequest("AssetComponentListLookup", context));
        }

        public virtual void ShowAssetLookup(AssetLookupOrigin origin)
        {
            var context = new MxpBundle();

            // The origin enum is stored as is, so the lookup page can tell which caller opened it.
            context.Write("AssetLookupOrigin", origin);

            Navigate("AssetLookup", new NavigationContext(context));
        }

        public virtual void ShowAssetLookupSearch(bool searchOnlineOnly = false)
        {
            var context = new MxpBundle();

            // Defaults to false, so callers that pass nothing get the normal search mode.
            context.Write("SearchOnlineOnly", searchOnlineOnly);

            Navigate("AssetLookupSearch", new NavigationContext(context));
        }

        public virtual void ShowAssetOrComponentPath(AssetOrComponentPath path)
        {
            var context = new MxpBundle();

            // Every asset or component path screen opens the single "AssetPath" page, and PathType
            // inside the path object tells the page which kind it shows.
            context.Write("AssetOrComponentPath", path);

            Navigate("AssetPath", new NavigationContext(context));
        }

        public virtual void ShowAssetPath(WorkOrder workOrder)
        {
            // Uses the work order's AssetTreePath and delegates to ShowAssetOrComponentPath, so an
            // override of that method also affects this screen.
            var path = new AssetOrComponentPath(PathType.Asset, workOrder.AssetTreePath);

            ShowAssetOrComponentPath(path);
        }

        public virtual void ShowAssetPath(WorkTask task)
        {
            // This overload builds the bundle itself instead of calling ShowAssetOrComponentPath,
            // so overriding that method does not change the task's asset path screen.
            var path = new AssetOrComponentPath(PathType.Asset, task.AssetPath);

            var context = new MxpBundle();

            context.Write("AssetOrComponentPath", path);

            Navigate("AssetPath", new NavigationContext(context));
        }

        public virtual void ShowBarcodeScanner(BarcodeFromType barcodeScanType)
        {
            var context = new MxpBundle();

            context.Write("BarcodeFromType", barcodeScanType);

            // The analytics event is recorded before the scanner page is requested.
            Insights.Track("BarcodeScan");

            Navigate("BarcodeScanView", new NavigationContext(context));
        }

        public void ShowCodedNonStockItemLookup(string searchPhrase, long workOrderServerId, long warehouseId)
        {
            // The search phrase is passed through unchanged and narrowed by both the work order
            // and the warehouse server ids.
            var criteria = new CodedNonStockItemLookupCriteria(searchPhrase, workOrderServerId, warehouseId);
            var options = new LookupOptions(new LookupPageSettings(0, 50));

            var listContext = new CodedNonStockItemLookupContext(
                "CodedNonStockItemListLookup",
                AppResources.TitleCodedNonStockitems,
                true,
                criteria,
                options);

            var context = new NavigationContext();

            context.Parameters.Write("ListLookupContext", listContext);

            Navigate(new NavigationRequest("CodedNonStockItemListLookup", context));
        }

        public virtual void ShowComponentPath(WorkTask task)
        {
            // Same page as the asset path, distinguished only by PathType.Component and the task's
            // ComponentPath.
            var path = new AssetOrComponentPath(PathType.Component, task.ComponentPath);

            ShowAssetOrComponentPath(path);
        }

        public virtual void ShowContact1Details(WorkOrder workOrder)
        {
            var context = new MxpBundle();

            // Each of the three contact screens receives the whole WorkOrder object rather than an
            // id.
            context.Write("WorkOrder", workOrder);

            Navigate("Contacts1", new NavigationContext(context));
        }

        public virtual void ShowContact2Details(WorkOrder workOrder)
        {
            var context = new MxpBundle();

            context.Write("WorkOrder", workOrder);

            Navigate("Contacts2", new NavigationContext(context));
        }

        public virtual void ShowContactDetails(WorkOrder workOrder)
        {
            var context = new MxpBundle();

            context.Write("WorkOrder", workOrder);
            Navigate("ContactDetails", new NavigationContext(context));
        }

        public virtual void ShowCreateServerConnectionCopiedFromProfile(UserProfileConnection userProfileConnection)
        {
            var bundle = new MxpBundle();

            // Only the server URL is copied to the new connection screen, which adds the
            // connection to the same user profile. Nothing else from the source connection is passed.
            bundle.Write("UserProfileId", userProfileConnection.UserProfileId);
            bundle.Write("ServerUrl", userProfileConnection.ServerUrl);
            // Sent without flags, so the connection screen is pushed on top of whatever is
            // showing.
            var context = new NavigationContext(bundle);
            Navigate("UserProfileConnection", context);
        }

        public virtual void ShowCreateUserProfileConnection(int userProfileId)
        {
            // Only the profile id is passed. There is no StartupView entry, so the page is opened
            // in its ordinary, non-startup form.
            var context = new NavigationContext(MxpBundle.WithParameter("UserProfileId", userProfileId));

            Navigate(new NavigationRequest("UserProfileConnection", context));
        }

        public virtual void ShowCreateUserProfileConnectionAtStartup(int userProfileId, bool isFirstScreen, ActivateUserLink activateUserLink)
        {
            // The context always carries StartupView.UserProfileConnection,
            // "MakeThisMyActiveConnection" set to true and the profile id. The link is added only
            // when it is non-null.
            var context = CreateShowUserProfileConnectionAtStartupRequest(userProfileId, activateUserLink);

            // NavigateToFirstView always passes true and gets the startup page without flags.
            // Other callers get the normal connection page with ClearTask, carrying the same
            // context.
            var request = isFirstScreen
                ? new NavigationRequest("UserProfileConnectionStartup", context)
                : new NavigationRequest("UserProfileConnection", context)
                  {
                      Flags = NavigationFlags.ClearTask
                  };

            Navigate(request);
        }

        public virtual void ShowCreateWorkOrderWizard()
        {
            // No parameters are passed, so Navigate supplies an empty context.
            Navigate("WorkOrderCreate");
        }

        public virtual void ShowDocumentErrors(WorkOrderDocument workOrderDocument)
        {
            // Does nothing when the document has no errors. Otherwise the connection, parent and
            // document ids must all have values, because .Value is read on each of them.
            if (workOrderDocument.ErrorCount > 0)
            {
                var context = new NavigationContext();

                context.Parameters.Write("ErrorPath", ErrorPathBuilder.ForDocument(
                    workOrderDocument.UserProfileConnectionId.Value,
                    workOrderDocument.ParentId.Value,
                    workOrderDocument.Id.Value));

                ShowErrors(context);
            }
        }

        public void ShowFailureAnalysis(int workOrderId)
        {
            var context = new MxpBundle();

            context.Write("WorkOrderId", workOrderId);

            Navigate("ViewFailureAnalysis", new NavigationContext(context));
        }

        public void ShowFailureLookup(long? failedComponentServerId, long? failureTypeServerId)
        {
            // Both ids are nullable and are passed as they are. The null first argument again
            // means no search phrase.
            var criteria = new FailureLookupCriteria(null, failedComponentServerId, failureTypeServerId);
            var options = new LookupOptions(new LookupPageSettings(0, 50));

            var listContext = new FailureLookupContext(
                "FailureListLookup",
                AppResources.TitleFailures,
                true,
                criteria,
                options);

            var context = new NavigationContext();

            context.Parameters.Write("ListLookupContext", listContext);

            Navigate(new NavigationRequest("FailureListLookup", context));
        }

        public void ShowFailureTypeLookup(long? componentId)
        {
            var criteria = new FailureTypeLookupCriteria(null, componentId);
            var options = new LookupOptions(new LookupPageSettings(0, 50));

            var listContext = new FailureTypeLookupContext(
                "FailureTypeListLookup",
                AppResources.TitleFailureType,
                true,
                criteria,
                options);

            var context = new NavigationContext();

            context.Parameters.Write("ListLookupContext", listContext);

            Navigate(new NavigationRequest("FailureTypeListLookup", context));
        }

        public virtual void ShowGroupingAndSortingSettings(ListType listType)
        {
            var context = new MxpBundle();

            context.Write("ListType", listType);

            // ClearTop is set on this request, as it is on the help-page, error and login
            // requests.
            var request = new NavigationRequest("SortingGroupingView", new NavigationContext(context))
                          {
                              Flags = NavigationFlags.ClearTop
                          };

            Navigate(request);
        }

        public virtual void ShowHelp()
        {
            // Tracked on every call, unlike ShowHelpPage, which skips tracking for first-time
            // pages.
            Insights.Track("ShowHelp");

            Navigate("HelpView");
        }

        public virtual void ShowHelpPage(HelpPage page, HelpPageMode pageMode = HelpPageMode.GeneralUse)
        {
            // First-time pages are not tracked, so the analytics event reflects only help pages
            // the user opened on purpose.
            if (pageMode != HelpPageMode.FirstTimeUse)
            {
                Insights.Track(
                    "ShowHelpPage", 
                    new Dictionary<string, string> { { "Page", page.ToString() }, { "PageMode", pageMode.ToString() } });
            }

            var context = new MxpBundle();

            // The enums are stored as ints, so the help page must read them back as ints.
            context.Write("HelpPage", (int)page);
            context.Write("HelpPageMode", (int)pageMode);

            var request = new NavigationRequest("HelpViewPage", new NavigationContext(context))
                          {
                              Flags = NavigationFlags.ClearTop
                          };

            // A first-time page is shown at most once, checked with App.HasShownHelpPage. Other
            // modes show the page immediately on every call.
            if (pageMode == HelpPageMode.FirstTimeUse)
            {
                if (!App.HasShownHelpPage(page))
                {
                    // The method returns at once. After a two-second delay the continuation hands
                    // the work to Dispatcher.BeginInvoke, which shows the page and only then marks
                    // it as shown. ContinueWith without options runs whatever way the delay task
                    // finished.
                    _asyncDelayer.Delay(TimeSpan.FromSeconds(2))
                        .ContinueWith(t =>
                                      Dispatcher.BeginInvoke(
                                          () =>
                                          {
                                              ShowHelpPage(request);

                                              App.MarkHelpPage(page, true);
                                          }));
                }
            }
            else
            {
                // Goes through the protected overload, so a subclass override of
                // ShowHelpPage(NavigationRequest) covers both the immediate and the delayed path.
                ShowHelpPage(request);
            }
        }

        public virtual void ShowLabour(WorkTaskLabour labour)
        {
            var context = new MxpBundle();

            context.Write("Labour", labour);
            // WorkOrderId must have a value, because .Value is read here, and it is passed beside
            // the labour object.
            context.Write("WorkOrderId", labour.WorkOrderId.Value);
            Navigate("ViewLabourDetails", new NavigationContext(context));
        }

        public virtual void ShowLabourErrors(WorkTaskLabour workTaskLabour)
        {
            // Returns quietly when the labour or any of its three ids is null, so the .Value reads
            // below cannot fail.
            if (workTaskLabour != null && workTaskLabour.UserProfileConnectionId != null
                && workTaskLabour.WorkOrderId != null && workTaskLabour.Id != null)
            {
                if (workTaskLabour.ErrorCount > 0)
                {
                    var context = new NavigationContext();

                    // Null is passed as the third argument of ForTaskLabour, with the labour id
                    // last.
                    context.Parameters.Write("ErrorPath", ErrorPathBuilder.ForTaskLabour(
                        workTaskLabour.UserProfileConnectionId.Value,
                        workTaskLabour.WorkOrderId.Value,
                        null,
                        workTaskLabour.Id.Value));

                    ShowErrors(context);
                }
            }
        }

        public virtual void ShowLabourStaffLookup()
        {
            Navigate("LabourStaffLookup");
        }

        public virtual void ShowTimeLossReasonLookup()
        {
            var criteria = new TimeLossReasonLookupCriteria(null);
            var options = new LookupOptions(new LookupPageSettings(0, 50));

            // This lookup context takes no boolean argument, unlike the other list lookups, and
            // its page name has no "List" in it.
            var listContext = new TimeLossReasonLookupContext(
                "TimeLossReasonLookup",
                AppResources.TitleTimeLossReasons,
                criteria,
                options);

            var context = new NavigationContext();

            context.Parameters.Write("ListLookupContext", listContext);

            Navigate(new NavigationRequest("TimeLossReasonLookup", context));
        }

        public virtual void ShowMandatoryDocuments(ActionContext context, ChangeType changeType)
        {
            var bundle = new MxpBundle();

            // The action context and change type are passed on unchanged for the
            // mandatory-documents page to use.
            bundle.Write("ActionContext", context);
            bundle.Write("ChangeType", changeType);

            Navigate(new NavigationRequest("ViewMandatoryDocuments", new NavigationContext(bundle)));
        }

        public virtual void ShowRecordSound(WorkOrder workOrder, int? tempFileId = null)
        {
            var context = new MxpBundle();

            // Id and Code are written as read from the work order. tempFileId defaults to null,
            // and in that case null is written under "TempFileId".
            context.Write("WorkOrderId", workOrder.Id);
            context.Write("WorkOrderCode", workOrder.Code);
            context.Write("TempFileId", tempFileId);
            Navigate("SoundRecordView", new NavigationContext(context));
        }

        public void ShowRepairTypeLookup(long? componentId)
        {
            // Repair types use the root cause criteria. The context is the RepairTypeLookupContext
            // that RepairTypeLookupViewModel reads back.
            var criteria = new RootCauseLookupCriteria(null, componentId);
            var options = new LookupOptions(new LookupPageSettings(0, 50));

            var listContext = new RepairTypeLookupContext(
                "RepairTypeListLookup",
                AppResources.TitleRepairTypes,
                true,
                criteria,
                options);

            var context = new NavigationContext();

            context.Parameters.Write("ListLookupContext", listContext);

            Navigate(new NavigationRequest("RepairTypeListLookup", context));
        }

        public void ShowRootCauseLookup(long? componentId)
        {
            var criteria = new RootCauseLookupCriteria(null, componentId);
            var options = new LookupOptions(new LookupPageSettings(0, 50));

            var listContext = new RootCauseLookupContext(
                "RootCauseListLookup",
                AppResources.TitleRootCauses,
                true,
                criteria,
                options);

            var context = new NavigationContext();

            context.Parameters.Write("ListLookupContext", listContext);

            Navigate(new NavigationRequest("RootCauseListLookup", context));
        }

        public virtual void ShowScanAsset(WorkOrder workOrder)
        {
            // Throws before tracking or navigating, so a work order with a null, empty or
            // whitespace barcode produces no analytics event and no page.
            if (string.IsNullOrWhiteSpace(workOrder.AssetBarcode))
            {
                throw new MxpException("Cannot scan the asset as the barcode on the work order is not set");
            }

            Insights.Track("AssetScan");

            var context = new MxpBundle();

            context.Write("WorkOrderAssetBarcode", workOrder.AssetBarcode);
            // Both scan methods open "AssetScanView" with the barcode under the same key.
            // BarcodeFromType is the only thing that tells the page whether it came from a work
            // order or a task.
            context.Write("BarcodeFromType", BarcodeFromType.WorkOrder);

            Navigate("AssetScanView", new NavigationContext(context));
        }

        public virtual void ShowScanTaskAsset(WorkTask workTask)
        {
            if (string.IsNullOrWhiteSpace(workTask.TaskAssetBarcode))
            {
                throw new MxpException("Cannot scan the asset as the barcode on the work task is not set");
            }

            Insights.Track("AssetScan");

            var context = new MxpBundle();

            // The task's barcode is stored under the "WorkOrderAssetBarcode" key, the same key the
            // work-order variant uses.
            context.Write("WorkOrderAssetBarcode", workTask.TaskAssetBarcode);
            context.Write("BarcodeFromType", BarcodeFromType.Task);

            Navigate("AssetScanView", new NavigationContext(context));
        }

        public virtual void ShowSettings()
        {
            Navigate("SettingsView");
        }

        public virtual void ShowSharedDocuments()
        {
            Navigate("SharedDocuments");
        }

        public virtual void ShowSharedDocumentsLookup(WorkOrder workOrder)
        {
            var context = new MxpBundle();

            context.Write("WorkOrder", workOrder);
            Navigate("ViewSharedDocumentsLookup", new NavigationContext(context));
        }

        public virtual void ShowSpare(SpareItemViewModel spareItemViewModel, bool canEditFeedback)
        {
            // Group rows in the spares list do not open anything. Only a real spare navigates, and
            // it passes its id instead of the view model.
            if (!spareItemViewModel.IsGroup)
            {
                var context = new MxpBundle();

                context.Write("SpareId", spareItemViewModel.Spare.Id);
                context.Write("CanEditFeedback", canEditFeedback);
                Navigate("ViewSpare", new NavigationContext(context));
            }
        }

        public virtual void ShowSpareErrors(WorkTaskSpare spare)
        {
            // Nothing happens when there are no errors. The spare must be non-null with Id set,
            // because .Value is read on it.
            if (spare.ErrorCount > 0)
            {
                var context = new NavigationContext();

                context.Parameters.Write("ErrorPath", ErrorPathBuilder.ForTaskSpare(
                    spare.UserProfileConnectionId,
                    spare.WorkOrderId,
                    spare.Id.Value));

                ShowErrors(context);
            }
        }

        public void ShowDowntimeErrors(WorkOrderDowntime downtime)
        {
            // Builds the same error path as ShowWorkOrderDowntimesErrors, but without that
            // method's null guard, so ParentId and Id must have values.
            if (downtime.ErrorCount > 0)
            {
                var context = new NavigationContext();

                context.Parameters.Write("ErrorPath", ErrorPathBuilder.ForWorkOrderDowntime(
                    downtime.UserProfileConnectionId,
                    downtime.ParentId.Value,
                    downtime.Id.Value));

                ShowErrors(context);
            }
        }

        public virtual void ShowSpares(WorkOrder workOrder)
        {
            var context = new MxpBundle();

            // Opens the spares list for the whole work order. Only WorkOrderId is written.
            context.Write("WorkOrderId", workOrder.Id);
            Navigate("ViewSpares", new NavigationContext(context));
        }

        public virtual void ShowSpares(WorkTask workTask)
        {
            var context = new MxpBundle();

            // The task variant opens the same page with WorkTaskId added and the task's ParentId
            // sent as WorkOrderId.
            context.Write("WorkTaskId", workTask.Id);
            context.Write("WorkOrderId", workTask.ParentId);
            Navigate("ViewSpares", new NavigationContext(context));
        }

        public void ShowStockItemLookup(string searchPhrase, long workOrderServerId, long warehouseId)
        {
            var criteria = new StockItemLookupCriteria(searchPhrase, workOrderServerId, warehouseId);
            var options = new LookupOptions(new LookupPageSettings(0, 50));

            var listContext = new StockItemLookupContext(
                "StockItemListLookup",
                AppResources.TitleStockitems,
                true,
                criteria,
                options);

            var context = new NavigationContext();

            context.Parameters.Write("ListLookupContext", listContext);

            Navigate(new NavigationRequest("StockItemListLookup", context));
        }

        public void ShowSupplierLookup(string searchPhrase, long workOrderServerId)
        {
            var criteria = new SupplierLookupCriteria(searchPhrase, workOrderServerId);
            var options = new LookupOptions(new LookupPageSettings(0, 50));

            var listContext = new SupplierLookupContext(
                "SupplierListLookup",
                AppResources.TitleSuppliers,
                true,
                criteria,
                options);

            var context = new NavigationContext();

            context.Parameters.Write("ListLookupContext", listContext);

            Navigate(new NavigationRequest("SupplierListLookup", context));
        }

        public virtual void ShowTask(WorkOrder workOrder, int workTaskId, List<WorkTask> workTasks)
        {
            var context = new MxpBundle();

            // The page receives the whole task list together with the selected task id, so it can
            // move between tasks without reloading.
            context.Write("Tasks", workTasks);
            context.Write("WorkTaskId", workTaskId);
            context.Write("WorkOrder", workOrder);
            Navigate("ViewTask", new NavigationContext(context));
        }

        public virtual void ShowTaskErrors(WorkTask workTask)
        {
            if (workTask.ErrorCount > 0)
            {
                var context = new NavigationContext();

                context.Parameters.Write("ErrorPath", ErrorPathBuilder.ForTask(
                    workTask.UserProfileConnectionId,
                    workTask.ParentId.Value,
                    workTask.Id.Value));

                ShowErrors(context);
            }
        }

        public void ShowTypeOfWorkLookup()
        {
            var criteria = new TypeOfWorkLookupCriteria(null);
            var options = new LookupOptions(new LookupPageSettings(0, 50));

            var listContext = new TypeOfWorkLookupContext(
                "TypeOfWorkListLookup",
                AppResources.TitleTypesOfWork,
                true,
                criteria,
                options);

            var context = new NavigationContext();

            context.Parameters.Write("ListLookupContext", listContext);

            Navigate(new NavigationRequest("TypeOfWorkListLookup", context));
        }

        public void ShowStaffMemberLookup()
        {
            var criteria = new StaffMemberLookupCriteria(null);
            var options = new LookupOptions(new LookupPageSettings(0, 50));

            var listContext = new StaffMemberLookupContext(
                "StaffMemberListLookup",
                AppResources.TitleStaffMember,
                true,
                criteria,
                options);

            var context = new NavigationContext();

            context.Parameters.Write("ListLookupContext", listContext);

            Navigate(new NavigationRequest("StaffMemberListLookup", context));
        }

        public void ShowUnitOfMeasurementLookup(string searchPhrase, long workOrderServerId)
        {
            var criteria = new UnitOfMeasurementLookupCriteria(searchPhrase, workOrderServerId);
            var options = new LookupOptions(new LookupPageSettings(0, 50));

            var listContext = new UnitOfMeasurementLookupContext(
                "UnitOfMeasurementListLookup",
                AppResources.TitleUnitsOfMeasurement,
                true,
                criteria,
                options);

            var context = new NavigationContext();

            context.Parameters.Write("ListLookupContext", listContext);

            Navigate(new NavigationRequest("UnitOfMeasurementListLookup", context));
        }

        public virtual void ShowUserProfile()
        {
            Navigate("UserProfileView");
        }

        public virtual void ShowUserProfileAtStartup(ActivateUserLink activateUserLink)
        {
            // The startup bundle is marked StartupView.UserProfile. WithParameter is called for
            // the activation link only when one was supplied.
            var bundle = MxpBundle.WithParameter("StartupView", StartupView.UserProfile);

            if (activateUserLink != null)
            {
                bundle.WithParameter("ActivateUserLink", activateUserLink);
            }

            var context = new NavigationContext(bundle);

            Navigate(new NavigationRequest("UserProfileViewStartup", context));
        }

        public virtual void ShowUserProfileConnection(int userProfileConnectionId)
        {
            // StartupView.None marks an ordinary visit, so the connection page does not run its
            // startup behaviour.
            var context = new NavigationContext(
                MxpBundle.WithParameter("StartupView", StartupView.None)
                    .WithParameter("UserProfileConnectionId", userProfileConnectionId));

            Navigate("UserProfileConnection", context);
        }

        public virtual void ShowUserProfileConnectionAtStartup(int userProfileConnectionId, bool isFirstScreen, ActivateUserLink activateUserLink)
        {
            // Unlike the profile-id variant, this one writes ActivateUserLink even when it is
            // null, together with the existing connection's id.
            var context = new NavigationContext(
                MxpBundle.WithParameter("StartupView", StartupView.UserProfileConnection)
                    .WithParameter("ActivateUserLink", activateUserLink)
                    .WithParameter("UserProfileConnectionId", userProfileConnectionId));

            // The first screen gets the startup page without flags. A later visit gets the normal
            // page with ClearTask.
            var request = isFirstScreen
                ? new NavigationRequest("UserProfileConnectionStartup", context)
                : new NavigationRequest("UserProfileConnection", context)
                  {
                      Flags = NavigationFlags.ClearTask
                  };

            Navigate(request);
        }

        public virtual void ShowUserProfileConnections()
        {
            Navigate("UserProfileConnectionListView");
        }

        public virtual void ShowUserProfileLogin(int userProfileConnectionId)
        {
            // The request is built by CreateShowUserProfileLoginRequest, which sets ClearTop.
            Navigate(CreateShowUserProfileLoginRequest(userProfileConnectionId));
        }

        public virtual void ShowUserProfileLoginAtStartup(int userProfileConnectionId, bool isFirstScreen, bool activateUser = false)
        {
            // activateUser defaults to false and is always written into the context.
            var context = CreateShowUserProfileLoginAtStartupRequest(userProfileConnectionId, activateUser);

            var request = isFirstScreen
                ? new NavigationRequest("UserProfileLoginStartup", context)
                : new NavigationRequest("UserProfileLogin", context)
                  {
                      Flags = NavigationFlags.ClearTask
                  };

            Navigate(request);
        }

        public void ShowWarehouseLookup(string searchPhrase, long workOrderServerId)
        {
            var criteria = new WarehouseLookupCriteria(searchPhrase, workOrderServerId);
            var options = new LookupOptions(new LookupPageSettings(0, 50));

            var listContext = new WarehouseLookupContext(
                "WarehouseListLookup",
                AppResources.TitleWarehouses,
                true,
                criteria,
                options);

            var context = new NavigationContext();

            context.Parameters.Write("ListLookupContext", listContext);

            Navigate(new NavigationRequest("WarehouseListLookup", context));
        }

        public virtual void ShowWorkList()
        {
            Navigate("WorkOrderCollection");
        }

        public virtual void ShowWorkListAfterSignOff()
        {
            // SingleTop is set on its own here, and no context is passed, so Navigate supplies an
            // empty one.
            var request = new NavigationRequest("WorkOrderCollection")
                          {
                              Flags = NavigationFlags.SingleTop
                          };

            Navigate(request);
        }

        public virtual void ShowWorkListAtStartup(bool isFirstScreen, bool createWorkOrder = false)
        {
            // StartupView and "CreateWorkOrderShorcut" reach only the startup page, because the
            // non-first-screen request below is built without this context.
            var context = new NavigationContext(MxpBundle.WithParameter("StartupView", StartupView.WorkOrderCollection)
                .WithParameter("CreateWorkOrderShorcut", createWorkOrder));

            var request = isFirstScreen
                ? new NavigationRequest("WorkOrderCollectionStartup", context)
                : new NavigationRequest("WorkOrderCollection")
                  {
                      Flags = NavigationFlags.SingleTop | NavigationFlags.ClearTask
                  };

            Navigate(request);
        }

        public virtual void ShowWorkOrder(int workOrderId, int startTab = 0)
        {
            // Building the request is separated into the public static CreateShowWorkOrderRequest
            // so that other code can obtain the same request without navigating.
            var request = CreateShowWorkOrderRequest(workOrderId, startTab);

            Navigate(request);
        }

        public void ShowWorkOrderDowntime(WorkOrderDowntime workOrderDowntime)
        {
            var context = new MxpBundle();

            context.Write("WorkOrderDowntime", workOrderDowntime);
            // ParentId must have a value, and it is sent as the work order id beside the downtime
            // object.
            context.Write("WorkOrderId", workOrderDowntime.ParentId.Value);
            Navigate("ViewWorkOrderDowntime", new NavigationContext(context));
        }

        public void ShowWorkOrderDowntimes(int workOrderId)
        {
            var context = new MxpBundle();

            context.Write("WorkOrderId", workOrderId);
            Navigate("ViewWorkOrderDowntimes", new NavigationContext(context));
        }

        public virtual void ShowWorkOrderDowntimesErrors(WorkOrderDowntime workOrderDowntime)
        {
            // Returns without navigating when the downtime or either id is missing, so the .Value
            // reads below are only reached with values present.
            if (workOrderDowntime == null
                || workOrderDowntime.ParentId == null
                || workOrderDowntime.Id == null)
            {
                return;
            }

            if (workOrderDowntime.ErrorCount > 0)
            {
                var context = new NavigationContext();

                context.Parameters.Write("ErrorPath", ErrorPathBuilder.ForWorkOrderDowntime(
                    workOrderDowntime.UserProfileConnectionId,
                    workOrderDowntime.ParentId.Value,
                    workOrderDowntime.Id.Value));

                ShowErrors(context);
            }
        }

        public virtual void ShowWorkOrderErrors(WorkOrder workOrder)
        {
            // Only Id is unwrapped with .Value, and UserProfileConnectionId is passed as it is.
            if (workOrder.ErrorCount > 0)
            {
                var context = new NavigationContext();

                context.Parameters.Write("ErrorPath", ErrorPathBuilder.ForWorkOrder(workOrder.UserProfileConnectionId, workOrder.Id.Value));

                ShowErrors(context);
            }
        }

        public virtual void ShowWorkOrderErrors(List<WorkOrderError> errors)
        {
            // A null or empty list shows nothing. Otherwise the list itself is passed under
            // "ErrorList" instead of an error path.
            if ((errors != null) && (errors.Count > 0))
            {
                var context = new NavigationContext();

                context.Parameters.Write("ErrorList", errors);

                ShowErrors(context);
            }
        }

        /// <summary>
        /// Each access casts the global Mxp.App to IApp. If that object does not implement IApp,
        /// the cast throws an InvalidCastException.
        /// </summary>
        private IApp App => (IApp)VelnoVel.Mobile.Core.Mxp.App;

        public static NavigationRequest CreateShowWorkOrderRequest(int workOrderId, int startTab)
        {
            var context = new MxpBundle();

            context.Write("WorkOrderId", workOrderId);
            // startTab is written as "SelectedTab", so the default of 0 from ShowWorkOrder opens
            // the first tab.
            context.Write("SelectedTab", startTab);

            return new NavigationRequest("DetailsView", new NavigationContext(context));
        }

        protected static NavigationContext CreateShowUserProfileConnectionAtStartupRequest(int userProfileId, ActivateUserLink activateUserLink)
        {
            // The startup connection context always asks for the connection to become the active
            // one.
            var bundle = MxpBundle.WithParameter("StartupView", StartupView.UserProfileConnection).WithParameter("MakeThisMyActiveConnection", true)
                .WithParameter("UserProfileId", userProfileId);

            if (activateUserLink != null)
            {
                bundle.WithParameter("ActivateUserLink", activateUserLink);
            }

            return new NavigationContext(bundle);
        }

        protected static void Navigate(string pageName, NavigationContext context = null)
        {
            // A null context is replaced with NavigationContext.Empty(), so a page opened by name
            // never receives a null context.
            Navigate(new NavigationRequest(pageName, context ?? NavigationContext.Empty()));
        }

        protected static void Navigate(NavigationRequest request)
        {
            // INavigationService is resolved from IoC on every call. This lets the static helpers
            // work without an instance, but it must be registered before any navigation happens.
            IoC.Resolve<INavigationService>().Navigate(request);
        }

        protected virtual void ShowErrors(NavigationContext context)
        {
            // All error screens end up on the "WorkOrderErrors" page with ClearTop, whether they
            // carry an ErrorPath or an ErrorList.
            Navigate(new NavigationRequest("WorkOrderErrors", context)
                     {
                         Flags = NavigationFlags.ClearTop
                     });
        }

        protected virtual void ShowHelpPage(NavigationRequest request)
        {
            // Both the immediate and the delayed help navigation call this hook, so overriding it
            // changes how every help page is shown.
            Navigate(request);
        }

        protected NavigationContext CreateShowUserProfileLoginAtStartupRequest(int userProfileConnectionId, bool activateUser = false)
        {
            // Like the connection startup context, this sets MakeThisMyActiveConnection to true,
            // and it also carries StartupView.UserProfileLogin and the activateUser flag.
            return new NavigationContext(
                MxpBundle.WithParameter("StartupView", StartupView.UserProfileLogin).WithParameter("MakeThisMyActiveConnection", true)
                    .WithParameter("ActivateUser", activateUser).WithParameter("UserProfileConnectionId", userProfileConnectionId));
        }

        protected NavigationRequest CreateShowUserProfileLoginRequest(int userProfileConnectionId)
        {
            // StartupView.None keeps the login page out of its startup mode, and ClearTop is
            // applied to the request below.
            var context = new NavigationContext(
                MxpBundle.WithParameter("StartupView", StartupView.None)
                    .WithParameter("UserProfileConnectionId", userProfileConnectionId));

            return new NavigationRequest("UserProfileLogin", context)
                   {
                       Flags = NavigationFlags.ClearTop
                   };
        }

        private AppNavigationServiceState FetchNavigationState(Notification results)
        {
            // Errors from the store are collected in results rather than thrown, and the caller
            // checks them with IsValid.
            var userProfile = _offlineStore.UserProfiles.FetchSingleUserProfile(results);
            UserProfileConnection userProfileConnection = null;

            // The connection is loaded only when the profile read succeeded, a profile exists and
            // it records a LastActiveConnectionId. In every other case the connection stays null,
            // which NavigateToFirstView treats as noConnection.
            if (results.IsValid() && userProfile != null)
            {
                if (userProfile.LastActiveConnectionId != null)
                {
                    userProfileConnection = _offlineStore.UserProfileConnections.FetchUserProfileConnection(
                        userProfile.LastActiveConnectionId.Value, results);
                }
            }

            return new AppNavigationServiceState(userProfile, userProfileConnection);
        }

        private void ShowHelpAtStartup(ActivateUserLink activateLink)
        {
            // Skipped on the very first launch and when a user activation link was supplied.
            // Otherwise the recent-changes page is requested in FirstTimeUse mode, which
            // ShowHelpPage shows only once.
            if (!App.IsFirstLaunch && activateLink == null)
            {
                ShowHelpPage(HelpPage.RecentChanges, HelpPageMode.FirstTimeUse);
            }
        }

        /// <summary>
        /// Lets ShowHelpPage wait the two seconds before a first-time help page without blocking
        /// the caller.
        /// </summary>
        private readonly IAsyncDelayer _asyncDelayer;

        /// <summary>
        /// The source of the profile and connection that NavigateToFirstView routes on.
        /// </summary>
        private readonly IOfflineStore _offlineStore;
    }
}

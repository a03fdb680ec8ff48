/*
 * Declares the app's navigation entry points: one method per screen, wizard, lookup or error list,
 * taking ids or model objects for the target. Ids come in several types: int for most work-order
 * and profile ids, long for server ids and for ShowAddLabour, and nullable long on the
 * failure-analysis lookups. Several screens come as overloads or as AtStartup variants with extra
 * flags, and optional parameters default to the plain case.
 */
using VelnoVel.Mobile.WorkManager.Links;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager
{
    public interface IAppNavigationService
    {
        /// <summary>
        /// launchArgs is untyped and defaults to null, so callers with no launch data can omit it.
        /// </summary>
        void NavigateToFirstView(object launchArgs = null);

        void ShowAddCodedNonStockItemSpareWizard(int workOrderId);

        void ShowAddContractorItemSpareWizard(int workOrderId);

        void ShowAddDirectPurchaseItemSpareWizard(int workOrderId);

        /// <summary>
        /// Takes a long id where the sibling ShowAdd methods take int; an int argument widens to
        /// long implicitly, but a long value needs a cast to call the others.
        /// </summary>
        void ShowAddLabour(long workOrderId);

        void ShowAddStockItemSpareWizard(int workOrderId);

        void ShowAddWorkOrderDowntime(int workOrderId);

        /// <summary>
        /// The classification picks one of General, Authentication, WorkOrder or Settings for the
        /// error list of the given connection profile.
        /// </summary>
        void ShowAllErrors(int userConnectionProfileId, ErrorClassification classification);

        void ShowAssetComponentInfo(long assetComponentServerId);

        void ShowAssetComponentLookup(long assetServerId);

        void ShowAssetLookup(AssetLookupOrigin origin);

        void ShowAssetLookupSearch(bool searchOnlineOnly = false);

        void ShowAssetOrComponentPath(AssetOrComponentPath path);

        /// <summary>
        /// Overloads choose the source of the asset path by argument type, WorkOrder or WorkTask.
        /// </summary>
        void ShowAssetPath(WorkOrder workOrder);

        void ShowAssetPath(WorkTask task);

        void ShowBarcodeScanner(BarcodeFromType barcodeScanType);

        void ShowCodedNonStockItemLookup(string searchPhrase, long workOrderServerId, long warehouseId);

        void ShowComponentPath(WorkTask task);

        void ShowContact1Details(WorkOrder workOrder);

        void ShowContact2Details(WorkOrder workOrder);

        void ShowContactDetails(WorkOrder workOrder);

        void ShowCreateServerConnectionCopiedFromProfile(UserProfileConnection userProfileConnection);

        void ShowCreateUserProfileConnection(int userProfileId);

        void ShowCreateUserProfileConnectionAtStartup(int userProfileId, bool isFirstScreen, ActivateUserLink activateUserLink);

        void ShowCreateWorkOrderWizard();

        void ShowDocumentErrors(WorkOrderDocument workOrderDocument);

        void ShowDowntimeErrors(WorkOrderDowntime downtime);

        void ShowFailureAnalysis(int workOrderId);

        /// <summary>
        /// Both ids are nullable; the failure-type, repair-type and root-cause lookups take only
        /// the component id.
        /// </summary>
        void ShowFailureLookup(long? componentId, long? failureTypeServerId);

        void ShowFailureTypeLookup(long? componentId);

        void ShowGroupingAndSortingSettings(ListType listType);

        void ShowHelp();

        /// <summary>
        /// pageMode defaults to HelpPageMode.GeneralUse when omitted.
        /// </summary>
        void ShowHelpPage(HelpPage page, HelpPageMode pageMode = HelpPageMode.GeneralUse);

        void ShowLabour(WorkTaskLabour labour);

        void ShowLabourErrors(WorkTaskLabour workTaskLabour);

        void ShowLabourStaffLookup();

        void ShowMandatoryDocuments(ActionContext context, ChangeType changeType);

        /// <summary>
        /// tempFileId is optional and null by default.
        /// </summary>
        void ShowRecordSound(WorkOrder workOrder, int? tempFileId = null);

        void ShowRepairTypeLookup(long? componentId);

        void ShowRootCauseLookup(long? componentId);

        void ShowScanAsset(WorkOrder workOrder);

        void ShowScanTaskAsset(WorkTask workTask);

        void ShowSettings();

        void ShowSharedDocuments();

        void ShowSharedDocumentsLookup(WorkOrder workOrder);

        void ShowSpare(SpareItemViewModel spareItemViewModel, bool canEditFeedback);

        void ShowSpareErrors(WorkTaskSpare spare);

        void ShowSpares(WorkOrder workOrder);

        void ShowSpares(WorkTask workTask);

        void ShowStaffMemberLookup();

        void ShowStockItemLookup(string searchPhrase, long workOrderServerId, long warehouseId);

        void ShowSupplierLookup(string searchPhrase, long workOrderServerId);

        /// <summary>
        /// Receives the whole task list and the id of the task to open, not its index.
        /// </summary>
        void ShowTask(WorkOrder workOrder, int workTaskId, System.Collections.Generic.List<WorkTask> workTasks);

        void ShowTaskErrors(WorkTask workTask);

        void ShowTimeLossReasonLookup();

        void ShowTypeOfWorkLookup();

        void ShowUnitOfMeasurementLookup(string searchPhrase, long workOrderServerId);

        void ShowUserProfile();

        void ShowUserProfileAtStartup(ActivateUserLink activateUserLink);

        void ShowUserProfileConnection(int userProfileConnectionId);

        void ShowUserProfileConnectionAtStartup(int userProfileConnectionId, bool isFirstScreen, ActivateUserLink activateUserLink);

        void ShowUserProfileConnections();

        void ShowUserProfileLogin(int userProfileConnectionId);

        /// <summary>
        /// activateUser is a bool defaulting to false, whereas the user-profile and connection
        /// AtStartup methods take an ActivateUserLink instead.
        /// </summary>
        void ShowUserProfileLoginAtStartup(int userProfileConnectionId, bool isFirstScreen, bool activateUser = false);

        void ShowWarehouseLookup(string searchPhrase, long workOrderServerId);

        void ShowWorkList();

        void ShowWorkListAfterSignOff();

        /// <summary>
        /// createWorkOrder defaults to false.
        /// </summary>
        void ShowWorkListAtStartup(bool isFirstScreen, bool createWorkOrder = false);

        /// <summary>
        /// startTab defaults to 0 when omitted.
        /// </summary>
        void ShowWorkOrder(int workOrderId, int startTab = 0);

        void ShowWorkOrderDowntime(WorkOrderDowntime workOrderDowntime);

        void ShowWorkOrderDowntimes(int workOrderId);

        void ShowWorkOrderDowntimesErrors(WorkOrderDowntime workOrderDowntime);

        void ShowWorkOrderErrors(WorkOrder workOrder);

        /// <summary>
        /// Overload taking a prepared error list instead of a WorkOrder.
        /// </summary>
        void ShowWorkOrderErrors(System.Collections.Generic.List<WorkOrderError> errors);
    }
}

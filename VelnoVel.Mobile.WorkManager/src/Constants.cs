/*
 * Groups the app's fixed names into nested static classes by area: app-link and package identity,
 * commands, feature switches, Insights keys and event names, Ioc names, navigation targets,
 * navigation parameters, rule-set numbers, settings keys and view-state keys. No code runs here.
 * Every member is a compile-time const, so each caller gets the value built in and sees a change
 * only after it is rebuilt. Matching is by the string values, not the member names. Several
 * members in different groups, and one pair within State, share the same text, so they address the
 * same key wherever they are used together.
 */
namespace VelnoVel.Mobile.WorkManager
{
    /// <summary>
    /// Static container with no members of its own, reached as Constants.Group.Name; none of the
    /// nested static classes can be instantiated either.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Base identifier text. AppLinks.DataScheme refers to it, but Package.Identity repeats the
        /// same text as its own literal, so editing this value does not change Package.
        /// </summary>
        public const string AppIdentifier = "com.pragmaproducts.workmanager";

        /// <summary>
        /// Values for app links: an action name and the scheme the links arrive under.
        /// </summary>
        public static class AppLinks
        {
            /// <summary>
            /// Lower case, unlike the command, feature and navigation values, so a case-sensitive
            /// match of incoming link text needs exactly this spelling.
            /// </summary>
            public const string Activate = "activate";

            /// <summary>
            /// Defined by reference to AppIdentifier, which a const may do because both are fixed
            /// at compile time, so the scheme follows any change to that constant.
            /// </summary>
            public const string DataScheme = Constants.AppIdentifier;
        }

        /// <summary>
        /// Command names whose values equal their member names, so nameof would give the same text;
        /// callers compare the string, not the member.
        /// </summary>
        public static class Commands
        {
            public const string CreateAndLaunchWorkOrderDocument = "CreateAndLaunchWorkOrderDocument";

            public const string StartTimer = "StartTimer";
        }

        /// <summary>
        /// Feature switch names, one string per switch. Values match the member names except for
        /// the two spare-editing switches, whose values carry a Can prefix, so any feature list
        /// that is stored or received must use these values rather than nameof.
        /// </summary>
        public static class Features
        {
            public const string AddAndEditSpares = "CanAddAndEditSpares";

            /// <summary>
            /// Its text differs from AddAndEditSpares, so the two switches are looked up
            /// independently.
            /// </summary>
            public const string AddAndEditSparesPhase2 = "CanAddAndEditSparesPhase2";

            public const string AddWorkOrderFailureAnalysis = "AddWorkOrderFailureAnalysis";

            public const string AddWorkOrderTypeOfWork = "AddWorkOrderTypeOfWork";

            public const string CreateWorkOrder = "CreateWorkOrder";

            public const string ShowFirstTimeHelp = "ShowFirstTimeHelp";

            public const string Configurability = "Configurability";

            public const string MandatoryDocuments = "MandatoryDocuments";

            public const string Downtimes = "Downtimes";

            public const string AddLabourStopStartPause = "AddLabourStopStartPause";

            public const string WorkSignOffSignatureOptions = "WorkSignOffSignatureOptions";

            public const string ServerTemporaryFileUpload = "ServerTemporaryFileUpload";
        }

        /// <summary>
        /// Folder names, all lower case and without separators, so each is a single path segment to
        /// join under a base directory.
        /// </summary>
        public static class FilePaths
        {
            public const string Downloads = "downloads";

            public const string Jobcards = "jobcards";

            /// <summary>
            /// Same word as Navigation.ViewSharedDocuments but in lower case: the two differ under
            /// ordinal comparison and match only under a case-insensitive one.
            /// </summary>
            public const string SharedDocuments = "shareddocuments";

            public const string WorkOrderDocuments = "workorderdocuments";
        }

        /// <summary>
        /// Insights key constants for Debug and Rtm, then event names. Each event value is its
        /// member name without the Event prefix, with two kinds of exception marked below, so code
        /// that matches events must use the value text.
        /// </summary>
        public static class Insights
        {
            public const string ApiKeyDebug = "YOUR_INSIGHTS_API_KEY_DEBUG";

            public const string ApiKeyRtm = "YOUR_INSIGHTS_API_KEY_RTM";

            public const string EventAddStockItemWizardCompleted = "AddStockItemWizardCompleted";

            public const string EventAddStockItemWizardStart = "AddStockItemWizardStart";

            public const string EventAddWorkOrderWizardCompleted = "AddWorkOrderWizardCompleted";

            public const string EventAddWorkOrderWizardStart = "AddWorkOrderWizardStart";

            public const string EventAssetScan = "AssetScan";

            public const string EventAssetScanSkipped = "AssetScanSkipped";

            public const string EventBarcodeScan = "BarcodeScan";

            /// <summary>
            /// The four permission-denied events (camera, location, microphone, storage) line up
            /// with the four AllowUse checks in IAppPermissions.
            /// </summary>
            public const string EventCameraPermissionDenied = "CameraPermissionDenied";

            public const string EventDocumentCopied = "DocumentCopied";

            public const string EventDocumentLocked = "DocumentLocked";

            public const string EventDocumentMailed = "DocumentMailed";

            public const string EventDocumentRenamed = "DocumentRenamed";

            public const string EventEmailContact = "EmailContact";

            public const string EventFileAttached = "FileAttached";

            /// <summary>
            /// The value drops Fuzzy as well as Event, giving LookupStockItems; the
            /// unit-of-measurement and warehouse entries that follow do the same.
            /// </summary>
            public const string EventFuzzyLookupStockItems = "LookupStockItems";

            public const string EventFuzzyLookupUnitsOfMeasurement = "LookupUnitsOfMeasurement";

            public const string EventFuzzyLookupWarehouses = "LookupWarehouses";

            public const string EventLocationPermissionDenied = "LocationPermissionDenied";

            public const string EventLookupComponentFailure = "LookupComponentFailure";

            public const string EventLookupComponentFailureType = "LookupComponentFailureType";

            public const string EventLookupComponentRepairType = "LookupComponentRepairType";

            public const string EventLookupComponentRootCause = "LookupComponentRootCause";

            public const string EventMapsNavigateTo = "MapsNavigateTo";

            public const string EventMicrophonePermissionDenied = "MicrophonePermissionDenied";

            /// <summary>
            /// The Pause, Resume, Start, Stop and Submit feedback events share their verbs with the
            /// five IActionLauncher operations.
            /// </summary>
            public const string EventPauseFeedback = "PauseFeedback";

            public const string EventPhoneContact = "PhoneContact";

            public const string EventPhotoAttached = "PhotoAttached";

            public const string EventRecordingSaved = "RecordingSaved";

            /// <summary>
            /// Separate from UserResetSyncProfile further down: these are two events with different
            /// text.
            /// </summary>
            public const string EventResetSyncProfile = "ResetSyncProfile";

            public const string EventResumeFeedback = "ResumeFeedback";

            public const string EventShowHelp = "ShowHelp";

            public const string EventShowHelpPage = "ShowHelpPage";

            public const string EventSignOffFeedback = "SignOffFeedback";

            public const string EventSignOffSkipped = "SignOffSkipped";

            public const string EventStartFeedback = "StartFeedback";

            public const string EventStopFeedback = "StopFeedback";

            public const string EventStoragePermissionDenied = "StoragePermissionDenied";

            public const string EventSubmitFeedback = "SubmitFeedback";

            public const string EventSyncCreateProfile = "SyncCreateProfile";

            public const string EventSyncStarted = "SyncStarted";

            public const string EventTasksCompleteAll = "TasksCompleteAll";

            public const string EventTemplateAttached = "TemplateAttached";

            public const string EventUserDataDeleted = "UserDataDeleted";

            public const string EventUserResetSyncProfile = "UserResetSyncProfile";

            public const string EventUserSwitchConnection = "UserSwitchConnection";

            public const string EventUserRatedApp = "UserRatedApp";

            /// <summary>
            /// The only event whose value keeps the Event prefix, so its text is
            /// EventAddWorkOrderDowntimeStart and not AddWorkOrderDowntimeStart.
            /// </summary>
            public const string EventAddWorkOrderDowntimeStart = "EventAddWorkOrderDowntimeStart";
        }

        /// <summary>
        /// Names for Ioc lookups, in two pairs: Offline and Online, and the shared-document and
        /// work-order-document ContentSave names. Each value equals its member name.
        /// </summary>
        public static class Ioc
        {
            public const string Offline = "Offline";

            public const string Online = "Online";

            public const string SharedDocumentContentSave = "SharedDocumentContentSave";

            public const string WorkOrderDocumentContentSave = "WorkOrderDocumentContentSave";
        }

        /// <summary>
        /// Navigation target keys. Many values equal the member name, but some reorder or shorten
        /// it, so matching a target needs the value text, not the member name; the exceptions are
        /// noted at their entries.
        /// </summary>
        public static class Navigation
        {
            public const string AddLabourDetails = "AddLabourDetails";

            public const string AddWorkOrderDowntime = "AddWorkOrderDowntime";

            public const string AssetComponentListLookup = "AssetComponentListLookup";

            public const string AssetLookup = "AssetLookup";

            public const string AssetLookupSearch = "AssetLookupSearch";

            public const string AssetPath = "AssetPath";

            public const string CodedNonStockItemListLookup = "CodedNonStockItemListLookup";

            public const string CodedNonStockItemWizard = "CodedNonStockItemWizard";

            public const string CodedNonStockItemWizardCodedNonStockItem = "CodedNonStockItemWizardCodedNonStockItem";

            public const string CodedNonStockItemWizardItemCost = "CodedNonStockItemWizardItemCost";

            public const string CodedNonStockItemWizardQuantityRequired = "CodedNonStockItemWizardQuantityRequired";

            public const string CodedNonStockItemWizardSupplier = "CodedNonStockItemWizardSupplier";

            public const string CodedNonStockItemWizardWarehouse = "CodedNonStockItemWizardWarehouse";

            public const string ContactDetails = "ContactDetails";

            /// <summary>
            /// Contacts1 and Contacts2 are separate targets, paired by number with
            /// ShowContact1Details and ShowContact2Details in IAppNavigationService.
            /// </summary>
            public const string Contacts1 = "Contacts1";

            public const string Contacts2 = "Contacts2";

            public const string DirectPurchaseItemWizard = "DirectPurchaseItemWizard";

            public const string DirectPurchaseItemWizardDescription = "DirectPurchaseItemWizardDescription";

            public const string DirectPurchaseItemWizardItemCost = "DirectPurchaseItemWizardItemCost";

            public const string DirectPurchaseItemWizardQuantityRequired = "DirectPurchaseItemWizardQuantityRequired";

            public const string DirectPurchaseItemWizardSupplier = "DirectPurchaseItemWizardSupplier";

            public const string FailureListLookup = "FailureListLookup";

            public const string FailureTypeListLookup = "FailureTypeListLookup";

            public const string LabourStaffLookup = "LabourStaffLookup";

            public const string Lookup = "Lookup";

            public const string RepairTypeListLookup = "RepairTypeListLookup";

            public const string RootCauseListLookup = "RootCauseListLookup";

            public const string ServerConnectionListView = "ServerConnectionListView";

            public const string ServerConnectionView = "ServerConnectionView";

            /// <summary>
            /// The value is AddServerConnectionStartUp, with a different word order from the member
            /// name and a capital U in StartUp, unlike the Startup spelling of the other startup
            /// keys.
            /// </summary>
            public const string ShowAddServerConnectionAtStartup = "AddServerConnectionStartUp";

            public const string SignOffWaiverDocuments = "SignOffWaiverDocuments";

            public const string SignOffClientSignature = "SignOffClientSignature";

            public const string SignOffContractorSignature = "SignOffContractorSignature";

            public const string SignOffDetails = "SignOffDetails";

            /// <summary>
            /// Same text as Insights.EventSignOffFeedback, though the two are separate members in
            /// separate groups.
            /// </summary>
            public const string SignOffFeedback = "SignOffFeedback";

            public const string SplashScreen = "SplashScreen";

            public const string StockItemListLookup = "StockItemListLookup";

            public const string StockItemWizard = "StockItemWizard";

            public const string StockItemWizardQuantityRequired = "StockItemWizardQuantityRequired";

            public const string StockItemWizardStockItem = "StockItemWizardStockItem";

            public const string StockItemWizardWarehouse = "StockItemWizardWarehouse";

            public const string SupplierListLookup = "SupplierListLookup";

            public const string SystemLaunch = "SystemLaunch";

            public const string TypeOfWorkListLookup = "TypeOfWorkListLookup";

            public const string StaffMemberListLookup = "StaffMemberListLookup";

            public const string UnitOfMeasurementListLookup = "UnitOfMeasurementListLookup";

            public const string UserProfileConnection = "UserProfileConnection";

            public const string UserProfileConnectionListView = "UserProfileConnectionListView";

            /// <summary>
            /// Each Startup key is its own target beside a plain twin (UserProfileConnection,
            /// UserProfileView, UserProfileLogin, WorkOrderCollection), so the startup entry and
            /// the in-app entry of a screen have distinct keys.
            /// </summary>
            public const string UserProfileConnectionStartup = "UserProfileConnectionStartup";

            public const string UserProfileView = "UserProfileView";

            public const string UserProfileViewStartup = "UserProfileViewStartup";

            public const string UserProfileLogin = "UserProfileLogin";

            public const string UserProfileLoginStartup = "UserProfileLoginStartup";

            public const string ViewAssetComponentInfo = "ViewAssetComponentInfo";

            /// <summary>
            /// Several View members put View at the end of the value instead: AssetScanView,
            /// BarcodeScanView, DetailsView, HelpView, SettingsView, SignOffView, SoundRecordView
            /// and SortingGroupingView. ViewHelpPage becomes HelpViewPage.
            /// </summary>
            public const string ViewAssetScan = "AssetScanView";

            public const string ViewBarcodeScan = "BarcodeScanView";

            public const string ViewDetails = "DetailsView";

            public const string ViewDocuments = "ViewDocuments";

            public const string ViewFailureAnalysis = "ViewFailureAnalysis";

            public const string ViewWorkOrderDowntimes = "ViewWorkOrderDowntimes";

            public const string ViewWorkOrderDowntime = "ViewWorkOrderDowntime";

            public const string ViewHelp = "HelpView";

            public const string ViewHelpPage = "HelpViewPage";

            public const string ViewLabourDetails = "ViewLabourDetails";

            public const string ViewMandatoryDocuments = "ViewMandatoryDocuments";

            public const string ViewSettings = "SettingsView";

            /// <summary>
            /// The value SharedDocuments has no View prefix; it equals FilePaths.SharedDocuments
            /// only under case-insensitive comparison.
            /// </summary>
            public const string ViewSharedDocuments = "SharedDocuments";

            public const string ViewSharedDocumentsLookup = "ViewSharedDocumentsLookup";

            public const string ViewSignOff = "SignOffView";

            public const string ViewSoundRecord = "SoundRecordView";

            /// <summary>
            /// These values drop Details: ViewSpareDetails is ViewSpare and ViewTaskDetails is
            /// ViewTask.
            /// </summary>
            public const string ViewSpareDetails = "ViewSpare";

            public const string ViewSpares = "ViewSpares";

            public const string ViewTaskDetails = "ViewTask";

            public const string ViewTasks = "ViewTasks";

            public const string ViewSortingGrouping = "SortingGroupingView";

            public const string WarehouseListLookup = "WarehouseListLookup";

            public const string WorkOrderCollection = "WorkOrderCollection";

            public const string WorkOrderCollectionStartup = "WorkOrderCollectionStartup";

            public const string WorkOrderContacts = "WorkOrderContacts";

            public const string WorkOrderCreate = "WorkOrderCreate";

            public const string WorkOrderCreateDone = "WorkOrderCreateDone";

            public const string WorkOrderCreateAttachPhoto = "WorkOrderCreateAttachPhoto";

            public const string WorkOrderCreateWorkRequired = "WorkOrderCreateWorkRequired";

            /// <summary>
            /// The five WorkOrder_*Tab values (Details, Documents, Feedback, Labour, Tasks) share a
            /// prefix and suffix that WorkOrderContacts, WorkOrderErrors and WorkOrderSignOff lack.
            /// </summary>
            public const string WorkOrderDetails = "WorkOrder_DetailsTab";

            public const string WorkOrderDocuments = "WorkOrder_DocumentsTab";

            public const string WorkOrderErrors = "WorkOrderErrors";

            public const string WorkOrderFeedback = "WorkOrder_FeedbackTab";

            public const string WorkOrderLabour = "WorkOrder_LabourTab";

            /// <summary>
            /// The value is WorkOrderSignature, not the member name.
            /// </summary>
            public const string WorkOrderSignOff = "WorkOrderSignature";

            public const string WorkOrderTasks = "WorkOrder_TasksTab";
            public const string TimeLossReasonLookup = "TimeLossReasonLookup";
        }

        /// <summary>
        /// Package identity and file authority. Identity repeats AppIdentifier's text as a separate
        /// literal, and FileAuthority is that text with .files appended, written out in full, so a
        /// change of identity touches three literals.
        /// </summary>
        public static class Package
        {
            public const string FileAuthority = "com.pragmaproducts.workmanager.files";

            public const string Identity = "com.pragmaproducts.workmanager";
        }

        /// <summary>
        /// Navigation parameter names. Many have the same text as the State member of the same
        /// name; for example, ErrorType and State.ErrorType are both GroupErrorType. Among
        /// same-named members, only WorkTasks and ShowAddSpares differ in text, as noted below.
        /// </summary>
        public static class Parameters
        {
            public const string AssetComponentId = "AssetComponentId";

            public const string AssetComponentServerId = "AssetComponentServerId";

            public const string AssetLookupOrigin = "AssetLookupOrigin";

            public const string AssetOrComponentPath = "AssetOrComponentPath";

            /// <summary>
            /// AutoLoginToken and Token are separate keys with separate text.
            /// </summary>
            public const string AutoLoginToken = "AutoLoginToken";

            public const string ActivateUser = "ActivateUser";

            public const string ActivateUserLink = "ActivateUserLink";

            public const string CanEditFeedback = "CanEditFeedback";

            public const string CreateWorkOrderShortcut = "CreateWorkOrderShorcut";

            public const string ComponentId = "ComponentId";

            public const string ErrorList = "ErrorList";

            public const string ErrorPath = "ErrorPath";

            /// <summary>
            /// The key text is GroupErrorType, so the bare words ErrorType do not find it.
            /// </summary>
            public const string ErrorType = "GroupErrorType";

            public const string IsContractorItemWizard = "IsContractorItemWizard";

            public const string Labour = "Labour";

            public const string ListLookupViewContext = "ListLookupContext";

            public const string MakeThisMyActiveConnection = "MakeThisMyActiveConnection";

            /// <summary>
            /// The key text is ScanToStartComplete, not ScanComplete.
            /// </summary>
            public const string ScanComplete = "ScanToStartComplete";

            public const string ScanSkipReason = "ScanSkipReason";

            public const string SearchOnlineOnly = "SearchOnlineOnly";

            public const string SelectedTab = "SelectedTab";

            public const string ServerConnectionName = "ServerConnectionName";

            public const string Shortcut = "Shortcut";

            /// <summary>
            /// The key text is CanDoFeedback, the same as State.CanDoFeedback, while
            /// State.ShowAddSpares is ShowAddSpares.
            /// </summary>
            public const string ShowAddSpares = "CanDoFeedback";

            public const string SpareId = "SpareId";

            public const string Spares = "Spares";

            public const string StartupView = "StartupView";

            public const string HelpPage = "HelpPage";

            public const string HelpPageMode = "HelpPageMode";

            public const string Token = "Token";

            public const string UserName = "UserName";

            public const string UserProfileConnectionId = "UserProfileConnectionId";

            public const string UserProfileId = "UserProfileId";

            public const string WorkOrder = "WorkOrder";

            public const string WorkOrderCode = "WorkOrderCode";

            public const string WorkOrderAssetBarcode = "WorkOrderAssetBarcode";

            public const string WorkOrderId = "WorkOrderId";

            public const string WorkTaskId = "WorkTaskId";

            /// <summary>
            /// The key text is Tasks, whereas State.WorkTasks is WorkTasks, so the two members name
            /// different keys.
            /// </summary>
            public const string WorkTasks = "Tasks";

            public const string WorkTasksSelectedIndex = "WorkTasksSelectedIndex";

            public const string ListType = "ListType";

            public const string ChangeType = "ChangeType";

            public const string ActionContext = "ActionContext";

            public const string ShowWaiverDocuments = "ShowWaiverDocuments";

            public const string WorkOrderDowntimeId = "WorkOrderDowntimeId";

            public const string WorkOrderDowntime = "WorkOrderDowntime";

            /// <summary>
            /// State's nearest entry, SignOffSignatureOption, is a different key from this
            /// WorkSignOffSignatureOption.
            /// </summary>
            public const string WorkSignOffSignatureOption = "WorkSignOffSignatureOption";

            public const string TempFileId = "TempFileId";
            public const string BarcodeFromType = "BarcodeFromType";

        }

        /// <summary>
        /// Integer rule-set numbers: GenericRules 0, SignOffRules 1, CreateWorkOrderRules 2. They
        /// are declared out of numeric order, so a new set needs a number not already in use; a
        /// repeated number would make two names select the same set.
        /// </summary>
        public static class RuleSets
        {
            public const int CreateWorkOrderRules = 2;

            public const int GenericRules = 0;

            public const int SignOffRules = 1;
        }

        /// <summary>
        /// Settings keys. Section-like names (Alerts, Feedback, Images, Logging, Sync) sit beside
        /// item keys that mostly begin with the same word. Every value equals its member name
        /// except ImageSize.
        /// </summary>
        public static class Settings
        {
            public const string About = "About";

            public const string Alerts = "Alerts";

            /// <summary>
            /// AlertsOn, AlertsPlaySound, AlertsVibrate, FeedbackOn, ResizeImages, SyncOn and
            /// SyncWifiOnly share their text with read-write bool properties of IAppSettings.
            /// </summary>
            public const string AlertsOn = "AlertsOn";

            public const string AlertsOnOreo = "AlertsOnOreo";

            public const string AlertsPlaySound = "AlertsPlaySound";

            public const string AlertsVibrate = "AlertsVibrate";

            public const string EmailLogs = "EmailLogs";

            public const string Feedback = "Feedback";

            public const string FeedbackOn = "FeedbackOn";

            public const string FeedbackTransmit = "FeedbackTransmit";

            public const string RateThisApp = "RateThisApp";

            public const string Images = "Images";

            /// <summary>
            /// The key text is ImagesSize, with an s after Image that the member name lacks.
            /// </summary>
            public const string ImageSize = "ImagesSize";

            public const string Logging = "Logging";

            public const string LogLevel = "LogLevel";

            public const string PrivacyPolicy = "PrivacyPolicy";

            public const string ResizeImages = "ResizeImages";

            public const string ServerIdentity = "ServerIdentity";

            public const string ServerUrl = "ServerUrl";

            public const string ServerVersion = "ServerVersion";

            public const string Support = "Support";

            public const string Sync = "Sync";

            public const string SyncBackground = "SyncBackground";

            public const string SyncDeleteUserData = "SyncDeleteUserData";

            /// <summary>
            /// SyncDocumentsWifiOnly and SyncDocumentsWifiOnlyDisabled are two keys, so the option
            /// and its disabled flag have separate entries; IAppSettings exposes
            /// SyncDocumentsWifiOnly as read-only.
            /// </summary>
            public const string SyncDocumentsWifiOnly = "SyncDocumentsWifiOnly";

            public const string SyncDocumentsWifiOnlyDisabled = "SyncDocumentsWifiOnlyDisabled";

            /// <summary>
            /// Names a count of minutes; IAppSettings.SyncIntervalMinutes is the matching int
            /// property.
            /// </summary>
            public const string SyncIntervalMinutes = "SyncIntervalMinutes";

            public const string SyncOn = "SyncOn";

            public const string SyncResetProfile = "SyncResetProfile";

            public const string SyncWifiOnly = "SyncWifiOnly";

            public const string Version = "Version";

            public const string RecentChanges = "RecentChanges";
        }

        /// <summary>
        /// View-state keys. Every value is distinct except SelectedWorkOrderId and WorkOrderId,
        /// which share one text, so in any store keyed by these strings they name a single entry.
        /// </summary>
        public static class State
        {
            public const string ApproveAllSpinner = "ApproveAllSpinner";

            public const string AssetComponent = "AssetComponent";

            public const string AssetComponentServerId = "AssetComponentServerId";

            public const string AssetLookupOrigin = "AssetLookupOrigin";

            public const string AssetLookupResult = "AssetLookupResult";

            public const string ActivateUser = "ActivateUser";

            public const string CanDoFeedback = "CanDoFeedback";

            public const string CanEditFeedback = "CanEditFeedback";

            public const string CodedNonStockItem = "CodedNonStockItem";

            public const string CodedNonStockItemSearchPhrase = "CodedNonStockItemSearchPhrase";

            public const string CompleteAllSpinner = "CompleteAllSpinner";

            /// <summary>
            /// The key text is Step, not CurrentStep.
            /// </summary>
            public const string CurrentStep = "Step";

            public const string DetailsContextMenu = "DetailsContextMenu";

            public const string DurationTimeColor = "DurationTimeColor";

            public const string ErrorCount = "ErrorCount";

            public const string ErrorList = "ErrorList";

            public const string ErrorPath = "ErrorPath";

            public const string ErrorType = "GroupErrorType";

            public const string HelpPage = "HelpPage";

            public const string HelpPageMode = "HelpPageMode";

            public const string IsContractorItemWizard = "IsContractorItemWizard";

            public const string IsRefreshing = "IsRefreshing";

            public const string IssueAllSpinner = "IssueAllSpinner";

            public const string ItemCost = "ItemCost";

            public const string ListContextMenu = "ListContextMenu";

            public const string ListLookupViewContext = "ListLookupContext";

            public const string ListSettings = "ListSettings";

            public const string LookupAsset = "LookupAsset";

            public const string MakeThisMyActiveConnection = "MakeThisMyActiveConnection";

            public const string Model = "Model";

            public const string NavigateToView = "NavigateToView";

            public const string OnlineSearchBusy = "OnlineSearchBusy";

            /// <summary>
            /// Playback and recording flags: start, pause and stop playback, start and stop record,
            /// and save recording each have their own key.
            /// </summary>
            public const string PausePlaybackEnabled = "PausePlaybackEnabled";

            public const string PdfViewerLaunched = "PdfViewerLaunched";

            public const string QuantityRequired = "QuantityRequired";

            public const string SaveSoundRecordingEnabled = "SaveSoundRecordingEnabled";

            public const string ScanBarcode = "ScanBarcode";

            public const string ScanSkipReason = "ScanSkipReason";

            /// <summary>
            /// Separate from ScanSkipReason, so a reason and its id are held under different keys.
            /// </summary>
            public const string ScanSkipReasonId = "ScanSkipReasonId";

            /// <summary>
            /// Spelled BarCode with a capital C in both member and value, unlike ScanBarcode and
            /// WorkOrderAssetBarcode.
            /// </summary>
            public const string BarCodeInputMethod = "BarCodeInputMethod";

            public const string ScanValidateScan = "ScanValidateScan";

            public const string SearchOnlineOnly = "SearchOnlineOnly";

            public const string SearchOpen = "SearchOpen";

            public const string SearchPhrase = "SearchPhrase";

            public const string SelectedDocumentId = "SelectedDocumentId";

            public const string SelectedItem = "SelectedItem";

            public const string SelectedTab = "SelectedTab";

            public const string ShowWaiverDocuments = "ShowWaiverDocuments";

            public const string SignOffSignatureOption = "SignOffSignatureOption";

            public const string SelectedUserProfileConnectionId = "SelectedUserProfileConnectionId";

            /// <summary>
            /// The text is WorkOrderId, the same as State.WorkOrderId below, so both members
            /// address one entry; changing either value would split them.
            /// </summary>
            public const string SelectedWorkOrderId = "WorkOrderId";

            public const string ShowAddConnectionView = "ShowAddConnectionView";

            public const string ShowAddSpares = "ShowAddSpares";

            public const string ShowUserProfileView = "ShowUserProfileView";

            public const string SpareId = "SpareId";

            public const string StartPlaybackEnabled = "StartPlaybackEnabled";

            public const string StartRecordEnabled = "StartRecordEnabled";

            public const string StartupView = "StartupView";

            public const string StateRules = "StateRules";

            public const string StockItem = "StockItem";

            public const string StockItemSearchPhrase = "StockItemSearchPhrase";

            public const string StopPlaybackEnabled = "StopPlaybackEnabled";

            public const string StopRecordEnabled = "StopRecordEnabled";

            public const string Supplier = "Supplier";

            public const string SupplierSearchPhrase = "SupplierSearchPhrase";

            public const string SystemOptions = "SystemOptions";

            /// <summary>
            /// Same text as Parameters.WorkOrderDowntimeId.
            /// </summary>
            public const string WorkOrderDowntimeId = "WorkOrderDowntimeId";

            public const string UnitOfMeasurementSearchPhrase = "UnitOfMeasurementSearchPhrase";

            public const string UnitPrice = "UnitPrice";

            public const string UserProfileConnectionContextMenu = "UserProfileConnectionContextMenu";

            public const string Warehouse = "Warehouse";

            public const string WarehouseSearchPhrase = "WarehouseSearchPhrase";

            public const string WorkOrder = "WorkOrder";

            public const string WorkOrderAssetBarcode = "WorkOrderAssetBarcode";

            /// <summary>
            /// Shares its text with SelectedWorkOrderId above.
            /// </summary>
            public const string WorkOrderId = "WorkOrderId";

            public const string WorkOrderCode = "WorkOrderCode";

            public const string WorkOrderCreateSoundTempFileId = "WorkOrderCreateSoundTempFileId";

            public const string WorkTaskId = "WorkTaskId";

            public const string WorkTaskLabourFilter = "WorkTaskLabourFilter";

            public const string WorkTasks = "WorkTasks";

            public const string WorkTaskSpare = "WorkTaskSpare";

            public const string WorkTaskSpareFilter = "WorkTaskSpareFilter";

            public const string WorkTasksSelectedIndex = "WorkTasksSelectedIndex";

            public const string WorkTasksState = "WorkTasksState";

            public const string WorkOrderDowntimeFilter = "WorkOrderDowntimeFilter";
        }
    }
}

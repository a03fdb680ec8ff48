/*
 * Drives a wizard that creates a new work order offline, starting from the active user profile's
 * default type of work and staff member. It collects temporary photo and voice-note files into
 * Documents, and handles allocation to IsAllocatedToSyneDex, to the current user, or to a chosen
 * staff member. Lookups and recordings run on other screens and report back through messenger
 * events, subscribed just before navigating there. On completion it validates, saves the order,
 * records asset errors against it, and copies each temporary file into the order's documents
 * before deleting the temporary copies. The temporary folder is emptied at start so files from an
 * earlier session are not attached.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using VelnoVel.Core;
using VelnoVel.Core.Validations;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Hints;
using VelnoVel.Mobile.Core.Models;
using static VelnoVel.Mobile.Core.Mxp;
using VelnoVel.Mobile.Core.Navigation;
using VelnoVel.Mobile.Core.Notifications.Input;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.Core.Views;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Features;
using VelnoVel.Mobile.WorkManager.Hints;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.Validators;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    /// <summary>
    /// Wizard view model for the create flow. It also acts as the listener of its own
    /// BindableValidator, which calls OnValidate and OnValidateProperty.
    /// </summary>
    public class WorkOrderCreateViewModel : MxpWizardViewModel, IWorkOrderCreateViewModel, IBindableValidatorListener
    {
        /// <summary>
        /// Long-lived subscription for asset lookup results, opened in OnSubscribeEvents and
        /// disposed in OnUnsubscribeEvents.
        /// </summary>
        private MvxSubscriptionToken _assetLookupCompleted;
        private bool _canAssignToMe;
        private int _deviceAssetCount;
        private ObservableCollection<WorkOrderCreateDocumentItemViewModel> _documents;
        private readonly IFileRepository _fileRepository;
        private bool _isAllocatedToMe;
        private bool _isAllocatedToSyneDex;
        private bool _isAllocatedToUser;
        private bool _isAssignStaffMemberVisible;
        private readonly IOfflineStore _offlineStore;
        private MvxSubscriptionToken _staffMemberLookupToken;
        private SystemOptions _systemOptions;
        /// <summary>
        /// Seed for TempFileId: the first read yields 100, the next 101, and so on.
        /// </summary>
        private int _tempFileId = 100;
        /// <summary>
        /// Long-lived subscription for documents created elsewhere from content, handled by
        /// OnTakePhotoCompleted.
        /// </summary>
        private MvxSubscriptionToken _takePhotoCompleted;
        private MvxSubscriptionToken _typeOfWorkLookupToken;
        private bool _visibleAssetBarcode;
        private bool _visibleAssetDefault = true;
        private bool _visibleAssetSearch;
        private bool _visibleAssetText;
        private WorkOrder _workOrder;
        private string _workOrderAssignMessage;
        private string _workOrderAssignToUserMessage;
        /// <summary>
        /// One-shot subscription opened by VoiceNoteAsync and disposed by its own handler.
        /// </summary>
        private MvxSubscriptionToken _workOrderSoundRecordingUpdated;

        public WorkOrderCreateViewModel(IOfflineStore offlineStore,
            IDocumentLauncher documentLauncher,
            IFileRepository fileRepository,
            IAppPermissions appPermissions)
            : base(new WorkOrderCreateWizardStepsRegistry())
        {
            // Only the offline store is checked. The other dependencies are stored as given.
            Check.ArgumentNotNull(offlineStore);
            _offlineStore = offlineStore;
            DocumentLauncher = documentLauncher;
            _fileRepository = fileRepository;
            // Registers the rules that BindableValidator applies to the work order. DoValidate and
            // SaveOtherValidationErrorsIfAny read the resulting Errors keys.
            ValidationMap.Add<WorkOrderCreateValidator>();
            AllocateCommand = new MvxCommand<bool?>(AllocateWorkOrder);
            ShowErrorsCommand = new MvxAsyncCommand(ShowErrorsAsync);
            ViewTypeOfWorkCommand = new MvxCommand(ViewTypeOfWork);
            ViewStaffMemberCommand = new MvxCommand(ViewStaffMember);
            TakePhotoCommand = new MvxAsyncCommand(TakePhotoAsync);
            AttachPhotoCommand = new MvxAsyncCommand(PickPhoto);
            AttachVoiceNoteCommand = new MvxAsyncCommand(VoiceNoteAsync);
            ViewDocumentCommand = new MvxAsyncCommand<WorkOrderCreateDocumentItemViewModel>(ViewDocumentAsync);
            DeleteDocumentCommand = new MvxAsyncCommand<WorkOrderCreateDocumentItemViewModel>(DeleteDocumentAsync);
            DeleteAllTempDocumentsCommand = new MvxAsyncCommand(DeleteAllTempDocumentsAsync);
            AppPermissions = appPermissions;
        }

        /// <summary>
        /// Sets the same fixed ProjectId for whole-object validation as OnValidateProperty does for
        /// single properties, so both paths validate under one project id.
        /// </summary>
        public void OnValidate(ValidationContext context)
        {
            context.ProjectId = 2;
        }

        public void OnValidateProperty(ValidationContext context)
        {
            context.ProjectId = 2;
        }

        public override async Task StartAsync()
        {
            // The base start runs first, then the new work order is built from the active
            // profile's defaults.
            await base.StartAsync();

            // Assigning through the property creates a fresh BindableValidator bound to this
            // order.
            WorkOrder = new WorkOrder
            {
                MobileStatus = MobileStatus.NotStarted,
                IsMine = true,
                TypeOfWorkServerId = UserProfileConnection.WorkOrderTypeOfWorkId,
                TypeOfWorkCode = UserProfileConnection.WorkOrderTypeOfWorkCode,
                TypeOfWorkDescription = UserProfileConnection.WorkOrderTypeOfWorkDescription,
                ServerStaffId = UserProfileConnection.StaffMemberId,
                StaffCode = UserProfileConnection.StaffMemberCode
            };

            // Clears leftover temporary files and resets Documents. If the delete fails, an alert
            // is shown and startup still continues.
            await DeleteAllTempDocumentsCommand.ExecuteAsync();

            // SystemOptions may end up null when the fetch fails. UpdateStateRules tolerates that.
            SystemOptions = await FetchSystemOptions(CurrentUserProfileConnectionId);
        }

        #region ViewModel CanXxx

        public IMvxAsyncCommand ShowErrorsCommand { get; }

        #endregion ViewModel CanXxx

        #region ViewModel Properties

        public string Title => AppResources.PageWorkOrderCreate;

        /// <summary>
        /// Step navigation is never blocked here. Validation is deferred to CompleteWizardAsync.
        /// </summary>
        public bool CanStepNext()
        {
            return true;
        }

        public bool CanStepPrevious()
        {
            return true;
        }

        public IMvxCommand<bool?> AllocateCommand { get; set; }

        public IMvxAsyncCommand AttachPhotoCommand { get; set; }

        public IMvxAsyncCommand AttachVoiceNoteCommand { get; }

        public bool CanAssignToMe
        {
            get => _canAssignToMe;
            set => SetProperty(ref _canAssignToMe, value);
        }

        public IMvxAsyncCommand DeleteAllTempDocumentsCommand { get; set; }
        public IMvxAsyncCommand<WorkOrderCreateDocumentItemViewModel> DeleteDocumentCommand { get; set; }

        /// <summary>
        /// Created on first read through the setter, so bindings receive a change notification and
        /// the getter never returns null.
        /// </summary>
        public ObservableCollection<WorkOrderCreateDocumentItemViewModel> Documents
        {
            get
            {
                if (_documents == null)
                {
                    Documents = new ObservableCollection<WorkOrderCreateDocumentItemViewModel>();
                }
                return _documents;
            }
            set => SetProperty(ref _documents, value);
        }

        public bool IsAllocatedToSyneDex
        {
            get => _isAllocatedToSyneDex;
            set => SetProperty(ref _isAllocatedToSyneDex, value);
        }

        public bool IsAllocatedToUser
        {
            get => _isAllocatedToUser;
            set => SetProperty(ref _isAllocatedToUser, value);
        }

        public IMvxAsyncCommand TakePhotoCommand { get; set; }
        public IMvxAsyncCommand<WorkOrderCreateDocumentItemViewModel> ViewDocumentCommand { get; set; }

        public IMvxCommand ViewTypeOfWorkCommand { get; }

        public string WorkOrderAssignMessage
        {
            get => _workOrderAssignMessage;
            set => SetProperty(ref _workOrderAssignMessage, value);
        }

        #endregion ViewModel Properties

        public override string WizardTitle => Title;

        #region New

        public IAppPermissions AppPermissions { get; }

        public bool CanAddWorkOrderTypeOfWork => FeatureExtensions.CanAddWorkOrderTypeOfWork(Mxp.App.Features);
        public bool CanAssignStaffMember => FeatureExtensions.CanUploadServerTemporaryDocuments(Mxp.App.Features);

        /// <summary>
        /// Assumes the active connection has an Id. Reading Value on a null Id throws.
        /// </summary>
        private int CurrentUserProfileConnectionId => Mxp.App.State().ActiveUserProfileConnection.Id.Value;

        public int DeviceAssetCount
        {
            get => _deviceAssetCount;
            set => SetProperty(ref _deviceAssetCount, value);
        }

        private IDocumentLauncher DocumentLauncher { get; }

        public bool IsAllocatedToMe
        {
            get => _isAllocatedToMe;
            set => SetProperty(ref _isAllocatedToMe, value);
        }

        public bool IsAssignStaffMemberVisible
        {
            get => _isAssignStaffMemberVisible;
            set => SetProperty(ref _isAssignStaffMemberVisible, value);
        }

        public SystemOptions SystemOptions
        {
            get => _systemOptions;
            set => SetProperty(ref _systemOptions, value);
        }

        /// <summary>
        /// Each read consumes a number, so callers read it once per file. For example, two photos
        /// taken in a row get ids 100 and 101.
        /// </summary>
        public int TempFileId => _tempFileId++;

        public IMvxCommand ViewStaffMemberCommand { get; }

        public bool VisibleAssetBarcode
        {
            get => _visibleAssetBarcode;
            set => SetProperty(ref _visibleAssetBarcode, value);
        }

        public bool VisibleAssetDefault
        {
            get => _visibleAssetDefault;
            set => SetProperty(ref _visibleAssetDefault, value);
        }

        public bool VisibleAssetSearch
        {
            get => _visibleAssetSearch;
            set => SetProperty(ref _visibleAssetSearch, value);
        }

        public bool VisibleAssetText
        {
            get => _visibleAssetText;
            set => SetProperty(ref _visibleAssetText, value);
        }

        public WorkOrder WorkOrder
        {
            get => _workOrder;
            // The validator is rebuilt only when the reference actually changes. Setting null
            // drops it, and DoValidate then refuses to complete.
            set
            {
                if (SetProperty(ref _workOrder, value))
                {
                    if (_workOrder != null)
                    {
                        Validator = new BindableValidator(_workOrder, new TranslateErrorOptions(AppResources.ResourceManager));
                        Validator.Listener = this;
                    }
                    else
                    {
                        Validator = null;
                    }
                }
            }
        }

        public string WorkOrderAssignToUserMessage
        {
            get => _workOrderAssignToUserMessage;
            set => SetProperty(ref _workOrderAssignToUserMessage, value);
        }

        private UserProfileConnection UserProfileConnection => Mxp.App.State().ActiveUserProfileConnection;

        /// <summary>
        /// A toast appears only for a positive count, formatted with the current UI culture. Zero
        /// errors are silent.
        /// </summary>
        public override async void WizardStepErrorsOccured(int errorCount)
        {
            if (errorCount > 0)
            {
                await ShowToastAsync(string.Format(
                    CultureInfo.CurrentUICulture,
                    AppResources.WizardStepErrorsOccured,
                    errorCount));
            }
        }

        /// <summary>
        /// Picks an existing photo into the temporary folder under a new TempFileId. The helper is
        /// resolved with the current work order as a parameter.
        /// </summary>
        public async Task PickPhoto()
        {
            var results = new Notification();
            var takePhotoParam = new Dictionary<string, object>
            {
                {"workOrder", WorkOrder}
            };
            TemporaryFileInfo tempFileInfo =
                await IoC.Resolve<IWorkOrderAttachmentsHelper>(takePhotoParam).PickTemporaryPhotoAsync(
                    UserProfileConnection.Id.Value,
                    TempFileId,
                    results);

            // Errors from the helper are shown as one alert. A valid result with no file, such as
            // a cancelled pick, adds nothing.
            if (results.IsValid())
            {
                if (tempFileInfo != null)
                {
                    var vm = new WorkOrderCreateDocumentItemViewModel(this, tempFileInfo);
                    Documents.Add(vm);
                }
            }
            else
            {
                await ShowAlertAsync(results.ToString());
            }
        }

        /// <summary>
        /// Takes a photo without attaching it to the work order, lets the user rename it, and then
        /// saves it to the temporary folder.
        /// </summary>
        public async Task TakePhotoAsync()
        {
            var results = new Notification();
            var takePhotoParam = new Dictionary<string, object>
            {
                {"workOrder", WorkOrder}
            };
            IWorkOrderAttachmentsHelper attach = IoC.Resolve<IWorkOrderAttachmentsHelper>(takePhotoParam);
            // The proposed name is the order code, an underscore and a local timestamp. A null
            // Code concatenates as empty, giving a name starting with "_".
            string fileName = WorkOrder.Code + "_" + SystemTime.LocalNow().ToString("yyyyMMddhhmmss") + ".jpg";
            Plugin.Media.Abstractions.MediaFile mediaFile = await attach.TakePhotoAsync(UserProfileConnection.Id.Value, results, attachToWorkOrder: false);

            // The prompt runs after the capture, so the user names the photo they just took.
            fileName = await PromptForFileName(fileName);

            // Errors from both the capture and the save accumulate in the same notification, which
            // is checked only once, below.
            TemporaryFileInfo tempFileInfo =
                await attach.SavePhotoAsync(UserProfileConnection.Id.Value, fileName, TempFileId, mediaFile, results);

            if (results.IsValid())
            {
                if (tempFileInfo != null)
                {
                    var vm = new WorkOrderCreateDocumentItemViewModel(this, tempFileInfo);
                    Documents.Add(vm);
                }
            }
            else
            {
                await ShowAlertAsync(results.ToString());
            }
        }

        /// <summary>
        /// The assign-staff option shows only when the feature allows it and the system option is
        /// exactly true. A null SystemOptions hides it.
        /// </summary>
        public void UpdateStateRules()
        {
            IsAssignStaffMemberVisible = CanAssignStaffMember && SystemOptions?.WorkOrderAssignStaffMember == true;
        }

        public async Task VoiceNoteAsync()
        {
            // Nothing is subscribed or opened when microphone use is refused.
            if (!(await AppPermissions.AllowUseMicrophoneAsync()))
                return;

            // The subscription is made before navigating so the recorder's result event is caught.
            // The handler disposes it after one event.
            _workOrderSoundRecordingUpdated =
                Messenger.SubscribeOnMainThread<WorkOrderCreateSoundRecordEvent>(
                    OnSoundRecordingUpdated);
            Mxp.App.NavigationService().ShowRecordSound(WorkOrder, TempFileId);
        }

        #endregion New

        #region Close method

        /// <summary>
        /// Closing goes back to the page registered as "WorkOrderCreate".
        /// </summary>
        protected override NavigationRequest OnClose()
        {
            return new GoBackNavigationRequest("WorkOrderCreate");
        }

        #endregion Close method

        #region Step override methods

        protected override async Task OnCompleteWizardAsync()
        {
            await CompleteWizardAsync();
        }

        /// <summary>
        /// Runs on every step change. It swaps the presentation for the new step and refreshes the
        /// assign-staff visibility before the done-step rules.
        /// </summary>
        protected override async void OnCurrentStepIndexChanged()
        {
            ChangePresentation(new WorkOrderCreateWizardStepHint(this, CurrentStepIndex));
            UpdateStateRules();

            // The done step is where the work order is allocated. Its defaults are applied only
            // while the user has not yet chosen SyneDex or a staff member, so going back and forth
            // keeps an explicit choice.
            if (CurrentStepIndex == WorkOrderCreateWizardStepsRegistry.StepDone)
            {
                if (CanAddWorkOrderTypeOfWork)
                {
                    // Re-evaluated on each arrival at the done step, so a type of work changed on
                    // an earlier step is taken into account.
                    CanAssignToMe = await CanAssignToMeAsync(WorkOrder);

                    if (!IsAllocatedToSyneDex && !IsAllocatedToUser)
                    {
                        // When the type of work's user-defined state is not among the applicable
                        // statuses, the order defaults to SyneDex rather than to the current user.
                        IsAllocatedToSyneDex = !CanAssignToMe;
                        IsAllocatedToMe = CanAssignToMe;
                        WorkOrder.IsMine = IsAllocatedToMe;
                    }

                    // When the current user can be assigned, the standard allocation text is
                    // shown. Otherwise the text warns that the order will leave the device, naming
                    // its type of work.
                    WorkOrderAssignMessage = CanAssignToMe
                        ? AppResources.AllocateToSyneDexDescription
                        : string.Format(CultureInfo.CurrentUICulture,
                            AppResources.UnassignedWorkOrderWillBeRemovedFromDevice, WorkOrder.TypeOfWorkDescription);
                }
                else
                {
                    // With the type-of-work feature off, the current user can always be assigned,
                    // and no default allocation is applied here.
                    CanAssignToMe = true;
                    WorkOrderAssignMessage = AppResources.AllocateToSyneDexDescription;
                }

                // A staff-member choice keeps its own message, set by
                // OnStaffMemberLookupCompleted. Otherwise the generic text is restored.
                if (!IsAllocatedToUser)
                {
                    WorkOrderAssignToUserMessage = string.Format(CultureInfo.InvariantCulture,
                        AppResources.AssignToUserDescription);
                }

                // Assigned to SyneDex, or to a staff member other than the current user, means the
                // order cannot stay marked as mine.
                if (IsAllocatedToSyneDex || (IsAllocatedToUser && WorkOrder.ServerStaffId != UserProfileConnection.StaffMemberId))
                {
                    WorkOrder.IsMine = false;
                }
            }

            // The work required step keeps the keyboard open. Every other step hides it.
            if (CurrentStepIndex != WorkOrderCreateWizardStepsRegistry.StepWorkRequired)
                ChangePresentation(new HideKeyboardHint(this));
        }

        #endregion Step override methods

        #region Subscribe events and event handlers

        #region Event subscriptions

        /// <summary>
        /// The base subscriptions come first. Both tokens live until OnUnsubscribeEvents.
        /// </summary>
        protected override void OnSubscribeEvents()
        {
            base.OnSubscribeEvents();
            _assetLookupCompleted = Messenger.SubscribeOnMainThread<AssetLookupCompletedEvent>(OnWorkOrdersUpdated);
            _takePhotoCompleted =
                Messenger.SubscribeOnMainThread<CreateDocumentFromContentFromWorkOrderCreateEvent>(OnTakePhotoCompleted);
        }

        /// <summary>
        /// Assumes OnSubscribeEvents ran first, since both tokens are disposed without a null
        /// check.
        /// </summary>
        protected override void OnUnsubscribeEvents()
        {
            base.OnUnsubscribeEvents();
            _assetLookupCompleted.Dispose();
            _takePhotoCompleted.Dispose();
        }

        #endregion Event subscriptions

        #region Event handlers

        /// <summary>
        /// A null argument is treated as false, which allocates the order to the current user and
        /// sets ServerStaffId to their staff id. True allocates it to SyneDex and clears
        /// ServerStaffId.
        /// </summary>
        private void AllocateWorkOrder(bool? allocateToSyneDex)
        {
            // All three flags are cleared first. Afterwards IsAllocatedToUser is false and exactly
            // one of IsAllocatedToSyneDex and IsAllocatedToMe is true.
            IsAllocatedToUser = false;
            IsAllocatedToMe = false;
            IsAllocatedToSyneDex = allocateToSyneDex ?? false;
            WorkOrder.IsMine = !IsAllocatedToSyneDex;
            IsAllocatedToMe = !IsAllocatedToSyneDex;
            WorkOrder.ServerStaffId = WorkOrder.IsMine ? UserProfileConnection.StaffMemberId : null;
            // Any staff-member text left by an earlier lookup is replaced with the generic
            // description.
            WorkOrderAssignToUserMessage = AppResources.AssignToUserDescription;
        }

        /// <summary>
        /// Returns false when there is no type of work. It returns true whenever the restriction
        /// cannot be checked: the fetch fails, no applicable statuses exist, or the type of work is
        /// not found.
        /// </summary>
        private async Task<bool> CanAssignToMeAsync(WorkOrder workOrder)
        {
            if (workOrder?.TypeOfWorkServerId == null)
                return false;

            var results = new Notification();
            // One notification collects both fetches. An error from this first fetch stops the
            // second lookup.
            var applicableWorkOrderStatuses = await _offlineStore.Settings
                .FetchSystemOptionsApplicableWorkOrderStatusesAsync(UserProfileConnection.Id.Value, results);

            if (results.IsValid() && applicableWorkOrderStatuses != null && applicableWorkOrderStatuses.Count > 0)
            {
                LookupTypeOfWork typeOfWork = await _offlineStore.TypesOfWork.FetchLookupTypeOfWorkAsync(
                    UserProfileConnection.Id.Value,
                    workOrder.TypeOfWorkServerId.Value,
                    results);

                if (results.IsValid() && typeOfWork != null)
                {
                    // True only if some applicable status matches the type of work's user-defined
                    // state. For example, statuses 5 and 7 with state 7 give true, while state 9
                    // gives false.
                    return applicableWorkOrderStatuses.Any(x =>
                        x.WorkOrderStatusServerId == typeOfWork.UserDefinedStateServerId);
                }
            }

            return true;
        }

        /// <summary>
        /// Runs when the wizard finishes. Nothing is saved unless DoValidate passes.
        /// </summary>
        private async Task CompleteWizardAsync()
        {
            bool v = await DoValidate();

            if (v)
            {
                WorkOrder.UserProfileConnectionId = UserProfileConnection.Id.Value;
                // The code is stored upper-case. A null code stays null.
                WorkOrder.Code = WorkOrder.Code?.ToUpper();
                Notification results = await _offlineStore.WorkOrders.SaveOfflineWorkOrderAsync(
                    UserProfileConnection.Id.Value, WorkOrder);

                if (results.IsValid())
                {
                    await Insights.Track("AddWorkOrderWizardCompleted");

                    // Needs the Id assigned by the save above, so it must run after a successful
                    // save.
                    await SaveOtherValidationErrorsIfAny(WorkOrder.Id.Value); // Must save as error - asset not exist

                    // Receives the save's notification, so the document copies run only while it
                    // stays valid.
                    await SaveWorkOrderDocuments(results);

                    ShowToastAsync(AppResources.LabelWorkOrderCreated);
                    Close();
                    // Cleared after Close so no further validation runs on the saved order.
                    Validator = null; // don't perform validation anymore (as it no longer has errors within it that's needed)
                }
                else
                {
                    await ShowAlertAsync(results.ToString());
                }
            }
        }

        /// <summary>
        /// Deletes every file in this connection's temporary folder. On failure it logs, alerts,
        /// returns false and leaves Documents unchanged. On success it empties Documents to match
        /// the folder.
        /// </summary>
        private async Task<bool> DeleteAllTempDocumentsAsync()
        {
            var results = new Notification();

            results.AddRange((await _fileRepository.DeleteAllFilesInTempFolderAsync(
                UserProfileConnection.Id.Value)));

            if (!results.IsValid())
            {
                Logger.Error("Work Order Create Wizard: Delete All Temp Docs ERROR:", results);
                await ShowAlertAsync(results.ToString());
                return false;
            }
            Documents.Clear();
            return true;
        }

        /// <summary>
        /// Deletes one temporary file after the user confirms. Cancelling does nothing.
        /// </summary>
        private async Task DeleteDocumentAsync(WorkOrderCreateDocumentItemViewModel item)
        {
            TemporaryFileInfo fileInfo = item.Document;

            var results = new Notification();

            if (await ShowConfirmationAsync(
                    AppResources.ConfirmationDeletePhoto,
                    AppResources.ButtonDelete,
                    ConfirmationButton.OkCancel) == ConfirmationButtonResult.Ok
            )
            {
                results.AddRange(await _fileRepository.DeleteTempPhotoAsync(
                    UserProfileConnection.Id.Value,
                    FileLocation.Temp,
                    fileInfo.FileNameAndExtension));
                if (!results.IsValid())
                {
                    await ShowAlertAsync(results.ToString());
                }
                else
                {
                    // The item is removed only after its file was deleted, so the list and the
                    // folder stay in step.
                    Documents.Remove(item);
                }
            }
        }

        /// <summary>
        /// Fails with a generic alert when there is no validator or work order. Otherwise only a
        /// WorkRequired error blocks completion, and other errors, such as asset ones, let the save
        /// go ahead.
        /// </summary>
        private async Task<bool> DoValidate()
        {
            var result = true;
            if (Validator?.Errors == null || WorkOrder == null)
            {
                var message = AppResources.WorkOrderCouldNotBeCreated;
                await ShowAlertAsync(message);
                result = false;
            }
            else
            {
                Validator.Validate();
                if (Validator.Errors.ContainsKey("WorkRequired"))
                {
                    string message = AppResources.WorkOrderCreateEnterWorkRequired;
                    await ShowAlertAsync(message);
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// On failure the error is shown, but the fetched value, possibly null, is still returned.
        /// </summary>
        private async Task<SystemOptions> FetchSystemOptions(int userProfileConnectionId)
        {
            var fetchResults = new Notification();
            SystemOptions systemOptions =
                await _offlineStore.Settings.FetchSystemOptionsAsync(userProfileConnectionId, fetchResults);

            if (!fetchResults.IsValid())
            {
                await ShowAlertAsync("SystemOptions fetch error:" + fetchResults);
            }
            return systemOptions;
        }

        private void OnSoundRecordingUpdated(WorkOrderCreateSoundRecordEvent @event)
        {
            // Disposed before anything else, so one recording adds at most one document. A null
            // file, such as no recording, adds nothing.
            _workOrderSoundRecordingUpdated.Dispose();

            TemporaryFileInfo fileInfo = @event.Args.TemporaryFileInfo;
            if (fileInfo != null)
            {
                var vm = new WorkOrderCreateDocumentItemViewModel(this, fileInfo);
                Documents.Add(vm);
            }
        }

        /// <summary>
        /// Fills the staff fields from the selected staff member and clears the local StaffId.
        /// </summary>
        private void OnStaffMemberLookupCompleted(StaffMemberLookupCompletedEvent @event)
        {
            // The subscription is one-shot, from ViewStaffMember.
            _staffMemberLookupToken.Dispose();

            if (@event.Args.Item != null)
            {
                WorkOrder.StaffId = null;
                WorkOrder.ServerStaffId = @event.Args.Item.ServerId;
                WorkOrder.StaffCode = @event.Args.Item.Code;
                WorkOrder.StaffFirstName = @event.Args.Item.FirstName;
                WorkOrder.StaffLastName = @event.Args.Item.LastName;
                // The order counts as mine only when the chosen staff member is the current user.
                WorkOrder.IsMine = UserProfileConnection.StaffMemberId == WorkOrder.ServerStaffId;
                // The assign message names the chosen staff member through
                // WorkOrder.StaffDescription.
                WorkOrderAssignToUserMessage = string.Format(CultureInfo.InvariantCulture,
                    AppResources.AssignToUserStaffMember, WorkOrder.StaffDescription);
            }
            else
            {
                ShowToastAsync(AppResources.MessageNoTypeOfWorkSelected);
            }
        }

        /// <summary>
        /// Adds each document reported by the event for as long as the view model is subscribed.
        /// </summary>
        private void OnTakePhotoCompleted(CreateDocumentFromContentFromWorkOrderCreateEvent @event)
        {
            TemporaryFileInfo tempFileInfo = @event.Args.Document;
            var vm = new WorkOrderCreateDocumentItemViewModel(this, tempFileInfo);
            Documents.Add(vm);
        }

        /// <summary>
        /// Replaces the type of work with the lookup's choice and clears the local TypeOfWorkId.
        /// The new ServerId is what CanAssignToMeAsync reads at the done step.
        /// </summary>
        private void OnTypeOfWorkLookupCompleted(TypeOfWorkLookupCompletedEvent @event)
        {
            // The subscription is one-shot, from ViewTypeOfWork.
            _typeOfWorkLookupToken.Dispose();

            if (@event.Args.Item != null)
            {
                this.WorkOrder.TypeOfWorkId = null;
                this.WorkOrder.TypeOfWorkServerId = @event.Args.Item.ServerId;
                this.WorkOrder.TypeOfWorkCode = @event.Args.Item.Code;
                this.WorkOrder.TypeOfWorkDescription = @event.Args.Item.Description;
            }
            else
            {
                ShowToastAsync(AppResources.MessageNoTypeOfWorkSelected);
            }
        }

        /// <summary>
        /// Copies the chosen asset onto the order. A null asset clears every asset field.
        /// </summary>
        private void OnWorkOrdersUpdated(AssetLookupCompletedEvent @event)
        {
            Asset asset = @event.Args.Item;
            WorkOrder.ServerAssetId = asset?.ServerId;
            WorkOrder.AssetCode = asset?.Code;
            WorkOrder.AssetDescription = asset?.Description;
            WorkOrder.AssetSerialNumber = asset?.SerialNumber;
            WorkOrder.AssetBarcode = asset?.Barcode;
            WorkOrder.AssetLookupFreeText = asset?.FreeText;

            // The wizard advances only when an identifying value arrives: a server id, serial
            // number, barcode or free text. A code or description alone leaves the user on the
            // step.
            if (asset?.ServerId != null || asset?.SerialNumber != null || asset?.Barcode != null ||
                asset?.FreeText != null)
            {
                StepNextCommand.Execute(null);
            }
        }

        #endregion Event handlers

        #endregion Subscribe events and event handlers

        #region Private helper methods

        /// <summary>
        /// Returns the user's name passed through FileNameExtension with ".JPG". On cancel or blank
        /// input it returns the proposed name unchanged.
        /// </summary>
        private async Task<string> PromptForFileName(string fileName)
        {
            string resultFilename = string.Empty;
            var prompt = new InputPrompt(AppResources.LabelSaveAs, string.Empty)
            {
                InitialText = fileName
            };

            InputPrompt response = await this.ShowInputPromptAsync(prompt);
            if (response.Confirmed && !string.IsNullOrWhiteSpace(response.Text))
                resultFilename = WorkOrderAttachmentsHelper.FileNameExtension(response.Text, ".JPG");
            else
                resultFilename = fileName;

            return resultFilename;
        }

        /// <summary>
        /// Records a missing asset as a validation error on the saved order. Missing work required
        /// was already handled by DoValidate.
        /// </summary>
        private async Task SaveOtherValidationErrorsIfAny(int workOrderId)
        {
            var results = new Notification();

            // null checks I've done, to get around crash occurring...
            // Pull out errors not pertaining to valid asset 
            if (WorkOrder == null || Validator?.Errors == null || _offlineStore?.Errors == null)
                return;

            // The error path is keyed by the connection and the newly saved work order id.
            IErrorPath path = ErrorPathBuilder.ForWorkOrder(WorkOrder.UserProfileConnectionId, workOrderId);
            // Any one of the three asset keys is enough. A single AssetNotSpecified error is saved
            // for all of them.
            if (Validator.Errors.ContainsKey("ServerAssetId") || Validator.Errors.ContainsKey("AssetBarcode") ||
                Validator.Errors.ContainsKey("AssetLookupFreeText"))
            {
                string message = AppResources.AssetNotSpecified;
                results.AddRange(await
                    _offlineStore.Errors.SaveErrorAsync(path, ErrorType.Validation, message));
                if (!results.IsValid())
                {
                    await ShowAlertAsync(results.ToString());
                }
            }
        }

        /// <summary>
        /// Works in two passes over the list: first it copies every temporary file into the order's
        /// documents, then it deletes the temporary files. One notification is shared throughout
        /// and returned.
        /// </summary>
        private async Task<Notification> SaveWorkOrderDocuments(Notification notification)
        {
            foreach (WorkOrderCreateDocumentItemViewModel item in _documents)
            {
                // Once an error is recorded, each remaining item is skipped and shows the alert
                // again.
                if (notification.IsValid())
                {
                    // The content and its read stream are disposed at the end of each item.
                    using (DocumentContent docContent =
                        await _fileRepository.OpenTempPhotoFileAsync(
                            UserProfileConnection.Id.Value, FileLocation.Temp,
                            item.Document.FileNameAndExtension, notification))
                    {
                        using (Stream str = await docContent.OpenAsync(FileAccess.Read))
                        {
                            await _offlineStore.Documents.CreateWorkOrderDocumentAsync(WorkOrder,
                                item.Document.FileNameAndExtension, str, notification,
                                false);
                        }
                    }
                }
                else
                {
                    await ShowAlertAsync(notification.ToString());
                }
            }

            // The deletion pass runs only while no copy has failed, so a failed copy leaves the
            // temporary files on disk.
            foreach (WorkOrderCreateDocumentItemViewModel documentItem in _documents)
            {
                if (notification.IsValid())
                {
                    notification.AddRange(await _fileRepository.DeleteTempPhotoAsync(
                        UserProfileConnection.Id.Value,
                        FileLocation.Temp,
                        documentItem.Document.FileNameAndExtension));
                }
                else
                {
                    await ShowAlertAsync(notification.ToString());
                }
            }

            return notification;
        }

        /// <summary>
        /// Shows the validator's "AllErrors" entry in an alert.
        /// </summary>
        private async Task ShowErrorsAsync()
        {
            await ShowErrorsAlertAsync(Validator["AllErrors"]);
        }

        /// <summary>
        /// Opens the temporary file in a viewer and shows any failure as an alert.
        /// </summary>
        private async Task ViewDocumentAsync(WorkOrderCreateDocumentItemViewModel itemViewModel)
        {
            Notification response = await DocumentLauncher.ViewTempFileAsync(itemViewModel.Document);

            if (!response.IsValid())
            {
                await ShowAlertAsync(response.ToString());
            }
        }

        private void ViewStaffMember()
        {
            // Allocation switches to a staff member before the lookup opens. IsMine stays false
            // until OnStaffMemberLookupCompleted compares the chosen staff with the current user.
            IsAllocatedToUser = true;
            IsAllocatedToSyneDex = !IsAllocatedToUser;
            IsAllocatedToMe = !IsAllocatedToUser;
            WorkOrder.IsMine = !IsAllocatedToUser;
            // Subscribing before navigation ensures the lookup's result is received.
            _staffMemberLookupToken = Messenger.SubscribeOnMainThread<StaffMemberLookupCompletedEvent>(
                OnStaffMemberLookupCompleted);
            Mxp.App.NavigationService().ShowStaffMemberLookup();
        }

        /// <summary>
        /// Subscribes to the lookup result before opening the type-of-work lookup. The handler
        /// disposes the token after one event.
        /// </summary>
        private void ViewTypeOfWork()
        {
            _typeOfWorkLookupToken = Messenger.SubscribeOnMainThread<TypeOfWorkLookupCompletedEvent>(
                OnTypeOfWorkLookupCompleted);
            Mxp.App.NavigationService().ShowTypeOfWorkLookup();
        }

        #endregion Private helper methods
    }
}

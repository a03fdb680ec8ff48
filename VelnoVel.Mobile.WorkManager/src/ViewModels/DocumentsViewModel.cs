/*
 * Shows a work order's documents as a filtered, grouped list and runs the actions on them: copy,
 * delete, rename, lock, email, view, edit, download and error review. The unfiltered records live
 * in `_originalDocuments`. `FilterAndSortDocuments` rebuilds the bound `Documents` collection from
 * them. Any add or remove on `Documents` is copied back into `_originalDocuments` and triggers a
 * rebuild, so the two stay in step. `StartAsync` must load `WorkOrder` before
 * `RefreshDocumentsAsync`, because the refresh does nothing without a work order id. Messenger
 * events for downloads, work order changes, document changes and error changes re-enter the same
 * refresh, rebuild and state-rule paths on the main thread.
 */
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using VelnoVel.Core;
using VelnoVel.Core.Validations;
using VelnoVel.Mobile.Core.Hints;
using static VelnoVel.Mobile.Core.Mxp;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Navigation;
using VelnoVel.Mobile.Core.Notifications.Alerts;
using VelnoVel.Mobile.Core.Notifications.Input;
using VelnoVel.Mobile.Core.Platform;
using VelnoVel.Mobile.Core.Resources;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.Core.Views;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Hints;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Plugins;
using VelnoVel.Mobile.WorkManager.Repositories;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.Sync;
using VelnoVel.Mobile.WorkManager.Tasks;
using Plugin.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using VelnoVel.Mobile.Plugins.Pdf;
using VelnoVel.Mobile.Plugins.Network;
using VelnoVel.Mobile.Core.Device;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public class DocumentsViewModel : MxpListViewModel, IDocumentsViewModel, IListViewModelErrorBar
    {
        private WorkOrderDocumentsContextMenu _contextMenu;
        private ObservableCollection<DocumentItemViewModel> _documents;
        private MvxSubscriptionToken _downloadStatusUpdateToken;
        private IMvxCommand _filterListByErrorsCommand;
        private bool _hasErrors;
        private bool _hasListErrors;
        private bool _isRefreshing;
        private bool _listFilteredByErrors;
        /// <summary>
        /// Unfiltered document records for the work order, and the source for every rebuild of
        /// `Documents`. It is replaced wholesale on refresh and edited item by item through
        /// `Documents_CollectionChanged`.
        /// </summary>
        private List<WorkOrderDocument> _originalDocuments = new List<WorkOrderDocument>();
        private IMvxAsyncCommand _showErrorsCommand;
        private DocumentsStateRules _stateRules;
        /// <summary>
        /// Read-only because it comes from the constructor. `StartSync` uses it to skip starting a
        /// sync while one is already running.
        /// </summary>
        private readonly ISyncMonitor _syncMonitor;
        private WorkOrder _workOrder;
        private MvxSubscriptionToken _workOrderDocumentsUpdated;
        private MvxSubscriptionToken _workOrderErrorsUpdated;
        private MvxSubscriptionToken _workOrdersUpdatedToken;

        public DocumentsViewModel(IOfflineStore offlineStore, IDocumentDownloadManager downloadManager,
            IDocumentLauncher documentLauncher, ISyncMonitor syncMonitor)
        {
            OfflineStore = offlineStore;
            DownloadManager = downloadManager;
            DocumentLauncher = documentLauncher;
            _syncMonitor = syncMonitor;
            StateRules = new DocumentsStateRules();

            ValidationMap.Add<WorkOrderDocument>();

            SelectDocumentCommand = new MvxAsyncCommand<DocumentItemViewModel>(SelectDocumentAsync);
            CopyDocumentCommand = new MvxAsyncCommand(CopyDocumentAsync);
            DeleteDocumentCommand = new MvxAsyncCommand(DeleteDocumentAsync);
            RenameDocumentCommand = new MvxAsyncCommand(RenameDocumentAsync);
            LockDocumentCommand = new MvxAsyncCommand(LockDocumentAsync);
            HideContextMenuCommand = new MvxCommand(HideContextMenu);
            ViewDocumentCommand = new MvxAsyncCommand<DocumentItemViewModel>(ViewDocumentAsync);
            EditDocumentCommand = new MvxAsyncCommand<DocumentItemViewModel>(EditDocumentAsync);
            // The can-execute check blocks the command while a refresh is in progress.
            // `RefreshDocumentsAsync` also checks `IsRefreshing` itself, because events call it
            // directly without going through the command.
            RefreshDocumentsCommand = new MvxAsyncCommand(RefreshDocumentsAsync, () => !IsRefreshing);
            EmailDocumentCommand = new MvxAsyncCommand(EmailDocumentAsync);
            ShowErrorsCommand = new MvxAsyncCommand(ShowErrorsAsync);
            FilterListByErrorsCommand = new MvxCommand(FilterByErrors);
            SelectAllCommand = new MvxCommand(SelectAll);
            DeselectAllCommand = new MvxCommand(DeselectAll);
        }

        /// <summary>
        /// This is false when no work order is loaded, because the null-conditional call yields
        /// null and null does not equal true.
        /// </summary>
        public bool CanEditDocuments => WorkOrder?.CanEditFeedback() == true;

        public WorkOrderDocumentsContextMenu ContextMenu
        {
            get => _contextMenu;
            set
            {
                // The presentation hint is sent only when the menu value actually changes. The
                // selection-state sync below runs on every assignment.
                if (SetProperty(ref _contextMenu, value))
                {
                    ChangePresentation(new WorkOrderDocumentsContextMenuHint(this, _contextMenu));
                }

                // Hiding the menu ends selection mode. Any other menu value puts the list into
                // multi-selection. `DisplayDocument` relies on this, because in multi-selection a
                // tap toggles selection instead of opening the document.
                var state = value == WorkOrderDocumentsContextMenu.HideContextMenu ? SelectionState.None : SelectionState.Multiple;

                if (SelectionState != state)
                {
                    SelectionState = state;
                }
            }
        }

        public IMvxAsyncCommand CopyDocumentCommand { get; set; }

        public IMvxAsyncCommand DeleteDocumentCommand { get; set; }

        public IMvxCommand DeselectAllCommand { get; set; }

        public ObservableCollection<DocumentItemViewModel> Documents
        {
            // The lazy creation goes through the setter, not the field, so the collection-changed
            // handler is attached even to this default empty collection.
            get => _documents ?? (Documents = new ObservableCollection<DocumentItemViewModel>());

            set
            {
                if (_documents != null)
                {
                    // The handler is detached from the old collection before the swap. The
                    // collection that `FilterAndSortDocuments` discards then no longer writes into
                    // `_originalDocuments`.
                    _documents.CollectionChanged -= Documents_CollectionChanged;
                }

                SetProperty(ref _documents, value);

                if (_documents != null)
                {
                    _documents.CollectionChanged += Documents_CollectionChanged;
                }
            }
        }

        public IMvxAsyncCommand<DocumentItemViewModel> EditDocumentCommand { get; set; }

        public IMvxAsyncCommand EmailDocumentCommand { get; set; }

        public IMvxCommand FilterListByErrorsCommand
        {
            get => _filterListByErrorsCommand;
            set => SetProperty(ref _filterListByErrorsCommand, value);
        }

        public IMvxCommand HideContextMenuCommand { get; set; }

        public bool HasErrors
        {
            get => _hasErrors;
            set => SetProperty(ref _hasErrors, value);
        }

        public bool HasListErrors
        {
            get => _hasListErrors;
            set => SetProperty(ref _hasListErrors, value);
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        public bool ListFilteredByErrors
        {
            get => _listFilteredByErrors;
            set => SetProperty(ref _listFilteredByErrors, value);
        }

        public IMvxAsyncCommand LockDocumentCommand { get; set; }

        public IMvxAsyncCommand ShowErrorsCommand
        {
            get => _showErrorsCommand;
            set => SetProperty(ref _showErrorsCommand, value);
        }

        public IMvxAsyncCommand RefreshDocumentsCommand { get; set; }

        public IMvxAsyncCommand RenameDocumentCommand { get; set; }

        public string SearchText { get; set; }

        public IMvxCommand SelectAllCommand { get; set; }

        public IMvxAsyncCommand<DocumentItemViewModel> SelectDocumentCommand { get; set; }

        public IMvxAsyncCommand<DocumentItemViewModel> ViewDocumentCommand { get; set; }

        public WorkOrder WorkOrder
        {
            get => _workOrder;
            set
            {
                if (SetProperty(ref _workOrder, value))
                {
                    ChangePresentation(new RefreshToolBarHint(this, _workOrder?.Code));
                    // `CanEditDocuments` is derived from the work order, so bindings are told it
                    // changed whenever the work order changes.
                    OnPropertyChanged(nameof(CanEditDocuments), false);
                }
            }
        }

        public async Task CancelDownloadContent(WorkOrderDocument document)
        {
            // `document.Id` must have a value here, or reading `.Value` throws before the toast is
            // shown.
            DownloadManager.CancelDownload(document.Id.Value);
            await ShowToastAsync(string.Format(CultureInfo.InvariantCulture, AppResources.ToastDownloadCanceled,
                document.Name));
        }

        public async Task StartDownloadContent(WorkOrderDocument document)
        {
            // The download runs with the active user profile's connection, converted to a work
            // manager context. Progress arrives later through
            // `DocumentDownloadProgressUpdateEvent`.
            var connection = Mxp.App.State().ActiveUserProfileConnection.ToWorkManagerContext();

            DownloadManager.StartDownload(document, new WorkManagerOperation(connection));
            await ShowToastAsync(
                string.Format(CultureInfo.InvariantCulture, AppResources.ToastDownloadStarted, document.Name));
        }

        public bool CanSelectDocument(DocumentItemViewModel itemViewModel)
        {
            // The result reduces to `HasContent`: the attachment test also requires `HasContent`,
            // so it never adds a case. An item with no content cannot be selected, whatever its
            // classification.
            var isAttachment = itemViewModel.Document.Classification == DocumentClassification.Attachment &&
                               itemViewModel.Document.HasContent;

            return isAttachment || itemViewModel.Document.HasContent;
        }

        public IDocumentDownloadManager DownloadManager { get; set; }

        public IOfflineStore OfflineStore { get; set; }

        public IAppSettings Settings => (IAppSettings) Mxp.App.Settings;

        public DocumentsStateRules StateRules
        {
            get => _stateRules;
            set => SetProperty(ref _stateRules, value);
        }

        public int WorkOrderId { get; set; }

        private IDocumentLauncher DocumentLauncher { get; }

        public override void Initialise(IMxpBundle parameters)
        {
            base.Initialise(parameters);
            // Only the work order id is passed as a parameter. The work order itself is fetched
            // later in `StartAsync`.
            WorkOrderId = parameters.Read<int>(nameof(WorkOrderId));
        }

        public override void LoadState(IMxpBundle state)
        {
            base.LoadState(state);
            WorkOrderId = state.Read<int>(nameof(WorkOrderId));
            // The context menu defaults to hidden when nothing was saved. Assigning it through the
            // setter also restores the matching selection state.
            ContextMenu = state.Read<WorkOrderDocumentsContextMenu>("ListContextMenu",
                WorkOrderDocumentsContextMenu.HideContextMenu);
            StateRules = state.Read<DocumentsStateRules>(nameof(StateRules));
        }

        public override void SaveState(IMxpBundle state)
        {
            base.SaveState(state);
            state.Write(nameof(WorkOrderId), WorkOrderId);
            // The key "ListContextMenu" must match the one read in `LoadState`.
            state.Write("ListContextMenu", ContextMenu);
            state.Write(nameof(StateRules), StateRules);
        }

        public override async Task StartAsync()
        {
            await base.StartAsync();
            // The work order must be assigned before the refresh, because `RefreshDocumentsAsync`
            // exits at once when `WorkOrder?.Id` is null.
            WorkOrder = await OfflineStore.WorkOrders.FetchWorkOrderAsync(WorkOrderId, useCache: true);
            await RefreshDocumentsAsync();
        }

        protected override void OnSubscribeEvents()
        {
            base.OnSubscribeEvents();

            // All four subscriptions deliver on the main thread. Their handlers can therefore
            // replace `Documents` and set bound properties directly.
            _downloadStatusUpdateToken = Messenger.SubscribeOnMainThread<DocumentDownloadProgressUpdateEvent>(
                OnDocumentDownloadProgressUpdate);

            _workOrdersUpdatedToken =
                Messenger.SubscribeOnMainThread<WorkOrdersUpdatedEvent>(OnWorkOrdersUpdated);

            _workOrderDocumentsUpdated =
                Messenger.SubscribeOnMainThread<DocumentsUpdatedEvent>(OnDocumentsUpdated);

            _workOrderErrorsUpdated =
                Messenger.SubscribeOnMainThread<WorkOrderErrorsUpdatedEvent>(OnWorkOrderErrorsUpdated);
        }

        protected override void OnUnsubscribeEvents()
        {
            base.OnUnsubscribeEvents();
            // Disposing the tokens ends the subscriptions. The tokens are set in
            // `OnSubscribeEvents`, so that must have run first.
            _downloadStatusUpdateToken.Dispose();
            _workOrdersUpdatedToken.Dispose();
            _workOrderDocumentsUpdated.Dispose();
            _workOrderErrorsUpdated.Dispose();
        }

        /// <summary>
        /// Only attachments can be copied. For any other classification, a message is added to the
        /// caller's notification and false is returned. The same notification later drives the
        /// error alert in `CopyDocumentAsync`.
        /// </summary>
        private bool CanCopyDocument(WorkOrderDocument document, Notification results)
        {
            if (document.Classification != DocumentClassification.Attachment)
            {
                results.Add(new NotificationItem(AppResources.DocumentCopyNotAllowed));
            }

            return results.IsValid();
        }

        private async Task CopyDocumentAsync()
        {
            // A true result means the user was alerted that exactly one item must be selected, so
            // the copy is abandoned before the try block. The context menu stays as it is in that
            // case.
            if (await AlertSingleSelectionRequiredAsync())
            {
                return;
            }

            try
            {
                var results = new Notification();
                var document = ((DocumentItemViewModel)SelectedItem).Document;

                // The extension is split off so the user edits only the base name. For example,
                // "report.pdf" shows "report" in the prompt, and typing "report2" gives the new
                // name "report2.pdf".
                var ext = Path.GetExtension(document.Name);
                var docName = Path.GetFileNameWithoutExtension(document.Name);

                if (CanCopyDocument(document, results))
                {
                    var prompt = new InputPrompt(AppResources.PromptRenameDocument,
                        AppResources.PromptCopyDocumentTitle)
                    {
                        InitialText = docName
                    };

                    var result = await ShowInputPromptAsync(prompt);

                    if (result.Confirmed)
                    {
                        if (!string.IsNullOrEmpty(result.Text))
                        {
                            // The progress indicator brackets only the store copy. It is switched
                            // off again even when the copy reports errors.
                            Messenger.Publish(new DetailsProgressEvent(this, new DetailsProgressEventArgs(true)));

                            var documentName = result.Text + ext;
                            var newDocument =
                                await OfflineStore.Documents.CopyWorkOrderDocumentAsync(document.Id.Value, documentName,
                                    results);

                            if (results.IsValid())
                            {
                                // Adding the copy to `Documents` raises
                                // `Documents_CollectionChanged`. That appends the new record to
                                // `_originalDocuments` and rebuilds the list, so the copy appears
                                // sorted and under its group header.
                                Dispatcher.Invoke(() => { Documents.Add(new DocumentItemViewModel(this, newDocument)); });

                                await Insights.Track("DocumentCopied");
                            }

                            Messenger.Publish(new DetailsProgressEvent(this, new DetailsProgressEventArgs(false)));
                        }
                        else
                        {
                            await ShowAlertAsync(AppResources.FileNameNotSpecified, AlertSeverity.Error);
                        }
                    }
                }

                // This one check reports both a refused classification from `CanCopyDocument` and
                // errors from the store copy. An empty name is reported separately above and
                // leaves `results` valid.
                if (!results.IsValid())
                {
                    await ShowAlertAsync(results.ToString(), AlertSeverity.Error);
                }
            }
            finally
            {
                // The menu is hidden and the selection cleared on every exit path, including after
                // an error alert.
                HideContextMenu();
            }
        }

        private async Task DeleteDocumentAsync()
        {
            try
            {
                // Each selected document is deleted separately. A failure alerts for that document
                // only, and the loop carries on with the rest of the selection.
                foreach (DocumentItemViewModel item in SelectedItems)
                {
                    var d = item.Document;
                    var selectedDocumentId = d.Id.Value;
                    var documentName = d.Name;

                    var results = await OfflineStore.Documents.DeleteWorkOrderDocumentAsync(d.Id.Value, false);

                    if (results.IsValid())
                    {
                        // The list item is looked up by id rather than reusing `item`, because the
                        // list may have been rebuilt since the selection was made. Removing it
                        // updates `_originalDocuments` through the collection-changed handler.
                        var deletedItem = Documents.FirstOrDefault(x => x.Document.Id == selectedDocumentId);
                        Dispatcher.Invoke(() => { Documents.Remove(deletedItem); });

                        await ShowToastAsync($"{documentName} {AppResources.Deleted}");
                    }
                    else
                    {
                        await ShowAlertAsync(results.ToString(), AlertSeverity.Error);
                    }
                }
            }
            finally
            {
                HideContextMenu();
            }
        }

        private async Task DisplayDocument(DocumentItemViewModel itemViewModel, bool viewOnly)
        {
            // In multi-selection mode a tap only toggles the item's selection, so neither viewing
            // nor editing opens anything.
            if (SelectionState == SelectionState.Multiple)
            {
                ToggleSelection(itemViewModel);
            }
            else
            {
                // A document with a file name that has not been downloaded yet is offered for
                // download, not opened. Declining does nothing, and even after a download starts
                // the document does not open until it is tapped again.
                if (itemViewModel.Document.FileName != null &&
                    itemViewModel.DownloadStatus == DownloadProcessStatus.ToDownload)
                {
                    var result = await ShowConfirmationAsync(AppResources.MessageDownloadDocument,
                        AppResources.MessageDownloadDocumentTitle);

                    if (result == ConfirmationButtonResult.Yes)
                    {
                        await StartDownloadContent(itemViewModel.Document);
                    }
                }
                else
                {
                    await OpenDocumentOrViewUrlAsync(itemViewModel, viewOnly);
                }
            }
        }

        private async Task EditDocumentAsync(DocumentItemViewModel itemViewModel)
        {
            await DisplayDocument(itemViewModel, false);
        }

        private async Task EmailDocumentAsync()
        {
            if (await AlertSingleSelectionRequiredAsync())
            {
                return;
            }

            try
            {
                var results = new Notification();
                var document = ((DocumentItemViewModel) SelectedItem).Document;
                IFile tempFile = null;

                Messenger.Publish(new DetailsProgressEvent(this, new DetailsProgressEventArgs(true)));

                // The content handle is disposed when the block ends. The launchable temp file is
                // created inside the block, while the source stream is still open.
                using (var content =
                    await OfflineStore.Documents.FetchWorkOrderDocumentContentAsync(document.Id.Value, results))
                {
                    if (results.IsValid())
                    {
                        await using var source = await content.OpenAsync(FileAccess.Read);
                        tempFile = await DocumentLauncher.CreateLaunchableFile(document.Name, source, results);
                    }
                }

                Messenger.Publish(new DetailsProgressEvent(this, new DetailsProgressEventArgs(false)));

                // `tempFile` is set only when both the content fetch and `CreateLaunchableFile`
                // leave `results` valid, so this check guards the `tempFile.Path` use below.
                if (results.IsValid())
                {
                    var file = await Device.FilePicker().PickFileFromDeviceAsync(tempFile.Path);
                    var email = new EmailMessageBuilder()
                        .Subject(Mxp.App.Name + " " + AppResources.EmailDocumentTitle + " " + WorkOrder.Code)
                        .Body(AppResources.EmailDocumentText)
                        .WithAttachment(file.Path, file.MimeType)
                        .Build();

                    var messaging = Device.Messaging().EmailMessenger;

                    // When the device cannot send email, nothing is shown and no insight is
                    // tracked.
                    if (messaging.CanSendEmail)
                    {
                        messaging.SendEmail(email);
                        await Insights.Track("DocumentMailed");
                    }
                }
                else
                {
                    await ShowAlertAsync(results.ToString(), AlertSeverity.Error);
                }
            }
            finally
            {
                HideContextMenu();
            }
        }

        private void FilterAndSortDocuments()
        {
            IEnumerable<WorkOrderDocument> docs;

            // The search text is matched against code, description and name. A record is kept if
            // any one of the three matches.
            if (!string.IsNullOrEmpty(SearchText))
            {
                docs = _originalDocuments.Where(x =>
                    x.Code.Match(SearchText) || x.Description.Match(SearchText) || x.Name.Match(SearchText));
            }
            else
            {
                docs = _originalDocuments;
            }

            // Records waiting for deletion are hidden even though they remain in
            // `_originalDocuments`.
            docs = docs.Where(x => !x.PendingDeletion);

            if (ListFilteredByErrors)
            {
                // With the error filter on, only records that have at least one error stay in the
                // list.
                docs = docs.Where(x => x.ErrorCount > 0);
            }

            // The query is made into a list here, so the checks below and the projection do not
            // run the filters again.
            var list = docs as IList<WorkOrderDocument> ?? docs.ToList();

            if (list.Any())
            {
                var documents = new ObservableCollection<DocumentItemViewModel>(
                    list.OrderByDescending(x => x.Classification).Select(doc =>
                    {
                        var documentItemViewModel = new DocumentItemViewModel(this, doc);
                        var progress = doc.Id.HasValue ? DownloadManager.GetDownloadProgress(doc.Id.Value) : null;

                        if (progress != null)
                        {
                            documentItemViewModel.UpdateProgress(progress);
                        }

                        return documentItemViewModel;
                    }));

                // A group header is inserted before the first attachment or sign-off. The headers
                // are added before the collection is assigned to `Documents`, so no
                // collection-changed handler is attached yet and the headers never reach
                // `_originalDocuments`.
                var firstAttachment =
                    documents.FirstOrDefault(x => !x.IsGroupItem && x.Document is { Classification: DocumentClassification.Attachment or DocumentClassification.Signoff });

                if (firstAttachment != null)
                {
                    var firstAttachmentIndex = documents.IndexOf(firstAttachment);

                    if (firstAttachmentIndex > -1)
                    {
                        documents.Insert(firstAttachmentIndex, new DocumentItemViewModel(this, new WorkOrderDocument { Code = AppResources.AttachedDocments }) { IsGroupItem = true });
                    }
                }

                // The link header is searched for after the attachment header was inserted, so
                // `IndexOf` already reflects the shifted positions. The `!IsGroupItem` test keeps
                // the search off headers.
                var firstDocumentLink =
                    documents.FirstOrDefault(x => !x.IsGroupItem && x.Document is { Classification: DocumentClassification.DocumentLink });

                if (firstDocumentLink != null)
                {
                    var firstLinkIndex = documents.IndexOf(firstDocumentLink);

                    if (firstLinkIndex > -1)
                    {
                        documents.Insert(firstLinkIndex, new DocumentItemViewModel(this, new WorkOrderDocument { Code = AppResources.LinkedDocuments }) { IsGroupItem = true });
                    }
                }

                // Here the error flags reflect only the filtered list. `RefreshDocumentsAsync`
                // sets them from all records before calling this.
                HasErrors = list.Any(x => x.ErrorCount > 0);
                HasListErrors = HasErrors;
                Documents = documents;
            }
            else
            {
                // Setting null detaches the handler. The next read of `Documents`, such as the one
                // in `UpdateDocumentStateRules` just below, creates a fresh empty collection.
                Documents = null;
            }

            UpdateDocumentStateRules();
        }

        private void FilterByErrors()
        {
            // This toggles the error filter, so a second tap brings back the full list.
            ListFilteredByErrors = !ListFilteredByErrors;
            FilterAndSortDocuments();
        }

        private DocumentItemViewModel FindDocumentItem(int documentId)
        {
            // Group headers wrap a new record with no id, so they never match a real document id.
            return Documents.FirstOrDefault(d => d.Document.Id == documentId);
        }

        private void HideContextMenu()
        {
            ContextMenu = WorkOrderDocumentsContextMenu.HideContextMenu;
            // Hiding the menu ends selection mode through the `ContextMenu` setter. The selection
            // itself is then cleared as well.
            DeselectAll();
        }

        private async Task LockDocumentAsync()
        {
            try
            {
                // The selection is copied before the loop, so changes to the selection during the
                // awaits below do not affect which documents are processed.
                var selectedItems = SelectedItems.ToList();

                foreach (DocumentItemViewModel item in selectedItems)
                {
                    var results = new Notification();
                    var document = item.Document;

                    // Both sides are upper-cased, so the comparison with ".pdf" ignores case. Any
                    // other type gets an informational alert and is skipped.
                    if (document.Extension.ToUpper() == ".pdf".ToUpper())
                    {
                        Messenger.Publish(new DetailsProgressEvent(this, new DetailsProgressEventArgs(true)));

                        //Create a temporary file, export the pdf to it, and lock it down.
                        //if completed successfully save the file.
                        IFile tempFile = null;

                        using (var content =
                               await OfflineStore.Documents.FetchWorkOrderDocumentContentAsync(document.Id.Value, results))
                        {
                            if (results.IsValid())
                            {
                                await using var inputStream = await content.OpenAsync(FileAccess.Read);
                                // The secured PDF is written to a separate temporary file and not
                                // into the stored content. The stored content is replaced only in
                                // the save step below.
                                tempFile = await OfflineStore.Documents.CreateTemporaryFileAsync();

                                await using var outputStream = await tempFile.OpenAsync(FileAccess.ReadWrite);
                                var options = new PdfSecurityOptions();
                                Platform.PdfSecurity().SecurePdf(options, inputStream, outputStream);
                                // The output is flushed before the stream is disposed, so the save
                                // below reads the whole secured file.
                                await outputStream.FlushAsync();
                            }
                        }

                        if (tempFile != null)
                        {
                            await using (var inputStream = await tempFile.OpenAsync(FileAccess.Read))
                            {
                                // The save is local only (`serverUpdate: false`) and records a
                                // change log entry. Its messages are merged into the same
                                // notification as the fetch.
                                results.AddRange(
                                    await OfflineStore.Documents.SaveWorkOrderDocumentContentAsync(document, inputStream,
                                        serverUpdate: false, withChangeLog: true));

                                if (results.IsValid())
                                {
                                    await Insights.Track("DocumentLocked");
                                }
                            }

                            // The temporary file is deleted after the save attempt, whether the
                            // save succeeded or not.
                            await tempFile.DeleteAsync();
                        }

                        Messenger.Publish(new DetailsProgressEvent(this, new DetailsProgressEventArgs(false)));
                        tempFile = null;
                    }
                    else
                    {
                        await ShowAlertAsync(AppResources.InvalidFileType, CoreResources.AlertInformationTitle);
                    }

                    if (!results.IsValid())
                    {
                        await ShowAlertAsync(results.ToString(), AlertSeverity.Error);
                    }
                }
            }
            finally
            {
                HideContextMenu();
            }
        }

        private async void OnDocumentDownloadProgressUpdate(DocumentDownloadProgressUpdateEvent @event)
        {
            // Progress for a document that is not in the current list, for example one hidden by a
            // filter, is ignored.
            DocumentItemViewModel itemViewModel = FindDocumentItem(@event.Args.DocumentId);

            if (itemViewModel != null)
            {
                itemViewModel.UpdateProgress(@event.Args.Progress);

                if (@event.Args.IsCompleted)
                {
                    await ShowToastAsync(string.Format(CultureInfo.InvariantCulture,
                        AppResources.ToastDownloadCompleted,
                        itemViewModel.Document.Name));

                    // A finished download can make the "can edit" state true, so the state rules
                    // are recomputed.
                    UpdateDocumentStateRules();
                }
                else if (!string.IsNullOrEmpty(@event.Args.ErrorMessage))
                {
                    // The error message is used as a format string, with the document name as its
                    // argument.
                    await ShowAlertAsync(
                        string.Format(CultureInfo.InvariantCulture, @event.Args.ErrorMessage, itemViewModel.Document.Name),
                        AppResources.MessageDownloadDocumentTitle);
                }
            }
        }
        
        private async void OnDocumentsUpdated(DocumentsUpdatedEvent @event)
        {
            if (WorkOrder == null)
            {
                return;
            }

            // The event needs both lists, because the checks below read each of them. Events
            // without both are ignored.
            if (@event?.Args?.WorkOrderDocuments == null || @event?.Args?.SharedDocuments == null)
            {
                return;
            }

            // A refresh happens when a changed record belongs to this work order, when any shared
            // document changed, or when both lists are empty. For example, one change to another
            // work order's document with no shared documents does not refresh the list.
            var reloadWorkOrderDocumentList = @event.Args.WorkOrderDocuments.Any(x => x.ParentId == WorkOrder.Id);
            var reloadFromRelatedSharedDocuments = @event.Args.SharedDocuments.Count > 0;
            var reloadEmptyTransaction = !@event.Args.WorkOrderDocuments.Any() && !@event.Args.SharedDocuments.Any();

            if (reloadWorkOrderDocumentList || reloadFromRelatedSharedDocuments || reloadEmptyTransaction)
            {
                await RefreshDocumentsAsync();
            }
        }

        private void OnWorkOrderErrorsUpdated(WorkOrderErrorsUpdatedEvent @event)
        {
            // Error counts are updated in place on the unfiltered records. A record with no
            // deletions and no new errors keeps its current count.
            foreach (WorkOrderDocument document in _originalDocuments)
            {
                // Deleted errors reset the count to zero first. New error records then set the
                // count, so a document with two new records ends at 2 even if it also had
                // deletions.
                if (@event.Args.DeletedRecords.Where(x => x.DocumentId == document.Id).ToList().Count > 0)
                {
                    document.ErrorCount = 0;
                }

                List<WorkOrderError> errors =
                    @event.Args.Records.Where(x => x.DocumentId == document.Id).ToList();

                if (errors.Count > 0)
                {
                    document.ErrorCount = errors.Count;
                }
            }

            // The rebuild makes the error flags and the error filter match the new counts.
            FilterAndSortDocuments();
        }

        private void OnWorkOrdersUpdated(WorkOrdersUpdatedEvent @event)
        {
            // Only the record for this view's work order is taken from the event. The state rules
            // are recomputed even when it is not among the records.
            WorkOrder updatedWorkOrder = @event.Args.Records.FirstOrDefault(s => s.Id == WorkOrderId);

            if (updatedWorkOrder != null)
            {
                WorkOrder = updatedWorkOrder;
            }

            UpdateDocumentStateRules();
        }

        private async Task OpenDocumentFile(DocumentItemViewModel item, bool viewOnly)
        {
            // Any launch failure is shown as an error alert. Success needs no further action here.
            var results = await DocumentLauncher.LaunchWorkOrderDocumentAsync(item.Document, viewOnly);

            if (!results.IsValid())
            {
                await ShowAlertAsync(results.ToString(), AlertSeverity.Error);
            }
        }

        private async Task OpenDocumentOrViewUrlAsync(DocumentItemViewModel itemViewModel, bool viewOnly)
        {
            var document = itemViewModel.Document;
            var hasName = !string.IsNullOrEmpty(document.Name);
            var hasUrl = !string.IsNullOrEmpty(document.Url);

            // When a document has both a file name and a URL, the user chooses between them.
            // Option 0 opens the file and any other option opens the link. Cancelling, or
            // returning no index, does nothing.
            if (hasName && hasUrl)
            {
                var options = new SingleOptionPrompt(AppResources.Open,
                    new List<string>
                    {
                        AppResources.ViewDocument,
                        AppResources.ViewWebLink
                    });

                var result = await ShowSingleOptionPromptAsync(options);

                if (!result.Cancelled && result.Index.HasValue)
                {
                    if (result.Index == 0)
                    {
                        await OpenDocumentFile(itemViewModel, viewOnly);                            
                    }
                    else
                    {
                        await ShowWebLink(document.Url);
                    }
                }
            }
            else if (hasName)
            {
                await OpenDocumentFile(itemViewModel, viewOnly);
            }
            else if (hasUrl)
            {
                await ShowWebLink(document.Url);
            }
        }

        private async Task RefreshDocumentsAsync()
        {
            // The method exits silently if the store is not ready, no work order id is loaded, or
            // a refresh is already running.
            if (OfflineStore?.Documents != null && WorkOrder?.Id != null && !IsRefreshing)
            {
                IsRefreshing = true;
                // A background sync is requested before the local read but not awaited. The list
                // shows local data, and later sync results arrive through `DocumentsUpdatedEvent`.
                StartSync(force: false);

                var results = new Notification();
                // The unfiltered list is replaced even when `results` reports errors. In that case
                // the alert is shown and the bound list is not rebuilt.
                _originalDocuments =
                    await OfflineStore.Documents.FetchWorkOrderDocumentsAsync(WorkOrder.Id.Value, results);

                if (!results.IsValid())
                {
                    await ShowAlertAsync(results.ToString(), AlertSeverity.Error);
                }
                else
                {
                    if (_originalDocuments != null)
                    {
                        // The error flags are set from all records here, before filtering.
                        // `FilterAndSortDocuments` then sets them again from the filtered list
                        // when that list is not empty.
                        var hasErrors = _originalDocuments.Any(d => d.ErrorCount > 0);

                        HasErrors = hasErrors;
                        HasListErrors = hasErrors;

                        FilterAndSortDocuments();
                    }
                }

                IsRefreshing = false;
            }
        }

        private async Task RenameDocumentAsync()
        {
            if (await AlertSingleSelectionRequiredAsync())
            {
                return;
            }

            try
            {
                var document = ((DocumentItemViewModel)SelectedItem).Document;
                var ext = Path.GetExtension(document.Name);
                var docName = Path.GetFileNameWithoutExtension(document.Name);

                var prompt = new InputPrompt(AppResources.PromptRenameDocument, AppResources.PromptRenameDocumentTitle)
                {
                    InitialText = docName
                };

                var result = await ShowInputPromptAsync(prompt);

                if (result.Confirmed)
                {
                    if (result.Text.Length > 0)
                    {
                        // Names containing "/" or "\" are rejected. The early return still passes
                        // through `finally`, so the menu is hidden.
                        if (result.Text.Contains("/") || result.Text.Contains("\\"))
                        {
                            await ShowAlertAsync(
                                string.Format(CultureInfo.InvariantCulture, AppResources.FileNameInvalidCharacters,
                                    "/" + @"\"),
                                AlertSeverity.Error);
                            return;
                        }

                        // The original extension is added back, so only the base name can change.
                        // The record is updated in place and then saved through the offline store.
                        document.Name = result.Text + ext;
                        
                        var results = await OfflineStore.Documents.SaveOfflineWorkOrderDocumentAsync(document.UserProfileConnectionId.Value, document, true);

                        if (!results.IsValid())
                        {
                            await ShowAlertAsync(results.ToString(), AlertSeverity.Error);
                        }
                        else
                        {
                            await Insights.Track("DocumentRenamed");
                        }
                    }
                    else
                    {
                        await ShowAlertAsync(AppResources.FileNameNotSpecified, AlertSeverity.Error);
                    }
                }
            }
            finally
            {
                HideContextMenu();
            }
        }

        private void SelectAll()
        {
            // Only items with content can be selected, which matches the rule in
            // `CanSelectDocument`.
            var selectableItems = Documents.Where(x => x.Document.HasContent).ToList();

            SelectAll(selectableItems);
        }

        private async Task SelectDocumentAsync(DocumentItemViewModel itemViewModel)
        {
            // A selectable item opens the actions menu, which enters multi-selection, and toggles
            // its selection.
            if (CanSelectDocument(itemViewModel))
            {
                ContextMenu = WorkOrderDocumentsContextMenu.ShowWorkOrderDocumentsActions;
                ToggleSelection(itemViewModel);
            }
            else
            {
                // Only document links explain why they cannot be selected. Other items without
                // content are ignored without a message.
                if (itemViewModel.Document.Classification == DocumentClassification.DocumentLink)
                {
                    await ShowToastAsync(AppResources.DocumentLinkChangesNotAllowed);
                }
            }
        }
        
        private async Task ShowErrorsAsync()
        {
            var results = new Notification();
            var errors = new List<WorkOrderError>();

            // Errors are fetched only for records whose count is above zero, using each record's
            // connection, parent and id to build the error path. All results go into one
            // notification.
            foreach (WorkOrderDocument document in _originalDocuments.Where(x => x.ErrorCount > 0))
            {
                errors.AddRange(await OfflineStore.Errors.FetchErrorsAsync(
                    ErrorPathBuilder.ForDocument(document.UserProfileConnectionId.Value, document.ParentId.Value,
                        document.Id.Value), results));
            }

            // Navigation to the error list happens only if every fetch succeeded. One failure
            // shows the combined messages instead.
            if (results.IsValid())
            {
                Mxp.App.NavigationService().ShowWorkOrderErrors(errors);
            }
            else
            {
                await ShowAlertAsync(results.ToString(), AlertSeverity.Error);
            }
        }

        private async Task ShowWebLink(string url)
        {
            // Launch failures are shown under the web link error title.
            var results = await Platform.WebBrowser().LaunchUrlAsync(url);

            if (!results.IsValid())
            {
                await ShowAlertAsync(results.ToString(), AppResources.WebLinkError);
            }
        }

        /// <summary>
        /// Starts a sync and does not wait for it. With no network it only shows a toast. It also
        /// does not start a second sync while one is running.
        /// </summary>
        private void StartSync(bool force)
        {
            // With no network, the sync is skipped and only a toast is shown. The caller goes on
            // to read local data regardless.
            if (Platform.NetworkDevice().GetNetworkStatus() == ConnectivityState.NotConnected)
            {
                ShowToastAsync(AppResources.NoNetworkConnectivity);
                return;
            }

            if (!_syncMonitor.IsSyncing)
            {
                var options = new SyncOptions {ForceSync = force};
                _syncMonitor.ExecuteSyncAsync(options);
            }
        }

        private void UpdateDocumentStateRules()
        {
            // Editing is enabled only when the work order allows edits, the list is not empty, and
            // at least one item has been downloaded. For example, an editable work order whose
            // documents are all still to download gives false.
            StateRules.CanEditDocuments = CanEditDocuments && Documents.Count > 0 &&
                                          Documents.Any(doc =>
                                              doc.DownloadStatus == DownloadProcessStatus.Downloaded);
        }

        private async Task ViewDocumentAsync(DocumentItemViewModel itemViewModel)
        {
            await DisplayDocument(itemViewModel, /*viewOnly*/ true);
        }

        /// <summary>
        /// This keeps `_originalDocuments` in step with single adds and removes on `Documents`. The
        /// rebuild at the end swaps in a new collection, so the collection that raised this event
        /// is discarded and its handler is detached.
        /// </summary>
        private void Documents_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
        {
            // Removals are applied before additions, so a replace action swaps the old record for
            // the new one.
            if (args.OldItems != null && args.OldItems.Count > 0)
            {
                foreach (DocumentItemViewModel itemViewModel in args.OldItems)
                {
                    _originalDocuments.Remove(itemViewModel.Document);
                }
            }

            if (args.NewItems != null && args.NewItems.Count > 0)
            {
                foreach (DocumentItemViewModel itemViewModel in args.NewItems)
                {
                    _originalDocuments.Add(itemViewModel.Document);
                }
            }

            FilterAndSortDocuments();
        }
    }
}

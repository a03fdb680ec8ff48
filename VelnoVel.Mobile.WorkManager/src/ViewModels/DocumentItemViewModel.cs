using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Models;
using VelnoVel.Mobile.Core.Navigation;
using VelnoVel.Mobile.Core.Notifications.Alerts;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Tasks;
using MvvmCross.Commands;
using MvvmCross.Logging;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public class DocumentItemViewModel : MxpViewModel, ISelectable
    {
        private DownloadProcessStatus _downloadStatus;
        private bool _isIndeterminate;
        private bool _isSelected;
        private int _percentageComplete;

        public DocumentItemViewModel(IDocumentsViewModel documentsViewModel, WorkOrderDocument document)
        {
            // Both arguments are checked before any state is assigned.
            Check.ArgumentNotNull(documentsViewModel, nameof(documentsViewModel));
            Check.ArgumentNotNull(document, nameof(document));
            DocumentsViewModel = documentsViewModel;
            Document = document;
            DownloadCommand = new MvxAsyncCommand(Download);
            DownloadStatus =
                document.HasContent ? DownloadProcessStatus.Downloaded : DownloadProcessStatus.ToDownload;
            IsGroupItem = false;
            EditCommand = new MvxCommand(EditDocument);
            SelectCommand = new MvxCommand(Select);
            ViewCommand = new MvxCommand(ViewDocument);
        }


        /// <summary>
        /// The document must have an Id, because reading Value on a null Id throws.
        /// </summary>
        public long Id => Document.Id.Value;


        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }


        public WorkOrderDocument Document { get; }


        public IDocumentsViewModel DocumentsViewModel { get; }
        public IMvxAsyncCommand DownloadCommand { get; }

        public DownloadProcessStatus DownloadStatus
        {
            get { return _downloadStatus; }
            set { SetProperty(ref _downloadStatus, value); }
        }

        public IMvxCommand EditCommand { get; set; }


        public bool IsGroupItem { get; set; }

        public bool IsIndeterminate
        {
            get { return _isIndeterminate; }
            set { SetProperty(ref _isIndeterminate, value); }
        }

        public DocumentItemViewModel Myself => this;

        public int PercentageComplete
        {
            get { return _percentageComplete; }
            set { SetProperty(ref _percentageComplete, value); }
        }
        public IMvxCommand SelectCommand { get; set; }
        public IMvxCommand ViewCommand { get; set; }

        /// <summary>
        /// The indeterminate flag, the percentage and the status are copied one by one, so each
        /// bound property raises its own change notice.
        /// </summary>
        public void UpdateProgress(DocumentDownloadTaskProgress progress)
        {
            IsIndeterminate = progress.BytesProgress.IsIndeterminate;
            PercentageComplete = progress.BytesProgress.PercentageComplete;
            DownloadStatus = progress.DownloadStatus;
        }

        private async Task Download()
        {
            if (DownloadStatus == DownloadProcessStatus.ToDownload)
                if (Document.ErrorCount > 0)
                    await PromptUser();
                else
                    await DocumentsViewModel.StartDownloadContent(Document);
            else if (DownloadStatus == DownloadProcessStatus.Downloading)
                await DocumentsViewModel.CancelDownloadContent(Document);
            else if (DownloadStatus == DownloadProcessStatus.Downloaded && Document.ErrorCount > 0)
                Mxp.App.NavigationService().ShowDocumentErrors(Document);
        }

        private void EditDocument()
        {
            DocumentsViewModel.EditDocumentCommand.Execute(this);
        }

        private async Task PromptUser()
        {
            var viewDocumentErrorsOrDownloadPrompt =
                new SingleOptionPrompt(Resources.AppResources.MessageTitleOption,
                    new List<string>
                    {
                        Resources.AppResources.MessageOptionViewDocumentErrors,
                        Resources.AppResources.MessageOptionDownloadDocument
                    });
            var result =
                await NotificationService.ShowSingleOptionPromptAsync<SingleOptionPrompt>(
                    viewDocumentErrorsOrDownloadPrompt);
            // Option 0 shows the errors and any other chosen index starts the download. A
            // cancelled prompt or one with no index does nothing.
            if (!result.Cancelled && result.Index.HasValue)
                if (result.Index == 0)
                    Mxp.App.NavigationService().ShowDocumentErrors(Document);
                else
                    await DocumentsViewModel.StartDownloadContent(Document);
        }

        private void Select()
        {
            // A select is forwarded only in multiple-selection mode and is ignored otherwise.
            if (DocumentsViewModel.SelectionState == SelectionState.Multiple)
                DocumentsViewModel.SelectDocumentCommand.Execute(this);
        }

        private void ViewDocument()
        {
            DocumentsViewModel.ViewDocumentCommand.Execute(this);
        }
    }
}

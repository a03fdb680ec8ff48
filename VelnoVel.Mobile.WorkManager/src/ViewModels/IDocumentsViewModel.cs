/*
 * Contract for a selectable, refreshable document list on a settable WorkOrder. Items are
 * DocumentItemViewModel wrappers held in an ObservableCollection, so bound views see items being
 * added and removed. It provides async commands to copy, delete, email, lock, rename, view and
 * edit documents, along with a context menu model. Downloading a document's content is started and
 * cancelled through two Task methods, and both take the underlying WorkOrderDocument rather than
 * the item view model.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using MvvmCross.Commands;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.WorkManager.Hints;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public interface IDocumentsViewModel : IMxpViewModel, IMxpViewModelSelection, IListViewModelErrorBar
    {
        WorkOrderDocumentsContextMenu ContextMenu { get; }
        IMvxAsyncCommand CopyDocumentCommand { get; }
        IMvxAsyncCommand DeleteDocumentCommand { get; }
        ObservableCollection<DocumentItemViewModel> Documents { get; set; }
        IMvxAsyncCommand EmailDocumentCommand { get; }
        IMvxCommand HideContextMenuCommand { get; }
        bool IsRefreshing { get; set; }
        IMvxAsyncCommand LockDocumentCommand { get; }
        IMvxAsyncCommand RefreshDocumentsCommand { get; }
        IMvxAsyncCommand RenameDocumentCommand { get; }
        IMvxCommand DeselectAllCommand { get; set; }
        IMvxCommand SelectAllCommand { get; set; }
        string SearchText { get; set; }
        IMvxAsyncCommand<DocumentItemViewModel> SelectDocumentCommand { get; set; }
        IMvxAsyncCommand<DocumentItemViewModel> ViewDocumentCommand { get; }
        Task CancelDownloadContent(WorkOrderDocument document);
        Task StartDownloadContent(WorkOrderDocument document);
        WorkOrder WorkOrder { get; set; }
        bool CanEditDocuments { get; }
        IMvxAsyncCommand<DocumentItemViewModel> EditDocumentCommand { get; }
    }
}

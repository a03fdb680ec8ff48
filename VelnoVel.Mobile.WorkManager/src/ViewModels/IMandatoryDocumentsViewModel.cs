/*
 * Contract for a searchable shared document list with async fetch and per-document launch
 * commands, plus an OnBackPressed method that returns a bool.
 */
using MvvmCross.Commands;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public interface IMandatoryDocumentsViewModel
    {
        IMvxAsyncCommand FetchDocumentsCommand { get; }
        IMvxAsyncCommand<SharedDocument> LaunchDocumentCommand { get; }
        bool SearchOpen { get; set; }
        string SearchText { get; set; }

        bool OnBackPressed();
    }
}

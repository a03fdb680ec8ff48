/*
 * Contract for a searchable shared document lookup with an async fetch command and a launch
 * command that takes the SharedDocument to open.
 */
using MvvmCross.Commands;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public interface ISharedDocumentsLookupViewModel
    {
        bool SearchOpen { get; set; }
        string SearchText { get; set; }
        IMvxAsyncCommand FetchDocumentsCommand { get; }
        IMvxAsyncCommand<SharedDocument> LaunchDocumentCommand { get; }
    }
}

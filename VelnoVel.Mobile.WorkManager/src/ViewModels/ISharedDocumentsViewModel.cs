/*
 * Has the same member set as the shared documents lookup contract: search text, an open flag, an
 * async fetch, and a launch command for each SharedDocument.
 */
using MvvmCross.Commands;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public interface ISharedDocumentsViewModel
    {
        bool SearchOpen { get; set; }
        string SearchText { get; set; }
        IMvxAsyncCommand FetchDocumentsCommand { get; }
        IMvxAsyncCommand<SharedDocument> LaunchDocumentCommand { get; }
    }
}

/*
 * Describes one step of the work order creation wizard. It adds step navigation, allocation flags
 * and an assignment message. It also holds a document collection whose items can be viewed,
 * deleted one at a time or all at once, and added by photo or voice note.
 */
using System.Collections.ObjectModel;
using MvvmCross.Commands;
using VelnoVel.Mobile.Core.ViewModels;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public interface IWorkOrderCreateViewModel : IMxpWizardStepViewModel
    {
        /// <summary>
        /// The argument is a nullable bool, so callers may pass null as well as true or false.
        /// </summary>
        IMvxCommand<bool?> AllocateCommand { get; }

        IMvxAsyncCommand AttachPhotoCommand { get; }

        IMvxAsyncCommand AttachVoiceNoteCommand { get; }

        bool CanAssignToMe { get; set; }

        IMvxAsyncCommand DeleteAllTempDocumentsCommand { get; }

        IMvxAsyncCommand<WorkOrderCreateDocumentItemViewModel> DeleteDocumentCommand { get; }

        ObservableCollection<WorkOrderCreateDocumentItemViewModel> Documents { get; set; }

        bool IsAllocatedToSyneDex { get; set; }

        bool IsAllocatedToUser { get; set; }

        IMvxCommand StepNextCommand { get; }

        IMvxCommand StepPreviousCommand { get; }

        IMvxAsyncCommand TakePhotoCommand { get; }

        IMvxAsyncCommand<WorkOrderCreateDocumentItemViewModel> ViewDocumentCommand { get; }

        IMvxCommand ViewTypeOfWorkCommand { get; }

        string WorkOrderAssignMessage { get; set; }
    }
}

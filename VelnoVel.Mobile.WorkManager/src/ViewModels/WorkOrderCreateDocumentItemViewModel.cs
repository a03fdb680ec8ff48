/*
 * Represents one temporary file attached while creating a work order as a list item. Its delete
 * and view commands do no work themselves: each forwards to the matching command on the parent
 * creation view model and passes this item as the parameter, so the parent owns the actual
 * deletion and display.
 */
using MvvmCross.Commands;
using VelnoVel.Core;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public class WorkOrderCreateDocumentItemViewModel : MxpViewModel
    {
        public WorkOrderCreateDocumentItemViewModel(IWorkOrderCreateViewModel workOrderCreateViewModel,
            TemporaryFileInfo document)
        {
            // Both arguments are checked before any state is assigned.
            Check.ArgumentNotNull(workOrderCreateViewModel, nameof(workOrderCreateViewModel));
            Check.ArgumentNotNull(document, nameof(document));

            WorkOrderCreateViewModel = workOrderCreateViewModel;
            Document = document;
            DeleteCommand = new MvxCommand(DeleteDocument);
            ViewCommand = new MvxCommand(ViewDocument);
        }

        public IMvxCommand DeleteCommand { get; set; }

        public TemporaryFileInfo Document { get; }

        public bool IsGroupItem { get; set; }

        /// <summary>
        /// Lets a binding reach the item object itself as a property value.
        /// </summary>
        public WorkOrderCreateDocumentItemViewModel Myself => this;

        public IMvxCommand ViewCommand { get; set; }

        public IWorkOrderCreateViewModel WorkOrderCreateViewModel { get; }

        private void DeleteDocument()
        {
            WorkOrderCreateViewModel.DeleteDocumentCommand.Execute(this);
        }

        private void ViewDocument()
        {
            WorkOrderCreateViewModel.ViewDocumentCommand.Execute(this);
        }
    }
}

/*
 * Presentation hint with a get-only view model, fixed at construction, and a replaceable work
 * order documents context menu value.
 */
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Core;
using VelnoVel.Mobile.Core.Views;

namespace VelnoVel.Mobile.WorkManager.Hints
{
	public class WorkOrderDocumentsContextMenuHint : IMxpPresentationHint
	{
		public WorkOrderDocumentsContextMenuHint(IMxpViewModel viewModel, WorkOrderDocumentsContextMenu contextMenu)
		{
			// Only the view model is null-checked.
			Check.ArgumentNotNull (viewModel, "viewModel");
			ViewModel = viewModel;
			ContextMenu = contextMenu;
		}

		public WorkOrderDocumentsContextMenu ContextMenu { get; set; }
		public IMxpViewModel ViewModel { get; }
	}
}

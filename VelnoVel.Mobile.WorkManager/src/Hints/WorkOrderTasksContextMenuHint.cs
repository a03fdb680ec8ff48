/*
 * Presentation hint carrying a view model, a work order tasks context menu value and an optional
 * WorkTask.
 */
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Core;
using VelnoVel.Mobile.Core.Views;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Hints
{
	/// <summary>
	/// Context menu on a specific WorkTask object
	/// </summary>
	public class WorkOrderTasksContextMenuHint : IMxpPresentationHint
	{
		public WorkOrderTasksContextMenuHint(IMxpViewModel viewModel, WorkOrderTasksContextMenu contextMenu)
		{
            Check.ArgumentNotNull(viewModel, "viewModel");

            ViewModel = viewModel;
            ContextMenu = contextMenu;
		}

		public IMxpViewModel ViewModel { get; private set; }

		public WorkOrderTasksContextMenu ContextMenu { get; set; }

		/// <summary>
		/// Left null by the constructor until a caller assigns it.
		/// </summary>
		public WorkTask WorkTask { get; set; }
	}
}

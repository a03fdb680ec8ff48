/*
 * Presentation hint carrying a view model, a work order context menu value and an optional
 * WorkOrder.
 */
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Core;
using VelnoVel.Mobile.Core.Views;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Hints
{
    /// <summary>
    /// Context menu on a specific work order object
    /// </summary>
    public class WorkOrderContextMenuHint : IMxpPresentationHint
    {
        public WorkOrderContextMenuHint(IMxpViewModel viewModel, WorkOrderContextMenu contextMenu)
        {
            // The context menu value is stored without a check.
            Check.ArgumentNotNull(viewModel, "viewModel");

            ViewModel = viewModel;
            ContextMenu = contextMenu;
        }

        public IMxpViewModel ViewModel { get; private set; }

        public WorkOrderContextMenu ContextMenu { get; set; }

        /// <summary>
        /// Null until a caller sets it after construction.
        /// </summary>
        public WorkOrder WorkOrder { get; set; }
    }
}

/*
 * Presentation hint pairing a view model with a failure analysis context menu value, plus an
 * optional work order that callers assign after construction.
 */
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Core;
using VelnoVel.Mobile.Core.Views;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Hints
{
    /// <summary>
    /// Context menu on a specific failure analysis object
    /// </summary>
    public class FailureAnalysisContextMenuHint : IMxpPresentationHint
    {
        public FailureAnalysisContextMenuHint(IMxpViewModel viewModel, FailureAnalysisContextMenu contextMenu)
        {
            // Only the view model is checked; contextMenu is stored as given.
            Check.ArgumentNotNull(viewModel, "viewModel");

            ViewModel = viewModel;
            ContextMenu = contextMenu;
        }

        public IMxpViewModel ViewModel { get; private set; }

        public FailureAnalysisContextMenu ContextMenu { get; set; }

        /// <summary>
        /// Left unset by the constructor, so null until assigned.
        /// </summary>
        public WorkOrder WorkOrder { get; set; }
    }
}

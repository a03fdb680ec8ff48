/*
 * Presentation hint with a view model, a spare details context menu value and an optional
 * WorkTaskSpare.
 */
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Core;
using VelnoVel.Mobile.Core.Views;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Hints
{
    /// <summary>
    /// Context menu on a specific Spare object
    /// </summary>
    public class SpareDetailsContextMenuHint : IMxpPresentationHint
    {
        public SpareDetailsContextMenuHint(IMxpViewModel viewModel, SpareDetailsContextMenu contextMenu)
        {
            // Only the view model is validated.
            Check.ArgumentNotNull(viewModel, "viewModel");

            ViewModel = viewModel;
            ContextMenu = contextMenu;
        }

        public IMxpViewModel ViewModel { get; private set; }

        public SpareDetailsContextMenu ContextMenu { get; set; }

        /// <summary>
        /// Not set by the constructor; null until a caller assigns it.
        /// </summary>
        public WorkTaskSpare Spare { get; set; }
    }
}

/*
 * Hands a view model and the context menu of the downtime details screen to the presentation layer
 * as one hint.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.Core.Views;

namespace VelnoVel.Mobile.WorkManager.Hints
{
    /// <summary>
    /// Context menu of the downtime details screen.
    /// </summary>
    public class DowntimeDetailsContextMenuHint : IMxpPresentationHint
    {
        public DowntimeDetailsContextMenuHint(IMxpViewModel viewModel, DowntimeDetailsContextMenu contextMenu)
        {
            // Only the view model is checked for null; a null context menu is accepted, and the
            // public setter lets it be replaced after construction.
            Check.ArgumentNotNull(viewModel, "viewModel");

            ViewModel = viewModel;
            ContextMenu = contextMenu;
        }

        public IMxpViewModel ViewModel { get; }

        public DowntimeDetailsContextMenu ContextMenu { get; set; }
    }
}

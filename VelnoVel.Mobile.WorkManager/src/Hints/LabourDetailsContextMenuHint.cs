/*
 * Presentation hint carrying a view model, a labour details context menu value and optionally the
 * WorkTaskLabour it concerns.
 */
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Core;
using VelnoVel.Mobile.Core.Views;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Hints
{
    /// <summary>
    /// Context menu on a specific Labour object
    /// </summary>
    public class LabourDetailsContextMenuHint : IMxpPresentationHint
    {
        public LabourDetailsContextMenuHint(IMxpViewModel viewModel, LabourDetailsContextMenu contextMenu)
        {
            // The context menu argument gets no null check.
            Check.ArgumentNotNull(viewModel, "viewModel");

            ViewModel = viewModel;
            ContextMenu = contextMenu;
        }

        public IMxpViewModel ViewModel { get; private set; }

        public LabourDetailsContextMenu ContextMenu { get; set; }

        /// <summary>
        /// Not filled by the constructor; stays null unless set, for example in an object
        /// initializer.
        /// </summary>
        public WorkTaskLabour Labour { get; set; }
    }
}

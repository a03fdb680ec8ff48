/*
 * Presentation hint carrying a view model and a work order downtimes context menu value; the view
 * model is null-checked and cannot be changed from outside, while ContextMenu has a public setter.
 */
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Core;
using VelnoVel.Mobile.Core.Views;

namespace VelnoVel.Mobile.WorkManager.Hints
{
    public class WorkOrderDowntimesContextMenuHint : IMxpPresentationHint
    {
        public WorkOrderDowntimesContextMenuHint(IMxpViewModel viewModel, WorkOrderDowntimesContextMenu contextMenu)
        {
            Check.ArgumentNotNull(viewModel, "viewModel");

            ViewModel = viewModel;
            ContextMenu = contextMenu;
        }

        public IMxpViewModel ViewModel { get; private set; }

        public WorkOrderDowntimesContextMenu ContextMenu { get; set; }
    }
}

/*
 * Presentation hint carrying a view model and a WorkOrderDowntimesGeneral value, which is kept in
 * a property named ContextMenu; only the view model goes through Check.ArgumentNotNull.
 */
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Core;
using VelnoVel.Mobile.Core.Views;

namespace VelnoVel.Mobile.WorkManager.Hints
{
    public class WorkOrderDowntimesGeneralHint : IMxpPresentationHint
    {
        public WorkOrderDowntimesGeneralHint(IMxpViewModel viewModel, WorkOrderDowntimesGeneral contextMenu)
        {
            Check.ArgumentNotNull(viewModel, "viewModel");

            ViewModel = viewModel;
            ContextMenu = contextMenu;
        }

        public IMxpViewModel ViewModel { get; private set; }

        public WorkOrderDowntimesGeneral ContextMenu { get; set; }
    }
}

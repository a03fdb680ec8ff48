/*
 * Presentation hint pairing a view model with a task details context menu value; unlike the spare
 * and labour hints it carries no model object for the selected item.
 */
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Core;
using VelnoVel.Mobile.Core.Views;

namespace VelnoVel.Mobile.WorkManager.Hints
{
    /// <summary>
    /// Context menu on a specific task object
    /// </summary>
    public class TaskDetailsContextMenuHint : IMxpPresentationHint
    {
        public TaskDetailsContextMenuHint(IMxpViewModel viewModel, TaskDetailsContextMenu contextMenu)
        {
            Check.ArgumentNotNull(viewModel, "viewModel");

            ViewModel = viewModel;
            ContextMenu = contextMenu;
        }

        public IMxpViewModel ViewModel { get; private set; }

        public TaskDetailsContextMenu ContextMenu { get; set; }
    }
}

/*
 * Presentation hint carrying a view model, a task spares context menu value and an optional
 * WorkTaskSpare.
 */
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Core;
using VelnoVel.Mobile.Core.Views;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Hints
{
    public class TaskSparesContextMenuHint : IMxpPresentationHint
    {
        public TaskSparesContextMenuHint(IMxpViewModel viewModel, TaskSparesContextMenu contextMenu)
        {
            Check.ArgumentNotNull(viewModel, "viewModel");

            ViewModel = viewModel;
            ContextMenu = contextMenu;
        }

        public IMxpViewModel ViewModel { get; private set; }

        public TaskSparesContextMenu ContextMenu { get; set; }

        /// <summary>
        /// Not assigned by the constructor, so it is null until set after construction.
        /// </summary>
        public WorkTaskSpare WorkTaskSpare { get; set; }
    }
}

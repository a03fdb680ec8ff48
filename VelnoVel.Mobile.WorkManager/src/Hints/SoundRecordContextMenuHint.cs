/*
 * Presentation hint carrying a view model, whose setter is private, and a sound record context
 * menu value that stays publicly settable after construction.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.Core.Views;

namespace VelnoVel.Mobile.WorkManager.Hints
{
    public class SoundRecordContextMenuHint : IMxpPresentationHint
    {
        public SoundRecordContextMenuHint(IMxpViewModel viewModel, SoundRecordContextMenu contextMenu)
        {
            Check.ArgumentNotNull(viewModel, "viewModel");

            ViewModel = viewModel;
            ContextMenu = contextMenu;
        }

        public IMxpViewModel ViewModel { get; private set; }

        public SoundRecordContextMenu ContextMenu { get; set; }
    }
}

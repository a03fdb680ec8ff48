/*
 * Presentation hint holding a view model and a list lookup context menu value; ViewModel is
 * get-only and fixed at construction, while ContextMenu can be replaced later.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.Core.Views;

namespace VelnoVel.Mobile.WorkManager.Hints
{
    public class ListLookupContextMenuHint : IMxpPresentationHint
    {
        public ListLookupContextMenuHint(IMxpViewModel viewModel, ListLookupContextMenu contextMenu)
        {
            Check.ArgumentNotNull(viewModel, "viewModel");

            ViewModel = viewModel;
            ContextMenu = contextMenu;
        }

        public IMxpViewModel ViewModel { get; }

        public ListLookupContextMenu ContextMenu { get; set; }
    }
}

/*
 * Hands a view model and the context menu of the asset search list to the presentation layer as
 * one hint.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.Core.Views;

namespace VelnoVel.Mobile.WorkManager.Hints
{
    /// <summary>
    /// Context menu of the asset search list.
    /// </summary>
    public class AssetLookupContextMenuHint : IMxpPresentationHint
    {
        public AssetLookupContextMenuHint(IMxpViewModel viewModel, AssetLookupContextMenu contextMenu)
        {
            // Only the view model is checked for null; a null context menu is accepted, and its
            // setter lets the menu change later.
            Check.ArgumentNotNull(viewModel, "viewModel");

            ViewModel = viewModel;
            ContextMenu = contextMenu;
        }

        public IMxpViewModel ViewModel { get; }

        public AssetLookupContextMenu ContextMenu { get; set; }
    }
}

using VelnoVel.Core;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.Core.Views;

namespace VelnoVel.Mobile.WorkManager.Hints
{
    /// <summary>
    /// Tells the main view what to do with the navigation drawer.
    /// </summary>
    public class DrawerShowHint : IMxpPresentationHint
    {
        public DrawerShowHint(IMxpViewModel viewModel, DrawerShowHintEnum contextMenu)
        {
            Check.ArgumentNotNull(viewModel, "viewModel");

            ViewModel = viewModel;
            ContextMenu = contextMenu;
        }

        public IMxpViewModel ViewModel { get; }

        public DrawerShowHintEnum ContextMenu { get; set; }
    }
}

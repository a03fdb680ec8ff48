/*
 * Presentation hint that carries a view model and a ServerConnectionHintEnum value, kept in a
 * property named ContextMenu; only the view model is null-checked.
 */
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Core;
using VelnoVel.Mobile.Core.Views;

namespace VelnoVel.Mobile.WorkManager.Hints
{
	public class ServerConnectionHint : IMxpPresentationHint
    {
        public ServerConnectionHint(IMxpViewModel viewModel, ServerConnectionHintEnum contextMenu)
        {
            Check.ArgumentNotNull(viewModel, "viewModel");

            ViewModel = viewModel;
            ContextMenu = contextMenu;
        }

        public IMxpViewModel ViewModel { get; private set; }

        public ServerConnectionHintEnum ContextMenu { get; set; }
	}
}

/*
 * Presentation hint carrying a view model, a user profile context menu value and an optional
 * UserProfile.
 */
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Core;
using VelnoVel.Mobile.Core.Views;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Hints
{
    public class UserProfileContextMenuHint : IMxpPresentationHint
    {
        public UserProfileContextMenuHint(IMxpViewModel viewModel, UserProfileContextMenu contextMenu)
        {
            Check.ArgumentNotNull(viewModel, "viewModel");

            ViewModel = viewModel;
            ContextMenu = contextMenu;
        }

        public IMxpViewModel ViewModel { get; private set; }

        public UserProfileContextMenu ContextMenu { get; set; }

        /// <summary>
        /// The constructor does not set it, so it is null until assigned.
        /// </summary>
        public UserProfile UserProfile { get; set; }
    }
}

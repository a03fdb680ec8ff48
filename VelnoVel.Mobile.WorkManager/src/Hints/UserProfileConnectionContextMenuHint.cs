/*
 * Presentation hint for the user profile connection context menu, built either directly or through
 * two factory methods that pick the menu value and, for editing, attach the connection.
 */
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Core;
using VelnoVel.Mobile.Core.Views;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Hints
{
    public class UserProfileConnectionContextMenuHint : IMxpPresentationHint
    {
        public UserProfileConnectionContextMenuHint(IMxpViewModel viewModel, UserProfileConnectionContextMenu contextMenu)
        {
            Check.ArgumentNotNull(viewModel, "viewModel");

            ViewModel = viewModel;
            ContextMenu = contextMenu;
        }

        /// <summary>
        /// Unlike most hints here, ViewModel has a public setter.
        /// </summary>
        public IMxpViewModel ViewModel { get; set; }

        public UserProfileConnectionContextMenu ContextMenu { get; set; }

        public UserProfileConnection UserProfileConnection { get; set; }

        /// <summary>
        /// Builds a hint with UserProfileConnectionContextMenu.Hide and no connection attached.
        /// </summary>
        public static UserProfileConnectionContextMenuHint HideUserProfileConnectionActions(IMxpViewModel viewModel)
        {
            return new UserProfileConnectionContextMenuHint(viewModel, UserProfileConnectionContextMenu.Hide);
        }

        public static UserProfileConnectionContextMenuHint ShowUserProfileConnectionEditActions(IMxpViewModel viewModel,
            UserProfileConnection userProfileConnection)
        {
            // The object initializer sets UserProfileConnection after the constructor has run; a
            // null connection is not rejected.
            return new UserProfileConnectionContextMenuHint(viewModel, UserProfileConnectionContextMenu.EditActions)
            {
                UserProfileConnection = userProfileConnection
            };
        }
    }
}

/*
 * Describes the bindable surface of a screen that adds or edits a user profile connection. It
 * holds the connection model, a title, a flag for add versus edit, a context menu and the
 * StartupView value. Async commands save, delete, refresh server connections, discard changes and
 * move next, and the error bar members come from IMxpViewModelErrorBar.
 */
using MvvmCross.Commands;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.WorkManager.Hints;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public interface IUserProfileConnectionViewModel : IMxpViewModel, IMxpViewModelErrorBar
    {
        UserProfileConnectionContextMenu ContextMenu { get; }

        /// <summary>
        /// The command takes a bool argument, so every invocation has to supply one.
        /// </summary>
        IMvxAsyncCommand<bool> DiscardChangesCommand { get; }

        IMvxCommand ShowUserProfileLoginCommand { get; }

        StartupView StartupViewValue { get; }

        IMvxAsyncCommand SaveUserProfileConnectionCommand { get; }

        Models.UserProfileConnection UserProfileConnection { get; }

        string Title { get; }

        bool IsAddUserProfileConnection { get; }

        IMvxCommand ShowHelpCommand { get; }

        IMvxAsyncCommand DeleteUserProfileConnectionCommand { get; }

        IMvxAsyncCommand NextCommand { get; }

        IMvxAsyncCommand RefreshServerConnectionsCommand { get; }
    }
}

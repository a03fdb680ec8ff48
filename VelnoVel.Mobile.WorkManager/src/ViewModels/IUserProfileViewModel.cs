/*
 * Describes the bindable surface of a screen that adds or edits a user profile. It mirrors the
 * connection screen's interface but has no error bar members, and its NextCommand is synchronous.
 */
using MvvmCross.Commands;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.WorkManager.Hints;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public interface IUserProfileViewModel : IMxpViewModel
    {
        UserProfileContextMenu ContextMenu { get; }

        IMvxAsyncCommand<bool> DiscardChangesCommand { get; }

        StartupView StartupView { get; }

        bool IsAddUserProfile { get; }

        IMvxCommand NextCommand { get; }

        IMvxAsyncCommand SaveUserProfileCommand { get; }

        IMvxCommand ShowHelpCommand { get; }

        Models.UserProfile UserProfile { get; }

        string Title { get; }
    }
}

/*
 * Contract for a main view model that exposes settable commands to open help, settings, shared
 * documents, the user profile and its connections. It also has an async command to switch
 * connection and a settable StartupView.
 */
using MvvmCross.Commands;
using VelnoVel.Mobile.Core.ViewModels;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public interface IMainViewModel : IMxpViewModel
    {
        IMvxCommand ShowHelpCommand { get; set; }
        IMvxCommand ShowSettingsCommand { get; set; }
        IMvxCommand ShowSharedDocumentsCommand { get; set; }
        IMvxCommand ShowUserProfileCommand { get; set; }
        IMvxCommand ShowUserProfileConnectionsCommand { get; set; }
        StartupView StartupView { get; set; }
        IMvxAsyncCommand SwitchConnectionCommand { get; set; }
    }
}

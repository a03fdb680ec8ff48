/*
 * Contract over an IAppSettings object. It offers async commands for the feedback disclaimer, the
 * sync-off alert, sync profile reset, emailing logs, deleting user data and the privacy policy. It
 * also has a rate command that takes a string, and SaveSettingChanges as an explicit save call.
 */
using MvvmCross.Commands;
using VelnoVel.Mobile.Core.ViewModels;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public interface ISettingsViewModel : IMxpViewModel
    {
        IAppSettings Settings { get; }
            
        IMvxAsyncCommand<bool> ShowFeedbackDisclaimerCommand { get; }

        IMvxAsyncCommand ShowTurnSyncOffAlertCommand { get; }

        IMvxAsyncCommand ResetSyncProfileCommand { get; }
        IMvxAsyncCommand EmailDeviceLogsCommand { get; }
        IMvxAsyncCommand DeleteUserDataCommand { get; }
        IMvxAsyncCommand ShowPrivacyPolicyCommand { get; }
        IMvxCommand<string> RateThisAppCommand { get; }
        IMvxCommand ShowRecentChangesCommand { get; }

        void SaveSettingChanges();
    }
}

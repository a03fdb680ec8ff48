/*
 * Requests runtime camera, location, microphone and storage permissions through the
 * Plugin.Permissions API and reports whether each was granted. Each AllowUse method delegates to
 * the generic RequestPermissionAsync, logs the outcome, and on denial records an insights event
 * through Mxp.Insights. The storage variant also adds a message to the caller's notification list.
 * RequestPermissionAsync checks the current status first and prompts only when it is not granted.
 * Around the prompt it shows either an explanatory alert beforehand or a toast after a refusal,
 * never both.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using MvvmCross;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Notifications;
using VelnoVel.Mobile.Core.Notifications.Alerts;
using VelnoVel.Mobile.Core.Notifications.Toasts;
using VelnoVel.Mobile.WorkManager.Resources;

namespace VelnoVel.Mobile.WorkManager
{
    public class AppPermissions : IAppPermissions
    {
        /// <summary>
        /// Backing field for Permissions; it stays null until the first read or an assignment.
        /// </summary>
        private Plugin.Permissions.Abstractions.IPermissions _permissions;

        public AppPermissions(INotificationService notificationService)
        {
            NotificationService = notificationService;
        }

        public INotificationService NotificationService { get; }

        public Plugin.Permissions.Abstractions.IPermissions Permissions
        {
            // Falls back lazily to the plugin's shared CrossPermissions.Current instance;
            // assigning a value before the first read replaces it for every later request.
            get => _permissions ?? (_permissions = Plugin.Permissions.CrossPermissions.Current);
            set => _permissions = value;
        }

        public async Task<bool> AllowUseCameraAsync()
        {
            var granted = await RequestPermissionAsync<Plugin.Permissions.CameraPermission>(Plugin.Permissions.Abstractions.Permission.Camera);
            Mxp.Logger.Debug("Requested permission to use Camera: {0}", granted);
            if (!granted)
            {
                await Mxp.Insights.Track("CameraPermissionDenied", null);
            }
            return granted;
        }

        public async Task<bool> AllowUseLocationAsync()
        {
            var status = await RequestPermissionAsync<Plugin.Permissions.LocationPermission>(Plugin.Permissions.Abstractions.Permission.Location);
            Mxp.Logger.Debug("Requested permission to use GPS: {0}", status);
            if (!status)
            {
                await Mxp.Insights.Track("LocationPermissionDenied", null);
            }
            return status;
        }

        public async Task<bool> AllowUseMicrophoneAsync()
        {
            var status = await RequestPermissionAsync<Plugin.Permissions.MicrophonePermission>(Plugin.Permissions.Abstractions.Permission.Microphone);
            Mxp.Logger.Debug("Requested permission to use Microphone: {0}", status);
            if (!status)
            {
                await Mxp.Insights.Track("MicrophonePermissionDenied", null);
            }
            return status;
        }

        /// <summary>
        /// When permission is denied, the storage message is added to results before the denial is
        /// tracked, so results must not be null in that case.
        /// </summary>
        public async Task<bool> AllowUseStorageAsync(Notification results)
        {
            var status = await RequestPermissionAsync<Plugin.Permissions.StoragePermission>(Plugin.Permissions.Abstractions.Permission.Storage);
            Mxp.Logger.Debug($"DocumentLauncher: Requested permission to use storage. Granted={status}");
            if (!status)
            {
                results.Add(new NotificationItem(AppResources.MessagePermissionStorage));
                await Mxp.Insights.Track("StoragePermissionDenied", null);
            }
            return status;
        }

        /// <summary>
        /// T picks the plugin permission class for the status check and the request, while
        /// permission names the same permission for the rationale query, the toast text and the
        /// error log, so the two must match. The method returns true only when the final status is
        /// Granted.
        /// </summary>
        public async Task<bool> RequestPermissionAsync<T>(Plugin.Permissions.Abstractions.Permission permission)
            where T : Plugin.Permissions.BasePermission, new()
        {
            try
            {
                var status = await Permissions.CheckPermissionStatusAsync<T>();
                var requestPermissionRationaleShown = false;

                if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    // Picks the resource text that matches T; this text is used only if a
                    // rationale alert is shown.
                    string message = null;
                    if (typeof(T) == typeof(Plugin.Permissions.CameraPermission)) message = AppResources.MessagePermissionCamera;
                    else if (typeof(T) == typeof(Plugin.Permissions.LocationPermission)) message = AppResources.MessagePermissionLocation;
                    else if (typeof(T) == typeof(Plugin.Permissions.StoragePermission)) message = AppResources.MessagePermissionStorage;
                    else if (typeof(T) == typeof(Plugin.Permissions.MicrophonePermission)) message = AppResources.MessagePermissionMicrophone;

                    // The platform decides whether an explanation should come before the prompt;
                    // when it should, the app name fills the message's first placeholder and the
                    // result is shown as an alert.
                    if (await Permissions.ShouldShowRequestPermissionRationaleAsync(permission))
                    {
                        var text = string.Format(CultureInfo.CurrentUICulture, message, "Work Manager");
                        await NotificationService.ShowNotificationAsync<Alert>(new Alert(text));
                        requestPermissionRationaleShown = true;
                    }

                    status = await Permissions.RequestPermissionAsync<T>();
                    // The toast appears only when the request was refused and no alert was shown
                    // before it, so the user gets at most one explanation.
                    if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted && !requestPermissionRationaleShown)
                    {
                        // The permission enum value fills the resource's placeholder, formatted
                        // with the invariant culture.
                        var msg = new ToastNotification(string.Format(CultureInfo.InvariantCulture, AppResources.PermissionRequiredToCompleteAction, permission));
                        await NotificationService.ShowToastAsync<ToastNotification>(msg);
                    }
                }
                return status == Plugin.Permissions.Abstractions.PermissionStatus.Granted;
            }
            catch (Exception ex)
            {
                // Any failure while checking, prompting or showing notifications is logged and
                // reported as not granted instead of being rethrown.
                var msg = $"Error while requesting {permission} permissions";
                Mxp.Logger.Error(ex, msg);
                return false;
            }
        }
    }
}

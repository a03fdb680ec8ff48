/*
 * Declares permission checks that each resolve to a bool, exposing the notification service and a
 * settable IPermissions instance; only the storage check takes a Notification argument.
 */
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using VelnoVel.Core;
using VelnoVel.Mobile.Core.Notifications;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager
{
    public interface IAppPermissions
    {
        INotificationService NotificationService { get; }

        IPermissions Permissions { get; set; }

        Task<bool> AllowUseCameraAsync();

        Task<bool> AllowUseLocationAsync();

        Task<bool> AllowUseMicrophoneAsync();

        Task<bool> AllowUseStorageAsync(Notification results);

        /// <summary>
        /// T must derive from BasePermission and have a parameterless constructor, so an
        /// implementation can create it with new T().
        /// </summary>
        Task<bool> RequestPermissionAsync<T>(Permission permission) where T : BasePermission, new();
    }
}

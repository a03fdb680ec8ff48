using System;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.Core.Notifications.Progress
{
    /// <summary>
    /// Shows, updates and hides the progress indicator for a progress notification.
    /// </summary>
    public interface IProgressNotificationPresenter : IDisposable
    {
        Task ShowProgress<T>(T notification) where T : ProgressNotification;

        Task UpdateProgress<T>(T notification) where T : ProgressNotification;

        Task HideProgress<T>(T notification) where T : ProgressNotification;
    }
}

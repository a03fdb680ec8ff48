using System.Threading.Tasks;

namespace VelnoVel.Mobile.Core.Notifications.Toasts
{
    /// <summary>
    /// A short message shown for a while without interrupting the user.
    /// </summary>
    public interface IToastNotification : INotification
    {
        ToastDuration Duration { get; }
    }

    public interface IToastNotificationPresenter<T> where T : IToastNotification
    {
        Task ShowAsync(T toast);
    }

    public enum ToastDuration
    {
        Short,
        Medium,
        Long
    }
}

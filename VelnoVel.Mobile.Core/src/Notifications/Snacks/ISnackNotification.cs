using System.Threading.Tasks;

namespace VelnoVel.Mobile.Core.Notifications.Snacks
{
    /// <summary>
    /// A message bar with an optional action; Dismiss hides it once shown.
    /// </summary>
    public interface ISnackNotification : INotification
    {
        void Dismiss();
    }

    public interface ISnackNotificationPresenter
    {
        Task ShowAsync(ISnackNotification snack);

        ISnackNotification CreateSnack(string message, SnackDuration duration, SnackCommand command = null);
    }

    public enum SnackDuration
    {
        Short,
        Medium,
        Long
    }
}

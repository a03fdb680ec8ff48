using System.Threading.Tasks;
using VelnoVel.Mobile.Core.Notifications.Alerts;
using VelnoVel.Mobile.Core.Notifications.Confirmations;
using VelnoVel.Mobile.Core.Notifications.Input;
using VelnoVel.Mobile.Core.Notifications.Snacks;
using VelnoVel.Mobile.Core.Notifications.Toasts;

namespace VelnoVel.Mobile.Core.Notifications
{
    /// <summary>
    /// Shows notifications through the presenter registered for each notification type.
    /// </summary>
    public interface INotificationService
    {
        ISnackNotificationPresenter GetSnackPresenter();
        IToastNotificationPresenter<T> GetToastPresenter<T>() where T : IToastNotification;
        INotificationPresenter<T> GetNotificationPresenter<T>() where T : INotification;
        ISingleOptionPromptPresenter GetSingleOptionPromptPresenter();
        IInputPromptPresenter<T> GetInputPromptPresenter<T>() where T : IInputPrompt;
        IConfirmationPresenter<T> GetConfirmationPresenter<T>() where T : IConfirmation;

        /// <summary>
        /// Completes when the user has answered; the confirmation returned carries the answer.
        /// </summary>
        Task<T> ShowConfirmationAsync<T>(T confirmation) where T : IConfirmation;
        Task ShowSnackAsync<T>(T snack) where T : ISnackNotification;
        Task<T> ShowInputPromptAsync<T>(T input) where T : IInputPrompt;
        Task ShowNotificationAsync<T>(T notification) where T : INotification;
        Task<SingleOptionPromptResult> ShowSingleOptionPromptAsync<T>(T input) where T : ISingleOptionPrompt;
        Task ShowToastAsync<T>(T toast) where T : IToastNotification;
    }

    /// <summary>
    /// Something shown to the user with a message.
    /// </summary>
    public interface INotification
    {
        string Message { get; }
    }

    public interface INotificationPresenter<T> where T : INotification
    {
        Task ShowAsync(T notification);
    }
}

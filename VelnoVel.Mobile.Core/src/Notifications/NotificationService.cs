/*
 * Central entry point for user notifications. Each Show method logs a debug line, resolves a
 * presenter from the IoC container and returns that presenter's task. Presenters are not cached,
 * so every call resolves again. The generic lookups resolve the presenter interface closed over
 * the static type argument T, so the type the caller passes decides which registration is used.
 */
using System.Threading.Tasks;
using VelnoVel.Core.Logging;
using VelnoVel.Mobile.Core.Notifications.Alerts;
using VelnoVel.Mobile.Core.Notifications.Confirmations;
using VelnoVel.Mobile.Core.Notifications.Input;
using VelnoVel.Mobile.Core.Notifications.Snacks;
using VelnoVel.Mobile.Core.Notifications.Toasts;

namespace VelnoVel.Mobile.Core.Notifications
{
    public class NotificationService : INotificationService
    {
        public NotificationService(ILogger logger)
        {
            Logger = logger;
        }

        public ILogger Logger { get; private set; }

        public ISnackNotificationPresenter GetSnackPresenter()
        {
            // The snack presenter is not generic, so one registration serves every snack.
            return Mxp.IoC.Resolve<ISnackNotificationPresenter>();
        }

        /// <inheritdoc />
        public IToastNotificationPresenter<T> GetToastPresenter<T>() where T : IToastNotification
        {
            // Toasts, unlike snacks, resolve a presenter per toast type.
            return Mxp.IoC.Resolve<IToastNotificationPresenter<T>>();
        }

        /// <inheritdoc />
        public INotificationPresenter<T> GetNotificationPresenter<T>() where T : INotification
        {
            return Mxp.IoC.Resolve<INotificationPresenter<T>>();
        }

        /// <inheritdoc />
        public ISingleOptionPromptPresenter GetSingleOptionPromptPresenter()
        {
            return Mxp.IoC.Resolve<ISingleOptionPromptPresenter>();
        }

        /// <inheritdoc />
        public IInputPromptPresenter<T> GetInputPromptPresenter<T>() where T : IInputPrompt
        {
            return Mxp.IoC.Resolve<IInputPromptPresenter<T>>();
        }

        /// <inheritdoc />
        public IConfirmationPresenter<T> GetConfirmationPresenter<T>() where T : IConfirmation
        {
            return Mxp.IoC.Resolve<IConfirmationPresenter<T>>();
        }

        /// <inheritdoc />
        public Task<T> ShowConfirmationAsync<T>(T confirmation) where T : IConfirmation
        {
            Logger.Debug("Mxp: Awaiting Confirmation {0}", confirmation.Message);

            var confirmationPresenter = this.GetConfirmationPresenter<T>();

            // The presenter's task is returned without awaiting. Failures inside ShowAsync reach
            // whoever awaits the result, while an exception from the resolve call is thrown
            // directly from this method.
            return confirmationPresenter.ShowAsync(confirmation);
        }

        /// <inheritdoc />
        public Task ShowSnackAsync<T>(T snack) where T : ISnackNotification
        {
            Logger.Debug("Mxp: Showing Toast Notification {0}", snack.Message);

            var snackPresenter = GetSnackPresenter();

            return snackPresenter.ShowAsync(snack);
        }

        /// <inheritdoc />
        public Task<T> ShowInputPromptAsync<T>(T input) where T : IInputPrompt
        {
            Logger.Debug("Mxp: Showing Input Prompt {0}", input.Message);

            var inputPromptPresenter = this.GetInputPromptPresenter<T>();

            return inputPromptPresenter.ShowAsync(input);
        }

        /// <inheritdoc />
        public Task ShowNotificationAsync<T>(T notification) where T : INotification
        {
            Logger.Debug("Mxp: Showing Notification {0}", notification.Message);

            var notificationPresenter = this.GetNotificationPresenter<T>();

            return notificationPresenter.ShowAsync(notification);
        }

        /// <inheritdoc />
        public Task<SingleOptionPromptResult> ShowSingleOptionPromptAsync<T>(T input) where T : ISingleOptionPrompt
        {
            Logger.Debug("Mxp: Showing Single Select Prompt {0}", input.Title);

            // The single-option presenter is not generic, so T here only constrains the argument
            // and plays no part in choosing the presenter.
            var singleSelectPresenter = GetSingleOptionPromptPresenter();

            return singleSelectPresenter.ShowAsync(input);
        }

        /// <inheritdoc />
        public Task ShowToastAsync<T>(T toast) where T : IToastNotification
        {
            Logger.Debug("Mxp: Showing Toast Notification {0}", toast.Message);

            var toastPresenter = this.GetToastPresenter<T>();

            return toastPresenter.ShowAsync(toast);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelnoVel.Core;
using VelnoVel.Mobile.Core.Models;
using VelnoVel.Mobile.Core.Navigation;
using VelnoVel.Mobile.Core.Notifications;
using VelnoVel.Mobile.Core.Notifications.Alerts;
using VelnoVel.Mobile.Core.Notifications.Confirmations;
using VelnoVel.Mobile.Core.Notifications.Input;
using VelnoVel.Mobile.Core.Notifications.Progress;
using VelnoVel.Mobile.Core.Notifications.Toasts;
using VelnoVel.Mobile.Core.Views;

namespace VelnoVel.Mobile.Core.ViewModels
{
    /// <summary>
    /// Base of the app's view models: the view-model life (see IMxpViewModel), notifications shown to the user through
    /// the notification service, presentation hints passed to the views and closing through navigation.
    /// </summary>
    public abstract class MxpViewModel : BindableObject, IMxpViewModel
    {
        private BindableValidator _validator;
        private bool _eventsSubscribed;
        private bool _disposed;

        /// <summary>
        /// Validates the model being edited; null when the view model validates nothing.
        /// </summary>
        public BindableValidator Validator
        {
            get => _validator;
            set => SetProperty(ref _validator, value);
        }

        protected INotificationService NotificationService => Mxp.IoC.Resolve<INotificationService>();

        public virtual void Initialise(IMxpBundle parameters)
        {
        }

        public virtual void LoadState(IMxpBundle state)
        {
        }

        public virtual void SaveState(IMxpBundle state)
        {
        }

        public virtual Task StartAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Runs OnSubscribeEvents unless the events are subscribed already.
        /// </summary>
        public void SubscribeEvents()
        {
            if (_eventsSubscribed)
            {
                return;
            }
            OnSubscribeEvents();
            _eventsSubscribed = true;
        }

        public void UnsubscribeEvents()
        {
            if (!_eventsSubscribed)
            {
                return;
            }
            OnUnsubscribeEvents();
            _eventsSubscribed = false;
        }

        /// <summary>
        /// Navigates with the request OnClose returns (by default back from the current view).
        /// </summary>
        public void Close()
        {
            var request = OnClose();
            if (request != null)
            {
                Mxp.IoC.Resolve<INavigationService>().Navigate(request);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Passes the hint to the views through the view presenter; without a presenter (no UI) it is dropped.
        /// </summary>
        protected void ChangePresentation(IMxpPresentationHint hint)
        {
            if (Mxp.IoC.TryResolve(out IMxpViewPresenter presenter))
            {
                presenter.ChangePresentation(hint);
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed && disposing)
            {
                UnsubscribeEvents();
            }
            _disposed = true;
        }

        protected virtual NavigationRequest OnClose()
        {
            return GoBackNavigationRequest.Empty();
        }

        protected virtual void OnSubscribeEvents()
        {
        }

        protected virtual void OnUnsubscribeEvents()
        {
        }

        #region Notifications

        protected Task ShowAlertAsync(Alert alert)
        {
            return NotificationService.ShowNotificationAsync(alert);
        }

        protected Task ShowAlertAsync(string message)
        {
            return ShowAlertAsync(new Alert(message));
        }

        protected Task ShowAlertAsync(string message, string title)
        {
            return ShowAlertAsync(new Alert(message, title));
        }

        /// <summary>
        /// The alert's title comes from the severity.
        /// </summary>
        protected Task ShowAlertAsync(string message, AlertSeverity severity)
        {
            return ShowAlertAsync(Alert.WithSeverity(message, severity));
        }

        /// <summary>
        /// Shows the errors of the results, one a line, as an error alert.
        /// </summary>
        protected Task ShowErrorsAlertAsync(Notification results)
        {
            return ShowErrorsAlertAsync(results.Where(item => item.Severity == SeverityType.Error).Select(item => item.Message));
        }

        protected Task ShowErrorsAlertAsync(IEnumerable<string> errors)
        {
            return ShowErrorsAlertAsync(string.Join(Environment.NewLine, errors));
        }

        protected Task ShowErrorsAlertAsync(string errors)
        {
            return ShowAlertAsync(errors, AlertSeverity.Error);
        }

        protected Task ShowToastAsync(string message)
        {
            return ShowToastAsync(new ToastNotification(message));
        }

        protected Task ShowToastAsync(ToastNotification toast)
        {
            return NotificationService.ShowToastAsync(toast);
        }

        /// <summary>
        /// Asks the question with the given buttons and returns the button chosen.
        /// </summary>
        protected async Task<ConfirmationButtonResult> ShowConfirmationAsync(string message, string title = null, ConfirmationButton buttons = ConfirmationButton.YesNo)
        {
            if (buttons == ConfirmationButton.OkCancel)
            {
                var okCancel = await ShowConfirmationAsync(new OkCancelConfirmation(message, title));
                return okCancel.Confirmed ? ConfirmationButtonResult.Ok : ConfirmationButtonResult.Cancel;
            }

            var yesNo = await ShowConfirmationAsync(new YesNoConfirmation(message, title));
            return yesNo.Confirmed ? ConfirmationButtonResult.Yes : ConfirmationButtonResult.No;
        }

        protected Task<T> ShowConfirmationAsync<T>(T confirmation) where T : IConfirmation
        {
            return NotificationService.ShowConfirmationAsync(confirmation);
        }

        protected Task<T> ShowInputPromptAsync<T>(T inputPrompt) where T : IInputPrompt
        {
            return NotificationService.ShowInputPromptAsync(inputPrompt);
        }

        protected Task<SingleOptionPromptResult> ShowSingleOptionPromptAsync(SingleOptionPrompt prompt)
        {
            return NotificationService.ShowSingleOptionPromptAsync(prompt);
        }

        /// <summary>
        /// Shows a spinner with the message until the returned object is dismissed or disposed.
        /// </summary>
        protected IMxpViewProgressUpdate ShowProgressSpinner(string message)
        {
            return new ProgressSpinner(ProgressNotification.Spinner(message));
        }

        private sealed class ProgressSpinner : IMxpViewProgressUpdate
        {
            private readonly ProgressNotification _notification;
            private IProgressNotificationPresenter _presenter;

            public ProgressSpinner(ProgressNotification notification)
            {
                _notification = notification;
                if (Mxp.IoC.TryResolve(out _presenter))
                {
                    _presenter.ShowProgress(_notification);
                }
            }

            public void Dismiss()
            {
                var presenter = _presenter;
                _presenter = null;
                presenter?.HideProgress(_notification);
            }

            public void Dispose() => Dismiss();
        }

        #endregion
    }
}

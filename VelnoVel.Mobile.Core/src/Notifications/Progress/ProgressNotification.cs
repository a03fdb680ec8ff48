/*
 * Models a progress indicator whose message and value are set through BindableObject's SetProperty
 * for binding, so a view can follow the work. Instances come only from the two factories:
 * ProgressBar for a determinate bar and Spinner for an indeterminate one. The indeterminate flag
 * cannot change afterwards.
 */
using VelnoVel.Mobile.Core.Models;

namespace VelnoVel.Mobile.Core.Notifications.Progress
{
    public class ProgressNotification : BindableObject, INotification
    {
        private string _message;
        private double _value;

        private ProgressNotification(string message, bool isIndeterminate)
        {
            Message = message;
            IsIndeterminate = isIndeterminate;
        }

        public string Message
        {
            get { return _message; }
            set { SetProperty(ref _message, value); }
        }

        public bool IsIndeterminate { get; private set; }

        public double Value
        {
            get { return _value; }
            set { SetProperty(ref _value, value); }
        }

        public static ProgressNotification ProgressBar(string message)
        {
            return new ProgressNotification(message, false);
        }

        public static ProgressNotification Spinner(string message)
        {
            return new ProgressNotification(message, true);
        }
    }
}

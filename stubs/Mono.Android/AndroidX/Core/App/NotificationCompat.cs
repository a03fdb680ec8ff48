// Stand-in for AndroidX.Core (Android host): NotificationCompat.Builder/BigTextStyle and NotificationManagerCompat
// (notifications go to the device's NotificationManager, i.e. HostDevice.Notifications).
using Android.App;
using Android.Content;

namespace AndroidX.Core.App
{
    public static class NotificationCompat
    {
        public const int PriorityMin = -2;
        public const int PriorityLow = -1;
        public const int PriorityDefault = 0;
        public const int PriorityHigh = 1;
        public const int PriorityMax = 2;
        public const string CategoryProgress = "progress";
        public const string CategoryError = "err";
        public const string CategoryService = "service";

        public abstract class Style : Java.Lang.Object
        {
            internal abstract void Apply(Notification notification);
        }

        public class BigTextStyle : Style
        {
            private string _bigText;
            private string _summary;

            public BigTextStyle BigText(string cs)
            {
                _bigText = cs;
                return this;
            }

            public BigTextStyle SetSummaryText(string cs)
            {
                _summary = cs;
                return this;
            }

            /// <summary>
            /// The title is ignored in this stub, unlike AndroidX, which shows it as the expanded
            /// notification's title.
            /// </summary>
            public BigTextStyle SetBigContentTitle(string title) => this;

            internal override void Apply(Notification notification)
            {
                notification.BigText = _bigText;
                notification.SummaryText = _summary;
            }
        }

        public class Builder : Java.Lang.Object
        {
            private readonly Notification _n = new Notification();
            private Style _style;

            public Builder(Context context, string channelId)
            {
                _n.ChannelId = channelId;
            }

            public Builder(Context context) : this(context, null)
            {
            }

            public Builder SetContentTitle(string title) { _n.ContentTitle = title; return this; }

            public Builder SetContentText(string text) { _n.ContentText = text; return this; }

            public Builder SetTicker(string tickerText) { _n.TickerText = tickerText; return this; }

            public Builder SetSmallIcon(int icon) { _n.SmallIcon = icon; return this; }

            public Builder SetColor(int argb) { _n.Color = argb; return this; }

            public Builder SetCategory(string category) { _n.Category = category; return this; }

            public Builder SetPriority(int pri) { _n.Priority = pri; return this; }

            public Builder SetDefaults(int defaults) { _n.Defaults = defaults; return this; }

            public Builder SetNumber(int number) { _n.Number = number; return this; }

            public Builder SetAutoCancel(bool autoCancel) { _n.AutoCancel = autoCancel; return this; }

            public Builder SetOngoing(bool ongoing) { _n.Ongoing = ongoing; return this; }

            public Builder SetWhen(long when) { _n.When = when; return this; }

            public Builder SetContentIntent(PendingIntent intent) { _n.ContentIntent = intent; return this; }

            public Builder SetDeleteIntent(PendingIntent intent) { _n.DeleteIntent = intent; return this; }

            public Builder SetStyle(Style style) { _style = style; return this; }

            public Builder SetProgress(int max, int progress, bool indeterminate)
            {
                _n.ProgressMax = max;
                _n.Progress = progress;
                _n.ProgressIndeterminate = indeterminate;
                return this;
            }

            public Builder AddAction(int icon, string title, PendingIntent intent)
            {
                _n.Actions.Add(new Notification.Action(icon, title, intent));
                return this;
            }

            /// <summary>
            /// Each call returns the same Notification, so later setter calls change notifications
            /// already built. AndroidX builds a new one on each call.
            /// </summary>
            public Notification Build()
            {
                _style?.Apply(_n);
                return _n;
            }
        }
    }

    public class NotificationManagerCompat : Java.Lang.Object
    {
        private NotificationManagerCompat()
        {
        }

        public static NotificationManagerCompat From(Context context) => new NotificationManagerCompat();

        public void Notify(int id, Notification notification) => NotificationManager.Instance.Notify(id, notification);

        /// <summary>
        /// The tag is dropped here, so tag "a" and tag "b" with the same id replace each other. On
        /// Android the tag and id together identify a notification.
        /// </summary>
        public void Notify(string tag, int id, Notification notification) => NotificationManager.Instance.Notify(id, notification);

        public void Cancel(int id) => NotificationManager.Instance.Cancel(id);

        public void CancelAll() => NotificationManager.Instance.CancelAll();

        /// <summary>
        /// Always true here; AndroidX asks the system whether this app's notifications are blocked.
        /// </summary>
        public bool AreNotificationsEnabled() => true;
    }
}

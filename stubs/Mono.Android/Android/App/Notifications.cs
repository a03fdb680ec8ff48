// Stand-in for Mono.Android (Android host): notifications and channels. Posted notifications are kept in
// HostDevice.Notifications (by id) so a host can show, tap or dismiss them.
using System;
using System.Collections.Generic;
using Android.Content;

namespace Android.App
{
    [Flags]
    public enum NotificationDefaults
    {
        All = -1,
        Sound = 1,
        Vibrate = 2,
        Lights = 4
    }

    public enum NotificationImportance
    {
        Unspecified = -1000,
        None = 0,
        Min = 1,
        Low = 2,
        Default = 3,
        High = 4,
        Max = 5
    }

    public enum NotificationPriority
    {
        Min = -2,
        Low = -1,
        Default = 0,
        High = 1,
        Max = 2
    }

    public class Notification : Java.Lang.Object
    {
        public string ChannelId { get; internal set; }

        public string ContentTitle { get; internal set; }

        public string ContentText { get; internal set; }

        public string BigText { get; internal set; }

        public string SummaryText { get; internal set; }

        public string TickerText { get; internal set; }

        public string Category { get; internal set; }

        public int SmallIcon { get; internal set; }

        public int Color { get; internal set; }

        public int Priority { get; internal set; }

        public int Defaults { get; internal set; }

        public int Number { get; internal set; }

        public bool AutoCancel { get; internal set; }

        public bool Ongoing { get; internal set; }

        public int ProgressMax { get; internal set; }

        public int Progress { get; internal set; }

        public bool ProgressIndeterminate { get; internal set; }

        public long When { get; internal set; } = DateTimeOffset.Now.ToUnixTimeMilliseconds();

        public PendingIntent ContentIntent { get; internal set; }

        public PendingIntent DeleteIntent { get; internal set; }

        public IList<Action> Actions { get; } = new List<Action>();

        public override string ToString() =>
            ContentTitle + (string.IsNullOrEmpty(ContentText) ? string.Empty : ": " + ContentText) + (ProgressIndeterminate ? " [in progress]" : ProgressMax > 0 ? $" [{Progress}/{ProgressMax}]" : string.Empty);

        public class Action : Java.Lang.Object
        {
            public Action(int icon, string title, PendingIntent intent)
            {
                Icon = icon;
                Title = title;
                ActionIntent = intent;
            }

            public int Icon { get; }

            public string Title { get; }

            public PendingIntent ActionIntent { get; }
        }
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }

        public string Name { get; set; }

        public string Description { get; set; }

        public NotificationImportance Importance { get; set; }

        public bool CanShowBadge { get; private set; } = true;

        private bool Lights { get; set; }

        private bool Vibration { get; set; }

        public void SetShowBadge(bool showBadge) => CanShowBadge = showBadge;

        public void EnableLights(bool lights) => Lights = lights;

        public void EnableVibration(bool vibration) => Vibration = vibration;

        public bool ShouldShowLights() => Lights;

        public bool ShouldVibrate() => Vibration;
    }

    public class NotificationManager : Java.Lang.Object
    {
        internal static readonly NotificationManager Instance = new NotificationManager();
        private readonly Dictionary<string, NotificationChannel> _channels = new Dictionary<string, NotificationChannel>();

        private NotificationManager()
        {
        }

        public const string ExtraNotificationChannelId = "android.provider.extra.CHANNEL_ID";

        /// <summary>Creates the channel; for an existing id only name and description change (as on Android).</summary>
        public void CreateNotificationChannel(NotificationChannel channel)
        {
            lock (_channels)
            {
                if (_channels.TryGetValue(channel.Id, out var existing))
                {
                    existing.Name = channel.Name;
                    existing.Description = channel.Description;
                    return;
                }

                _channels[channel.Id] = channel;
            }
        }

        public NotificationChannel GetNotificationChannel(string channelId)
        {
            lock (_channels)
                return _channels.TryGetValue(channelId, out var c) ? c : null;
        }

        public void DeleteNotificationChannel(string channelId)
        {
            lock (_channels)
                _channels.Remove(channelId);
        }

        /// <summary>Posts (or replaces) the notification with that id; a channel switched off (importance None) drops it.</summary>
        public void Notify(int id, Notification notification)
        {
            // A null or unknown channel id still posts here, whereas Android 8 and later refuses
            // to post a notification to a channel that does not exist.
            var channel = notification.ChannelId == null ? null : GetNotificationChannel(notification.ChannelId);
            if (channel?.Importance == NotificationImportance.None)
                return;
            lock (HostDevice.Notifications)
                HostDevice.Notifications[id] = notification;
        }

        /// <summary>
        /// The tag is dropped here, so notifications that differ only by tag replace one another;
        /// Android keys them by tag and id together.
        /// </summary>
        public void Notify(string tag, int id, Notification notification) => Notify(id, notification);

        public void Cancel(int id)
        {
            lock (HostDevice.Notifications)
                HostDevice.Notifications.Remove(id);
        }

        public void CancelAll()
        {
            lock (HostDevice.Notifications)
                HostDevice.Notifications.Clear();
        }

        /// <summary>
        /// Always true in this stub; Android reports whether the user has blocked the app's
        /// notifications.
        /// </summary>
        public bool AreNotificationsEnabled() => true;
    }
}

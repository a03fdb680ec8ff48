/*
 * Seeds first-run settings: sync every 15 minutes on any network, feedback and alerts on, and
 * images resized to medium. The settings passed in must be an AppSettings instance, because they
 * are cast directly.
 */
using VelnoVel.Mobile.Core;

namespace VelnoVel.Mobile.WorkManager
{
    public class AppSettingsDefaults : IMxpAppSettingsDefaults
    {
        public const int DefaultSyncIntervalMinutes = 15;

        public void InsertDefaults(IMxpAppSettings settings)
        {
            var st = (AppSettings)settings;
            st.SyncOn = true;
            st.SyncIntervalMinutes = DefaultSyncIntervalMinutes;
            st.SyncWifiOnly = false;
            st.FeedbackOn = true;
            st.AlertsOn = true;

            st.ResizeImages = true;
            st.ImageSize = Plugin.Media.Abstractions.PhotoSize.Medium;
        }
    }
}

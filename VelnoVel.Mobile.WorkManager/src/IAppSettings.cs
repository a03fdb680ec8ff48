/*
 * Declares the app's settings on top of IMxpAppSettings with change notification; sync, alert,
 * feedback and image options are read-write, and SyncDocumentsWifiOnly and HelpPagesShown are
 * read-only.
 */
using Plugin.Media.Abstractions;
using VelnoVel.Mobile.Core;
using System.Collections.Generic;
using System.ComponentModel;

namespace VelnoVel.Mobile.WorkManager
{
    public interface IAppSettings : IMxpAppSettings, INotifyPropertyChanged
    {
        bool FeedbackOn { get; set; }

        int SyncIntervalMinutes { get; set; }

        bool SyncOn { get; set; }

        bool SyncWifiOnly { get; set; }

        bool SyncDocumentsWifiOnly { get; }

        bool AlertsOn { get; set; }

        bool AlertsPlaySound { get; set; }

        bool AlertsVibrate { get; set; }

        bool ResizeImages { get; set; }

        PhotoSize ImageSize { get; set; }

        /// <summary>
        /// Help pages appear here as int values, while IApp's help methods take HelpPage.
        /// </summary>
        IEnumerable<int> HelpPagesShown { get; }
    }
}

/*
 * Keeps the app's user preferences on top of MxpAppSettings, reading each one through ReadSetting
 * with a default and writing through WriteSetting or the settings store directly. Most boolean and
 * interval getters re-read the stored value on every access and keep the result in a backing
 * field. Help-page tracking keeps HelpPage values as ints: reading HelpPagesShown reloads that
 * list from the store, and every change writes the whole list back and calls Save.
 */
using System.Collections.Generic;
using System.Linq;
using Plugin.Media.Abstractions;
using VelnoVel.Core.Logging;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Platform;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager
{
    public class AppSettings : MxpAppSettings, IAppSettings
    {
        private bool _alertsOn;
        private bool _alertSound;
        private bool _alertVibrate;

        private bool _resizeImages;
        private PhotoSize? _imageSize;

        private int _syncIntervalMinutes;
        private bool _syncOn;
        private bool _syncWifiOnly;

        /// <summary>
        /// Cached list of shown HelpPage values as ints; every read of HelpPagesShown replaces it,
        /// and the Mark and Clear methods change it in place.
        /// </summary>
        private List<int> _helpPagesShown;

        public AppSettings(ISettingsStore settingStore)
            : base(settingStore, "Work Manager")
        {
            _helpPagesShown = new List<int>();
        }

        public bool AlertsOn
        {
            get => _alertsOn = ReadSetting(nameof(AlertsOn), false);
            set => WriteSetting(ref _alertsOn, value);
        }

        public bool AlertsPlaySound
        {
            get => _alertSound = ReadSetting(nameof(AlertsPlaySound), false);
            set => WriteSetting(ref _alertSound, value);
        }

        public bool AlertsVibrate
        {
            get => _alertVibrate = ReadSetting(nameof(AlertsVibrate), false);
            set => WriteSetting(ref _alertVibrate, value);
        }

        public bool ResizeImages
        {
            get => _resizeImages = ReadSetting(nameof(ResizeImages), false);
            set => WriteSetting(ref _resizeImages, value);
        }

        public IEnumerable<int> HelpPagesShown
            => _helpPagesShown = ReadSetting(nameof(HelpPagesShown), new List<int>());

        public PhotoSize ImageSize
        {
            get
            {
                // Loaded from the store only once, and later reads use the cached value. If no
                // value is stored the result is Medium; otherwise the stored int is cast back to
                // PhotoSize.
                if (_imageSize == null)
                {
                    var sz = ReadSetting<int?>(nameof(ImageSize), null);
                    _imageSize = sz == null ? PhotoSize.Medium : (PhotoSize)sz.Value;
                }
                return _imageSize.Value;
            }
            set
            {
                // Writes to the store only when the value changes, storing it as its int value.
                if (_imageSize != value)
                {
                    _imageSize = value;
                    SettingsStore.InsertOrUpdate(nameof(ImageSize), (int)_imageSize);
                }
            }
        }

        public bool FeedbackOn
        {
            // Maps directly onto the base class's TrackInsights setting and has no storage of its
            // own.
            get => TrackInsights;
            set => TrackInsights = value;
        }

        public bool SyncDocumentsWifiOnly => false;

        public int SyncIntervalMinutes
        {
            get => _syncIntervalMinutes = ReadSetting(nameof(SyncIntervalMinutes), 0);
            set => WriteSetting(ref _syncIntervalMinutes, value);
        }

        public bool SyncOn
        {
            get => _syncOn = ReadSetting(nameof(SyncOn), false);
            set => WriteSetting(ref _syncOn, value);
        }

        public bool SyncWifiOnly
        {
            get => _syncWifiOnly = ReadSetting(nameof(SyncWifiOnly), false);
            set => WriteSetting(ref _syncWifiOnly, value);
        }

        protected override LogLevel GetDefaultLogLevel() => LogLevel.Info;

        public void ClearHelpPagesShown()
        {
            _helpPagesShown.Clear();
            WriteHelpPagesShown();
        }

        public bool HasShownHelpPage(HelpPage page)
        {
            // Goes through the HelpPagesShown property, so each check first reloads the cached
            // list from the store.
            return HelpPagesShown.Any(x => x == (int)page);
        }

        public void MarkAllHelpPages(bool shown)
        {
            _helpPagesShown.Clear();
            if (shown)
            {
                // Marking all as shown fills the list with every HelpPage value; marking all as
                // not shown leaves it empty.
                _helpPagesShown.AddRange(System.Enum.GetValues(typeof(HelpPage)).Cast<int>());
            }
            WriteHelpPagesShown();
        }

        public void MarkHelpPage(HelpPage page, bool shown)
        {
            // HasShownHelpPage reloads the list before the Add or Remove, so the change applies to
            // the stored list. Nothing is written when the page is already in the requested state.
            if (shown && !HasShownHelpPage(page))
            {
                _helpPagesShown.Add((int)page);
                WriteHelpPagesShown();
            }
            else if (!shown && HasShownHelpPage(page))
            {
                _helpPagesShown.Remove((int)page);
                WriteHelpPagesShown();
            }
        }

        private void WriteHelpPagesShown()
        {
            SettingsStore.InsertOrUpdate(nameof(HelpPagesShown), _helpPagesShown);
            Save();
        }
    }
}

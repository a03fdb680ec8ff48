namespace VelnoVel.Mobile.Core
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;

    using VelnoVel.Core.Logging;
    using VelnoVel.Mobile.Core.Platform;

    /// <summary>
    /// Settings kept in the platform settings store, each under its property name. Writes go to the store at once;
    /// Save persists them.
    /// </summary>
    public abstract class MxpAppSettings : IMxpAppSettings
    {
        private string _version;
        private string _logLevel;
        private bool _trackInsights;

        protected MxpAppSettings(ISettingsStore settingsStore, string name)
        {
            SettingsStore = settingsStore;
            Name = name;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name { get; }

        public virtual string SupportEmail => null;

        /// <summary>
        /// The app version the settings were last saved by; null before the first launch completed.
        /// </summary>
        public string Version
        {
            get => _version = ReadSetting(nameof(Version), (string)null);
            set => WriteSetting(ref _version, value);
        }

        /// <summary>
        /// Stored as the level's name, as a settings screen list keeps it.
        /// </summary>
        public LogLevel LogLevel
        {
            get
            {
                _logLevel = ReadSetting(nameof(LogLevel), GetDefaultLogLevel().ToString());
                return Enum.TryParse(_logLevel, out LogLevel level) ? level : GetDefaultLogLevel();
            }
            set => WriteSetting(ref _logLevel, value.ToString());
        }

        public bool TrackInsights
        {
            get => _trackInsights = ReadSetting(nameof(TrackInsights), false);
            set => WriteSetting(ref _trackInsights, value);
        }

        protected ISettingsStore SettingsStore { get; }

        public void Save()
        {
            SettingsStore.Save();
        }

        protected virtual LogLevel GetDefaultLogLevel() => LogLevel.Warn;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The stored value, or defaultValue when the key has none.
        /// </summary>
        protected T ReadSetting<T>(string key, T defaultValue)
        {
            return SettingsStore.TryGetValue(key, out T value, defaultValue) ? value : defaultValue;
        }

        /// <summary>
        /// Stores the value under the calling property's name when it differs from the field, and raises the change.
        /// </summary>
        protected bool WriteSetting<T>(ref T field, T value, [CallerMemberName] string key = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value) && SettingsStore.Contains(key))
            {
                return false;
            }

            field = value;
            SettingsStore.InsertOrUpdate(key, value);
            OnPropertyChanged(key);
            return true;
        }
    }
}

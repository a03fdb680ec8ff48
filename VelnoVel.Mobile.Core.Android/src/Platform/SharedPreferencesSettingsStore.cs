/*
 * Backs the settings store with the app's default Android shared preferences. The preferences and
 * one editor are held in static properties, so every store, reader and writer shares them, and
 * each new store replaces them. Puts, removals and clears are only staged on the editor and reach
 * storage when OnSave commits it. Reads and Contains go straight to the committed preferences. A
 * DateTime is stored as its tick count in a long, and an object as a JSON string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Android.App;
using Android.Content;
using VelnoVel.Mobile.Core.Serialization;
using AndroidX.Preference;

namespace VelnoVel.Mobile.Core.Platform
{
    public class SharedPreferencesSettingsStore : SettingsStoreBase
    {
        private ISettingsReader _reader;
        private ISettingsWriter _writer;

        public SharedPreferencesSettingsStore()
        {
            SharedPreferences = global::AndroidX.Preference.PreferenceManager.GetDefaultSharedPreferences(Application.Context);
            SharedPreferencesEditor = SharedPreferences.Edit();
        }

        /// <summary>
        /// The reader and writer are created on first use and then reused by this instance.
        /// </summary>
        public override ISettingsReader Reader => _reader ?? (_reader = new SharedPreferencesReader());

        /// <summary>
        /// The writer is given this store so each Put can report prior existence through the base
        /// class's Contains.
        /// </summary>
        public override ISettingsWriter Writer => _writer ?? (_writer = new SharedPreferencesWriter(this));

        private static ISharedPreferences SharedPreferences { get; set; }

        private static ISharedPreferencesEditor SharedPreferencesEditor { get; set; }

        public override string ToString()
        {
            var stringBuilder = new StringBuilder();
            // All yields every committed key with its value. Changes that are staged but not yet
            // saved do not appear.
            var data = SharedPreferences.All;
            foreach (var dataItem in data)
            {
                stringBuilder.AppendLine(string.Format(CultureInfo.InvariantCulture, "Key={0}; Value={1}", dataItem.Key, dataItem.Value));
            }

            return stringBuilder.ToString();
        }

        protected override void OnClear()
        {
            // Clear is staged only. Until OnSave commits, Contains and every read still return the
            // old values.
            SharedPreferencesEditor.Clear();
        }

        protected override bool OnContains(string key)
        {
            return SharedPreferences.Contains(key);
        }

        protected override void OnRemove(string key)
        {
            SharedPreferencesEditor.Remove(key);
        }

        protected override void OnSave()
        {
            // Commit writes all staged puts, removals and clears to storage synchronously.
            SharedPreferencesEditor.Commit();
        }

        private class SharedPreferencesReader : ISettingsReader
        {
            public bool GetBoolean(string key, bool @default = false)
            {
                return SharedPreferences.GetBoolean(key, @default);
            }

            public DateTime GetDateTime(string key, DateTime @default = default(DateTime))
            {
                // DateTime ticks are never negative, so a -1 from GetLong can only mean the key is
                // absent, and the default is returned.
                var sinceEpoch = SharedPreferences.GetLong(key, -1);
                if (sinceEpoch == -1L)
                {
                    return @default;
                }

                // The long is read back as ticks, matching PutDateTime. The result has Unspecified
                // Kind, so a Utc or Local kind is not restored.
                return new DateTime(sinceEpoch);
            }

            public float GetFloat(string key, float @default = 0)
            {
                return SharedPreferences.GetFloat(key, @default);
            }

            public int GetInt(string key, int @default = 0)
            {
                return SharedPreferences.GetInt(key, @default);
            }

            public T GetJsonObject<T>(string key, T @default = default(T))
            {
                // A missing key yields null, and that null is passed to DecodeFromJson together
                // with the default.
                var value = SharedPreferences.GetString(key, null);
                return value.DecodeFromJson(@default);
            }

            public long GetLong(string key, long @default = 0)
            {
                return SharedPreferences.GetLong(key, @default);
            }

            public string GetString(string key, string @default = null)
            {
                return SharedPreferences.GetString(key, @default);
            }
        }

        /// <summary>
        /// Each Put first checks whether the key exists and then stages the new value on the shared
        /// editor. It returns whether the key existed before the write.
        /// </summary>
        private class SharedPreferencesWriter : ISettingsWriter
        {
            private readonly ISettingsStore _store;

            public SharedPreferencesWriter(ISettingsStore store)
            {
                _store = store;
            }

            public bool PutBoolean(string key, bool value)
            {
                // Contains reads committed preferences, so a key put earlier but not yet saved
                // still counts as absent and returns false.
                var exists = _store.Contains(key);
                SharedPreferencesEditor.PutBoolean(key, value);
                return exists;
            }

            public bool PutDateTime(string key, DateTime value)
            {
                var exists = _store.Contains(key);
                // Only value.Ticks is stored. GetDateTime rebuilds the DateTime from that long.
                SharedPreferencesEditor.PutLong(key, value.Ticks);
                return exists;
            }

            public bool PutFloat(string key, float value)
            {
                var exists = _store.Contains(key);
                SharedPreferencesEditor.PutFloat(key, value);
                return exists;
            }

            public bool PutInt(string key, int value)
            {
                var exists = _store.Contains(key);
                SharedPreferencesEditor.PutInt(key, value);
                return exists;
            }

            public bool PutJsonObject(string key, object value)
            {
                var exists = _store.Contains(key);
                // The object is stored as the string produced by EncodeToJson. GetJsonObject
                // decodes it with DecodeFromJson.
                SharedPreferencesEditor.PutString(key, value.EncodeToJson());
                return exists;
            }

            public bool PutLong(string key, long value)
            {
                var exists = _store.Contains(key);
                SharedPreferencesEditor.PutLong(key, value);
                return exists;
            }

            public bool PutString(string key, string value)
            {
                var exists = _store.Contains(key);
                SharedPreferencesEditor.PutString(key, value);
                return exists;
            }
        }
    }
}

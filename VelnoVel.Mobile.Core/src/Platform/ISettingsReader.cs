using System;

namespace VelnoVel.Mobile.Core.Platform
{
    /// <summary>
    /// Typed reads of stored settings by key, each with a per-call default that falls back to
    /// false, zero, null or default(T).
    /// </summary>
    public interface ISettingsReader
    {
        bool GetBoolean(string key, bool @default = false);
        long GetLong(string key, long @default = 0L);
        string GetString(string key, string @default = null);
        int GetInt(string key, int @default = 0);
        float GetFloat(string key, float @default = 0.0f);
        DateTime GetDateTime(string key, DateTime @default = default(DateTime));
        /// <summary>
        /// Reads a value stored as JSON back as T, the counterpart of PutJsonObject.
        /// </summary>
        T GetJsonObject<T>(string key, T @default = default(T));
    }
}

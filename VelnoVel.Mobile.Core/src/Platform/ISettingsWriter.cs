/*
 * Typed writes of settings by key, matching ISettingsReader's types; each Put returns a bool, and
 * PutJsonObject accepts any object.
 */
using System;

namespace VelnoVel.Mobile.Core.Platform
{
    public interface ISettingsWriter
    {
        bool PutBoolean(string key, bool value);
        bool PutLong(string key, long value);
        bool PutString(string key, string value);
        bool PutInt(string key, int value);
        bool PutFloat(string key, float value);
        bool PutDateTime(string key, DateTime value);
        bool PutJsonObject(string key, object value);
    }
}

using System;
using Newtonsoft.Json;

namespace VelnoVel.Mobile.Core.Serialization
{
    /// <summary>
    /// JSON text for values kept as strings (navigation bundles, settings).
    /// </summary>
    public static class JsonExtensions
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        };

        public static string EncodeToJson(this object value)
        {
            return JsonConvert.SerializeObject(value, Settings);
        }

        /// <summary>
        /// Returns defaultValue for null or empty text and for text that is not JSON of a T.
        /// </summary>
        public static T DecodeFromJson<T>(this string json, T defaultValue)
        {
            if (string.IsNullOrEmpty(json))
            {
                return defaultValue;
            }

            try
            {
                return JsonConvert.DeserializeObject<T>(json, Settings);
            }
            catch (JsonException)
            {
                return defaultValue;
            }
            catch (ArgumentException)
            {
                return defaultValue;
            }
        }
    }
}

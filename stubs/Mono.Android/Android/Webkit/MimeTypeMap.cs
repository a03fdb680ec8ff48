// Stand-in for Mono.Android (Android host): MimeTypeMap, the extension <-> MIME type table.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.Webkit
{
    public class MimeTypeMap : Java.Lang.Object
    {
        /// <summary>
        /// Only the extensions listed here are known, so GetMimeTypeFromExtension gives null for
        /// many that Android maps, and reverse lookups only see these pairs.
        /// </summary>
        private static readonly Dictionary<string, string> Types = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["pdf"] = "application/pdf", ["txt"] = "text/plain", ["text"] = "text/plain", ["html"] = "text/html", ["htm"] = "text/html",
            ["xml"] = "text/xml", ["csv"] = "text/comma-separated-values", ["json"] = "application/json", ["jpg"] = "image/jpeg",
            ["jpeg"] = "image/jpeg", ["jpe"] = "image/jpeg", ["png"] = "image/png", ["gif"] = "image/gif", ["bmp"] = "image/bmp",
            ["webp"] = "image/webp", ["zip"] = "application/zip", ["doc"] = "application/msword",
            ["docx"] = "application/vnd.openxmlformats-officedocument.wordprocessingml.document", ["xls"] = "application/vnd.ms-excel",
            ["xlsx"] = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", ["mp3"] = "audio/mpeg", ["m4a"] = "audio/mp4",
            ["3gp"] = "video/3gpp", ["mp4"] = "video/mp4", ["wav"] = "audio/x-wav"
        };

        public static MimeTypeMap Singleton { get; } = new MimeTypeMap();

        public string GetMimeTypeFromExtension(string extension) => extension != null && Types.TryGetValue(extension, out var type) ? type : null;

        /// <summary>The first extension listed for the type (jpg for image/jpeg, txt for text/plain).</summary>
        public string GetExtensionFromMimeType(string mimeType) => mimeType == null ? null : Types.FirstOrDefault(p => p.Value == mimeType).Key;

        public bool HasExtension(string extension) => GetMimeTypeFromExtension(extension) != null;

        public static string GetFileExtensionFromUrl(string url)
        {
            var clean = url?.Split('?', '#')[0] ?? string.Empty;
            var dot = clean.LastIndexOf('.');
            return dot >= 0 && dot > clean.LastIndexOf('/') ? clean.Substring(dot + 1) : string.Empty;
        }
    }
}

// Stand-in for Mono.Android (Android host): Android.Net.Uri over System.Uri.
using System;
using System.Linq;

namespace Android.Net
{
    public class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        private readonly string _text;
        private readonly System.Uri _uri;

        private Uri(string text)
        {
            _text = text;
            System.Uri.TryCreate(text, UriKind.Absolute, out _uri);
        }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public static Uri FromFile(Java.IO.File file) => new Uri(new System.Uri(file.AbsolutePath).AbsoluteUri);

        public string Scheme => _uri?.Scheme;

        public string Host => _uri?.Host;

        /// <summary>The decoded path.</summary>
        public string Path => _uri == null ? _text : System.Uri.UnescapeDataString(_uri.AbsolutePath);

        /// <summary>
        /// For a relative string, Path here is the raw text, so 'a%20b' ends in 'a%20b', where
        /// Android decodes it to 'a b'.
        /// </summary>
        public string LastPathSegment => Path?.Split('/').LastOrDefault(s => s.Length > 0);

        public string GetQueryParameter(string key)
        {
            var query = _uri?.Query.TrimStart('?') ?? string.Empty;
            foreach (var part in query.Split('&'))
            {
                var pair = part.Split('=', 2);
                if (System.Uri.UnescapeDataString(pair[0]) == key)
                    return pair.Length > 1 ? System.Uri.UnescapeDataString(pair[1]) : string.Empty;
            }

            return null;
        }

        public override string ToString() => _text;

        public override bool Equals(object obj) => obj is Uri other && other._text == _text;

        public override int GetHashCode() => _text.GetHashCode();
    }
}

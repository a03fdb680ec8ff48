// Stand-in for Mono.Android (Android host): Bundle (a string-keyed map of values), IParcelable and Parcel.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Android.Runtime;

namespace Android.OS
{
    public interface IParcelable : IJavaObject
    {
    }

    public class Bundle : Java.Lang.Object, IParcelable
    {
        private readonly Dictionary<string, object> _map = new Dictionary<string, object>();

        public Bundle()
        {
        }

        public Bundle(Bundle other)
        {
            if (other != null)
                PutAll(other);
        }

        public bool IsEmpty => _map.Count == 0;

        public int Size() => _map.Count;

        /// <summary>
        /// A copy here; Android returns the bundle's own key set, which changes with the bundle.
        /// </summary>
        public ICollection<string> KeySet() => _map.Keys.ToList();

        public bool ContainsKey(string key) => key != null && _map.ContainsKey(key);

        public void Remove(string key) => _map.Remove(key);

        public void Clear() => _map.Clear();

        public void PutAll(Bundle other)
        {
            foreach (var pair in other._map)
                _map[pair.Key] = pair.Value;
        }

        /// <summary>The value as a Java object (strings and numbers wrapped), or null.</summary>
        public Java.Lang.Object Get(string key) => !_map.TryGetValue(key, out var v) || v == null
            ? null
            : v as Java.Lang.Object ?? (v is string s ? new Java.Lang.String(s) : new Java.Lang.JavaObjectWrapper(v));

        /// <summary>
        /// A null key throws here (Dictionary), whereas Android's Bundle accepts a null key.
        /// </summary>
        public void PutString(string key, string value) => _map[key] = value;

        public string GetString(string key) => _map.TryGetValue(key, out var v) ? v as string : null;

        public string GetString(string key, string defaultValue) => _map.TryGetValue(key, out var v) && v is string s ? s : defaultValue;

        public void PutStringArray(string key, string[] value) => _map[key] = value;

        public string[] GetStringArray(string key) => _map.TryGetValue(key, out var v) ? v as string[] : null;

        public void PutBoolean(string key, bool value) => _map[key] = value;

        public bool GetBoolean(string key) => GetBoolean(key, false);

        public bool GetBoolean(string key, bool defaultValue) => _map.TryGetValue(key, out var v) && v is bool b ? b : defaultValue;

        public void PutInt(string key, int value) => _map[key] = value;

        public int GetInt(string key) => GetInt(key, 0);

        public int GetInt(string key, int defaultValue) => _map.TryGetValue(key, out var v) && v is int i ? i : defaultValue;

        public void PutLong(string key, long value) => _map[key] = value;

        public long GetLong(string key) => GetLong(key, 0L);

        public long GetLong(string key, long defaultValue) => _map.TryGetValue(key, out var v) && v is long l ? l : defaultValue;

        public void PutDouble(string key, double value) => _map[key] = value;

        public double GetDouble(string key) => _map.TryGetValue(key, out var v) && v is double d ? d : 0d;

        public void PutBundle(string key, Bundle value) => _map[key] = value;

        public Bundle GetBundle(string key) => _map.TryGetValue(key, out var v) ? v as Bundle : null;

        public void PutParcelable(string key, IParcelable value) => _map[key] = value;

        public Java.Lang.Object GetParcelable(string key) => _map.TryGetValue(key, out var v) ? v as Java.Lang.Object : null;

        public void PutByteArray(string key, byte[] value) => _map[key] = value;

        public byte[] GetByteArray(string key) => _map.TryGetValue(key, out var v) ? v as byte[] : null;

        public override string ToString() => "Bundle[{" + string.Join(", ", _map.Select(p => p.Key + "=" + p.Value)) + "}]";

        internal void WriteTo(BinaryWriter writer)
        {
            writer.Write(_map.Count);
            foreach (var pair in _map)
            {
                writer.Write(pair.Key);
                switch (pair.Value)
                {
                    case Bundle b:
                        writer.Write('B');
                        b.WriteTo(writer);
                        break;
                    case string[] a:
                        writer.Write('A');
                        writer.Write(a.Length);
                        foreach (var s in a)
                            writer.Write(s ?? string.Empty);
                        break;
                    case byte[] bytes:
                        writer.Write('Y');
                        writer.Write(bytes.Length);
                        writer.Write(bytes);
                        break;
                    // Other values, strings, numbers and parcelables alike, are written as their
                    // ToString text, so sizes measured here differ from Android's parcel layout.
                    default:
                        writer.Write('S');
                        writer.Write(pair.Value?.ToString() ?? string.Empty);
                        break;
                }
            }
        }
    }

    /// <summary>A flat byte form of written values; used to measure a bundle's size.</summary>
    public sealed class Parcel : Java.Lang.Object
    {
        private readonly MemoryStream _stream = new MemoryStream();

        private Parcel()
        {
        }

        public static Parcel Obtain() => new Parcel();

        public void WriteValue(Java.Lang.Object value)
        {
            using var writer = new BinaryWriter(_stream, Encoding.Unicode, true);
            if (value is Bundle bundle)
                bundle.WriteTo(writer);
            else
                writer.Write(value?.ToString() ?? string.Empty);
        }

        public int DataSize() => (int)_stream.Length;

        public byte[] Marshall() => _stream.ToArray();

        public void Recycle() => _stream.SetLength(0);
    }
}

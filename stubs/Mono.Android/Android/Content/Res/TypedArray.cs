// Stand-in for Mono.Android (Android host): TypedArray, the values of styleable attributes read from a view's XML,
// its default style and the application theme.
using System;
using System.Globalization;
using Android.Graphics.Drawables;
using Android.Util;

namespace Android.Content.Res
{
    public class TypedArray : Java.Lang.Object
    {
        private readonly Resources _resources;
        private readonly string[] _raw;
        private readonly string[] _names;

        internal TypedArray(Resources resources, IAttributeSet set, int[] attrs, string defaultStyle)
        {
            _resources = resources;
            _raw = new string[attrs.Length];
            _names = new string[attrs.Length];
            for (var i = 0; i < attrs.Length; i++)
            {
                if (!ResourceTable.TryGetName(attrs[i], out _, out var name, out var framework))
                    continue;
                _names[i] = name;
                var ns = framework ? ResourceTable.AndroidNs : null;
                var value = set?.GetAttributeValue(ns, name);
                if (value == null && !framework)
                    value = set?.GetAttributeValue(ResourceTable.AutoNs, name);
                value ??= ResourceTable.StyleItem(defaultStyle, name) ?? ResourceTable.ThemeAttribute(name);
                _raw[i] = value;
            }
        }

        public int Length() => _raw.Length;

        public bool HasValue(int index) => Value(index) != null;

        public string GetString(int index) => Resources.Unescape(Value(index));

        public string GetText(int index) => GetString(index);

        public bool GetBoolean(int index, bool defValue) => Value(index) is { } v ? bool.Parse(v) : defValue;

        public int GetInt(int index, int defValue)
        {
            var v = Value(index);
            if (v == null)
                return defValue;
            return ResourceTable.AttributeSymbol(_names[index], v) ?? ResourceTable.ParseInt(v);
        }

        public int GetInteger(int index, int defValue) => GetInt(index, defValue);

        public float GetFloat(int index, float defValue) =>
            Value(index) is { } v ? float.Parse(v, NumberStyles.Float, CultureInfo.InvariantCulture) : defValue;

        public int GetColor(int index, int defValue) => Value(index) is { } v ? ResourceTable.ParseColor(v) : defValue;

        public Android.Graphics.Color GetColor(int index, Android.Graphics.Color defValue) => new Android.Graphics.Color(GetColor(index, defValue.ToArgb()));

        public float GetDimension(int index, float defValue) => Value(index) is { } v ? ResourceTable.ParseDimension(v) : defValue;

        /// <summary>
        /// Math.Round rounds halves to even and can give 0; Android rounds and turns a non-zero
        /// size under one pixel into 1 or -1.
        /// </summary>
        public int GetDimensionPixelSize(int index, int defValue) => Value(index) is { } v ? (int)Math.Round(ResourceTable.ParseDimension(v)) : defValue;

        /// <summary>The id of a reference value ("@drawable/x"), or defValue.</summary>
        public int GetResourceId(int index, int defValue)
        {
            var raw = _raw[index];
            if (raw != null && raw.StartsWith("?", StringComparison.Ordinal))
                raw = ResourceTable.ThemeAttribute(raw.Substring(raw.IndexOf('/') + 1));
            return raw != null && ResourceTable.TryParseReference(raw, out _, out _, out _) ? ResourceTable.IdOfReference(raw) : defValue;
        }

        public Drawable GetDrawable(int index)
        {
            var id = GetResourceId(index, 0);
            if (id != 0)
                return _resources.GetDrawable(id);
            return Value(index) is { } v && v.StartsWith("#", StringComparison.Ordinal) ? new ColorDrawable(new Android.Graphics.Color(ResourceTable.ParseColor(v))) : null;
        }

        /// <summary>
        /// Does nothing here, so the array stays readable after Recycle; Android throws on any call
        /// to a recycled array.
        /// </summary>
        public void Recycle()
        {
        }

        private string Value(int index) => index >= 0 && index < _raw.Length ? ResourceTable.Resolve(_raw[index]) : null;
    }
}

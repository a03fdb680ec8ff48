// Stand-in for Mono.Android (Android host): Android.Graphics.Color, an ARGB value.
using System;
using System.Globalization;

namespace Android.Graphics
{
    public struct Color : IEquatable<Color>
    {
        private readonly int _argb;

        public Color(int argb)
        {
            _argb = argb;
        }

        public Color(byte r, byte g, byte b, byte a)
        {
            _argb = (a << 24) | (r << 16) | (g << 8) | b;
        }

        public Color(int r, int g, int b) : this(r, g, b, 255)
        {
        }

        public Color(int r, int g, int b, int a)
        {
            _argb = ((a & 0xff) << 24) | ((r & 0xff) << 16) | ((g & 0xff) << 8) | (b & 0xff);
        }

        public byte A => (byte)((_argb >> 24) & 0xff);

        public byte R => (byte)((_argb >> 16) & 0xff);

        public byte G => (byte)((_argb >> 8) & 0xff);

        public byte B => (byte)(_argb & 0xff);

        public static Color Black => new Color(unchecked((int)0xff000000));

        public static Color White => new Color(unchecked((int)0xffffffff));

        public static Color Transparent => new Color(0);

        public static Color Red => new Color(unchecked((int)0xffff0000));

        public static Color Gray => new Color(unchecked((int)0xff888888));

        public int ToArgb() => _argb;

        public static Color FromArgb(int argb) => new Color(argb);

        public static Color Argb(int alpha, int red, int green, int blue) => new Color(red, green, blue, alpha);

        public static Color Rgb(int red, int green, int blue) => new Color(red, green, blue);

        /// <summary>#RRGGBB, #AARRGGBB or a colour name (red, blue, green, black, white, gray, ...).</summary>
        public static Color ParseColor(string colorString)
        {
            if (colorString != null && colorString.StartsWith("#", StringComparison.Ordinal) && (colorString.Length == 7 || colorString.Length == 9))
                return new Color(Android.Content.Res.ResourceTable.ParseColor(colorString));
            // Android knows more names (cyan, magenta, yellow, lightgray and others) and has no
            // "transparent", so here those other names throw while "transparent" gives a colour of
            // 0.
            switch (colorString?.ToLowerInvariant())
            {
                case "black": return Black;
                case "white": return White;
                case "red": return Red;
                case "green": return new Color(unchecked((int)0xff00ff00));
                case "blue": return new Color(unchecked((int)0xff0000ff));
                case "gray":
                case "grey": return Gray;
                case "transparent": return Transparent;
                default: throw new Java.Lang.IllegalArgumentException("Unknown color");
            }
        }

        public static explicit operator int(Color color) => color._argb;

        public static bool operator ==(Color left, Color right) => left._argb == right._argb;

        public static bool operator !=(Color left, Color right) => left._argb != right._argb;

        public bool Equals(Color other) => other._argb == _argb;

        public override bool Equals(object obj) => obj is Color c && c._argb == _argb;

        public override int GetHashCode() => _argb;

        public override string ToString() => "#" + _argb.ToString("x8", CultureInfo.InvariantCulture);
    }
}

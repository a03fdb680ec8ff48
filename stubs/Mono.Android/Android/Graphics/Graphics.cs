// Stand-in for Mono.Android (Android host): drawing types. Nothing is rendered; a Canvas only counts its draw calls.
using System;
using System.IO;
using Android.Content.Res;

namespace Android.Graphics
{
    public class Point : Java.Lang.Object
    {
        public Point()
        {
        }

        public Point(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X { get; set; }

        public int Y { get; set; }
    }

    public class Rect : Java.Lang.Object
    {
        public Rect()
        {
        }

        public Rect(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public int Left { get; set; }

        public int Top { get; set; }

        public int Right { get; set; }

        public int Bottom { get; set; }

        public int Width() => Right - Left;

        public int Height() => Bottom - Top;

        public bool Contains(int x, int y) => Left < Right && Top < Bottom && x >= Left && x < Right && y >= Top && y < Bottom;

        public void Set(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }
    }

    public class RectF : Java.Lang.Object
    {
        public RectF()
        {
        }

        public RectF(float left, float top, float right, float bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public float Left { get; set; }

        public float Top { get; set; }

        public float Right { get; set; }

        public float Bottom { get; set; }

        public float Width() => Right - Left;

        public float Height() => Bottom - Top;
    }

    public class Paint : Java.Lang.Object
    {
        public Paint()
        {
        }

        public bool AntiAlias { get; set; }

        /// <summary>
        /// Starts as 0 (fully transparent) here, whereas Android's Paint starts opaque black.
        /// </summary>
        public Color Color { get; set; }

        public float StrokeWidth { get; set; }

        public float TextSize { get; set; }

        public Style CurrentStyle { get; private set; } = Style.Fill;

        public void SetStyle(Style style) => CurrentStyle = style;

        public sealed class Style : Java.Lang.Object
        {
            public static readonly Style Fill = new Style("FILL");
            public static readonly Style Stroke = new Style("STROKE");
            public static readonly Style FillAndStroke = new Style("FILL_AND_STROKE");
            private readonly string _name;

            private Style(string name)
            {
                _name = name;
            }

            public override string ToString() => _name;
        }
    }

    public class Canvas : Java.Lang.Object
    {
        public Canvas()
        {
        }

        public Canvas(Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public Bitmap Bitmap { get; }

        public int Width => Bitmap?.Width ?? 0;

        public int Height => Bitmap?.Height ?? 0;

        /// <summary>Number of draw calls made on this canvas.</summary>
        public int DrawCalls { get; private set; }

        /// <summary>
        /// Each draw method only increments DrawCalls; shape, paint and coordinates are ignored and
        /// nothing is drawn into Bitmap.
        /// </summary>
        public void DrawArc(RectF oval, float startAngle, float sweepAngle, bool useCenter, Paint paint) => DrawCalls++;

        public void DrawCircle(float cx, float cy, float radius, Paint paint) => DrawCalls++;

        public void DrawOval(RectF oval, Paint paint) => DrawCalls++;

        public void DrawRect(RectF rect, Paint paint) => DrawCalls++;

        public void DrawLine(float startX, float startY, float stopX, float stopY, Paint paint) => DrawCalls++;

        public void DrawText(string text, float x, float y, Paint paint) => DrawCalls++;

        public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint) => DrawCalls++;

        public void DrawColor(Color color) => DrawCalls++;

        /// <summary>
        /// Android returns the save depth before the call, which grows with each unmatched Save;
        /// this stub always returns 1, and Restore, Translate and Rotate do nothing.
        /// </summary>
        public int Save() => 1;

        public void Restore()
        {
        }

        public void Translate(float dx, float dy)
        {
        }

        public void Rotate(float degrees)
        {
        }
    }

    public enum TypefaceStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        BoldItalic = 3
    }

    public class Typeface : Java.Lang.Object
    {
        private Typeface(string family, TypefaceStyle style)
        {
            Family = family;
            Style = style;
        }

        public static Typeface Default { get; } = new Typeface("sans-serif", TypefaceStyle.Normal);

        public static Typeface DefaultBold { get; } = new Typeface("sans-serif", TypefaceStyle.Bold);

        public string Family { get; }

        public TypefaceStyle Style { get; }

        public bool IsBold => Style == TypefaceStyle.Bold || Style == TypefaceStyle.BoldItalic;

        /// <summary>A font file from the app's assets (it must exist there).</summary>
        public static Typeface CreateFromAsset(AssetManager mgr, string path)
        {
            // The asset is opened only so that a missing one fails; the font data is never read,
            // and the family is the asset path.
            using (mgr.Open(path))
            {
            }

            return new Typeface(path, TypefaceStyle.Normal);
        }

        public static Typeface Create(Typeface family, TypefaceStyle style) => new Typeface(family?.Family ?? "sans-serif", style);

        public static Typeface Create(string familyName, TypefaceStyle style) => new Typeface(familyName, style);

        public override string ToString() => Family + (Style == TypefaceStyle.Normal ? string.Empty : " " + Style);
    }

    public class Bitmap : Java.Lang.Object
    {
        internal Bitmap(int width, int height, byte[] data)
        {
            Width = width;
            Height = height;
            Data = data;
        }

        public int Width { get; }

        public int Height { get; }

        /// <summary>The encoded picture the bitmap was decoded from (null for an empty one).</summary>
        internal byte[] Data { get; }

        public void Recycle()
        {
        }
    }

    /// <summary>Reads the size of PNG, GIF and JPEG pictures; the pixels are not decoded.</summary>
    public static class BitmapFactory
    {
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            var bytes = new byte[length];
            Array.Copy(data, offset, bytes, 0, length);
            // The bitmap carries only the width and height read from the header, and formats that
            // Android decodes but this method does not recognise, such as WebP or BMP, give null.
            return TryGetSize(bytes, out var w, out var h) ? new Bitmap(w, h, bytes) : null;
        }

        public static Bitmap DecodeStream(Stream stream)
        {
            using var memory = new MemoryStream();
            stream.CopyTo(memory);
            var bytes = memory.ToArray();
            return DecodeByteArray(bytes, 0, bytes.Length);
        }

        public static Bitmap DecodeFile(string pathName) => File.Exists(pathName) ? DecodeStream(File.OpenRead(pathName)) : null;

        private static bool TryGetSize(byte[] b, out int width, out int height)
        {
            width = height = 0;
            if (b.Length >= 24 && b[0] == 0x89 && b[1] == (byte)'P' && b[2] == (byte)'N' && b[3] == (byte)'G')
            {
                width = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
                height = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
                return true;
            }

            if (b.Length >= 10 && b[0] == (byte)'G' && b[1] == (byte)'I' && b[2] == (byte)'F')
            {
                width = b[6] | (b[7] << 8);
                height = b[8] | (b[9] << 8);
                return true;
            }

            if (b.Length >= 4 && b[0] == 0xff && b[1] == 0xd8)
            {
                var i = 2;
                while (i + 9 < b.Length)
                {
                    if (b[i] != 0xff)
                        return false;
                    var marker = b[i + 1];
                    var length = (b[i + 2] << 8) | b[i + 3];
                    if (marker >= 0xc0 && marker <= 0xcf && marker != 0xc4 && marker != 0xc8 && marker != 0xcc)
                    {
                        height = (b[i + 5] << 8) | b[i + 6];
                        width = (b[i + 7] << 8) | b[i + 8];
                        return true;
                    }

                    i += 2 + length;
                }
            }

            return false;
        }
    }
}

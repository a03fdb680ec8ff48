// Stand-in for Mono.Android (Android host): colour filters (kept on the drawable, not applied).
namespace Android.Graphics
{
    public class ColorFilter : Java.Lang.Object
    {
    }

    public class PorterDuffColorFilter : ColorFilter
    {
        public PorterDuffColorFilter(Color color, PorterDuff.Mode mode)
        {
            Color = color;
            Mode = mode;
        }

        public Color Color { get; }

        public PorterDuff.Mode Mode { get; }
    }

    public class PorterDuff : Java.Lang.Object
    {
        public sealed class Mode : Java.Lang.Object
        {
            /// <summary>
            /// Only three of Android's blend modes exist here, as bare objects.
            /// </summary>
            public static readonly Mode SrcIn = new Mode();
            public static readonly Mode SrcAtop = new Mode();
            public static readonly Mode Multiply = new Mode();
        }
    }
}

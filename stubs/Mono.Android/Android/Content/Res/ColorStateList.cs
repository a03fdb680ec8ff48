// Stand-in for Mono.Android (Android host): ColorStateList (a single colour here).
using Android.Graphics;

namespace Android.Content.Res
{
    public class ColorStateList : Java.Lang.Object
    {
        private ColorStateList(Color color)
        {
            DefaultColor = color.ToArgb();
        }

        public int DefaultColor { get; }

        public static ColorStateList ValueOf(Color color) => new ColorStateList(color);
    }
}

// Stand-in for Mono.Android (Android host): drawables (the resource they came from, a colour or a bitmap).
using Android.Content.Res;
using Android.Graphics;

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        /// <summary>The drawable resource id it was loaded from (0 if none).</summary>
        public int ResourceId { get; internal set; }

        public ColorFilter ColorFilter { get; private set; }

        public int Alpha { get; set; } = 255;

        public virtual int IntrinsicWidth => -1;

        public virtual int IntrinsicHeight => -1;

        public void SetColorFilter(ColorFilter colorFilter) => ColorFilter = colorFilter;

        public void SetColorFilter(Color color) => SetColorFilter(color, PorterDuff.Mode.SrcIn);

        public void SetColorFilter(Color color, PorterDuff.Mode mode) => ColorFilter = new PorterDuffColorFilter(color, mode);

        /// <summary>
        /// Android keeps a tint apart from the colour filter; here the tint replaces ColorFilter
        /// with a SrcIn filter.
        /// </summary>
        public void SetTint(int tintColor) => ColorFilter = new PorterDuffColorFilter(new Color(tintColor), PorterDuff.Mode.SrcIn);

        public virtual Drawable Mutate() => this;

        /// <summary>
        /// The bounds are dropped here, whereas Android stores them and returns them from Bounds.
        /// </summary>
        public void SetBounds(int left, int top, int right, int bottom)
        {
        }

        public virtual void Draw(Canvas canvas)
        {
        }

        public override string ToString() =>
            ResourceId != 0 && ResourceTable.TryGetName(ResourceId, out var kind, out var name, out _) ? "@" + kind + "/" + name : GetType().Name;
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }

        public override string ToString() => Color.ToString();
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Resources res, Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public Bitmap Bitmap { get; }

        public override int IntrinsicWidth => Bitmap?.Width ?? -1;

        public override int IntrinsicHeight => Bitmap?.Height ?? -1;
    }
}

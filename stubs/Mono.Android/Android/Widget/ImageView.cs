// Stand-in for Mono.Android (Android host): ImageView and ImageButton (they hold the drawable they show).
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;

namespace Android.Widget
{
    /// <summary>
    /// ImageView and ImageButton only hold the drawable they are given and draw nothing.
    /// ImageTintList is only stored, and a color filter goes onto the current drawable, so unlike
    /// Android none carries over to a later drawable.
    /// </summary>
    public class ImageView : Android.Views.View
    {
        public ImageView(Context context) : this(context, null)
        {
        }

        public ImageView(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            var src = attrs?.GetAttributeValue(ResourceTable.AndroidNs, "src") ?? attrs?.GetAttributeValue(ResourceTable.AutoNs, "srcCompat");
            if (src != null)
                Drawable = DrawableOf(context, src);
        }

        protected ImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Drawable Drawable { get; private set; }

        public ColorStateList ImageTintList { get; set; }

        public void SetImageResource(int resId) => Drawable = resId == 0 ? null : Resources.GetDrawable(resId);

        public virtual void SetImageDrawable(Drawable drawable) => Drawable = drawable;

        public void SetImageBitmap(Bitmap bm) => Drawable = bm == null ? null : new BitmapDrawable(Resources, bm);

        public void SetColorFilter(Color color) => Drawable?.SetColorFilter(new PorterDuffColorFilter(color, PorterDuff.Mode.SrcAtop));

        public void SetColorFilter(Color color, PorterDuff.Mode mode) => Drawable?.SetColorFilter(new PorterDuffColorFilter(color, mode));
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : this(context, null)
        {
        }

        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Clickable = true;
        }

        protected ImageButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }
}

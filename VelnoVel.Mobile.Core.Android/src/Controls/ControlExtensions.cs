using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Views;
using Android.Widget;

namespace VelnoVel.Mobile.Core.Controls
{
    public static class ControlExtensions
    {
        /// <summary>
        /// The colour the app theme gives the window background (white when the theme has none).
        /// </summary>
        public static int GetThemeWindowBackgroundColor(Context context)
        {
            var attributes = context.Theme.ObtainStyledAttributes(new[] { Android.Resource.Attribute.WindowBackground });
            return attributes.GetColor(0, Color.White.ToArgb());
        }

        /// <summary>
        /// Names the view for accessibility (and UI automation).
        /// </summary>
        public static T WithAccessibilityId<T>(this T view, string id) where T : View
        {
            view.ContentDescription = id;
            return view;
        }

        /// <summary>
        /// A numeric field: the keyboard offers the digits (and sign and decimal separator the input type allows).
        /// </summary>
        public static void LocalizeDigits(this EditText editText, InputTypes inputTypes)
        {
            editText.InputType = inputTypes;
        }

        public static void LocalizeDigits(this MxpTextEditLayout layout, InputTypes inputTypes)
        {
            layout.TextEdit.LocalizeDigits(inputTypes);
        }

        public static void TintImage(this ImageView imageView, Color color)
        {
            imageView.SetColorFilter(color, PorterDuff.Mode.SrcIn);
        }

        /// <summary>
        /// Draws the drawable at its own size in the middle of the canvas.
        /// </summary>
        public static void DrawCircleWithCenteredVectorDrawable(this Canvas canvas, Drawable drawable)
        {
            var left = (canvas.Width - drawable.IntrinsicWidth) / 2;
            var top = (canvas.Height - drawable.IntrinsicHeight) / 2;
            drawable.SetBounds(left, top, left + drawable.IntrinsicWidth, top + drawable.IntrinsicHeight);
            drawable.Draw(canvas);
        }
    }
}

/*
 * Converts a System.Drawing.Color into an Android.Graphics.Color, which the IMxpNativeColor
 * implementation returns boxed as object.
 */
namespace VelnoVel.Mobile.Core.Controls
{
    using Android.Graphics;
    using MxpColor = System.Drawing.Color;

    public class MxpNativeColor : IMxpNativeColor
    {
        public object ToNative(MxpColor color)
        {
            return color.ToNativeColor();
        }
    }

    public static class MxpColorExtensions
    {
        public static Color ToNativeColor(this MxpColor color)
        {
            // Android's Color constructor takes red, green, blue, then alpha, so alpha goes last
            // here.
            return new Color(color.R, color.G, color.B, color.A);
        }
    }
}

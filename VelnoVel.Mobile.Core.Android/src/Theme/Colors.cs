/*
 * Gives Android views the shared palette as Android.Graphics.Color values. Each field is set by a
 * static initializer from the ColorPalette entry of the same name through ToNativeColor. Because
 * conversion happens in those initializers, a ColorPalette value changed after Colors is first
 * touched is not reflected here.
 */
namespace VelnoVel.Mobile.Core.Theme
{
    using Android.Graphics;
    using VelnoVel.Mobile.Core.Controls;
    using MxpColor = System.Drawing.Color;

    /// <summary>
    /// Native copies of the shared palette, converted once when the class is first used. The fields
    /// are mutable statics, so assigning one changes it for every caller. Alpha variants keep their
    /// alpha channel through the conversion.
    /// </summary>
    public class Colors
    {
        /// <summary>
        /// Each family runs in shades 100 to 500 in steps of 100, and each field mirrors the
        /// ColorPalette member with its exact name.
        /// </summary>
        public static Color BlueSky100 = ColorPalette.BlueSky100.ToNativeColor();
        public static Color BlueSky200 = ColorPalette.BlueSky200.ToNativeColor();
        public static Color BlueSky300 = ColorPalette.BlueSky300.ToNativeColor();
        public static Color BlueSky400 = ColorPalette.BlueSky400.ToNativeColor();
        public static Color BlueSky500 = ColorPalette.BlueSky500.ToNativeColor();
        public static Color CovertBlue100 = ColorPalette.CovertBlue100.ToNativeColor();
        public static Color CovertBlue200 = ColorPalette.CovertBlue200.ToNativeColor();
        public static Color CovertBlue300 = ColorPalette.CovertBlue300.ToNativeColor();
        /// <summary>
        /// This alpha variant is its own palette entry, converted separately, so reassigning
        /// CovertBlue300 does not change it.
        /// </summary>
        public static Color CovertBlue300Alpha80 = ColorPalette.CovertBlue300Alpha80.ToNativeColor();
        public static Color CovertBlue400 = ColorPalette.CovertBlue400.ToNativeColor();
        public static Color CovertBlue500 = ColorPalette.CovertBlue500.ToNativeColor();
        public static Color Lime100 = ColorPalette.Lime100.ToNativeColor();
        public static Color Lime200 = ColorPalette.Lime200.ToNativeColor();
        public static Color Lime300 = ColorPalette.Lime300.ToNativeColor();
        public static Color Lime400 = ColorPalette.Lime400.ToNativeColor();
        public static Color Lime500 = ColorPalette.Lime500.ToNativeColor();
        /// <summary>
        /// The OkBlack family has the full set of five shades plus one alpha variant,
        /// OkBlack200Alpha50, converted on its own.
        /// </summary>
        public static Color OkBlack100 = ColorPalette.OkBlack100.ToNativeColor();
        public static Color OkBlack200 = ColorPalette.OkBlack200.ToNativeColor();
        public static Color OkBlack200Alpha50 = ColorPalette.OkBlack200Alpha50.ToNativeColor();
        public static Color OkBlack300 = ColorPalette.OkBlack300.ToNativeColor();
        public static Color OkBlack400 = ColorPalette.OkBlack400.ToNativeColor();
        public static Color OkBlack500 = ColorPalette.OkBlack500.ToNativeColor();
        public static Color Orange100 = ColorPalette.Orange100.ToNativeColor();
        public static Color Orange200 = ColorPalette.Orange200.ToNativeColor();
        public static Color Orange300 = ColorPalette.Orange300.ToNativeColor();
        public static Color Orange400 = ColorPalette.Orange400.ToNativeColor();
        public static Color Orange500 = ColorPalette.Orange500.ToNativeColor();
        public static Color Purple100 = ColorPalette.Purple100.ToNativeColor();
        public static Color Purple200 = ColorPalette.Purple200.ToNativeColor();
        public static Color Purple300 = ColorPalette.Purple300.ToNativeColor();
        public static Color Purple400 = ColorPalette.Purple400.ToNativeColor();
        public static Color Purple500 = ColorPalette.Purple500.ToNativeColor();
        public static Color Red100 = ColorPalette.Red100.ToNativeColor();
        public static Color Red200 = ColorPalette.Red200.ToNativeColor();
        public static Color Red300 = ColorPalette.Red300.ToNativeColor();
        public static Color Red400 = ColorPalette.Red400.ToNativeColor();
        public static Color Red500 = ColorPalette.Red500.ToNativeColor();
        /// <summary>
        /// BlueGrey has only shades 100 and 200 here, unlike the five-shade families above.
        /// </summary>
        public static Color BlueGrey100 = ColorPalette.BlueGrey100.ToNativeColor();
        public static Color BlueGrey200 = ColorPalette.BlueGrey200.ToNativeColor();
        /// <summary>
        /// The only field whose name differs from its source: it reads
        /// ColorPalette.WindowBackground, so renaming either side needs care.
        /// </summary>
        public static Color WindowBackgroundColor = ColorPalette.WindowBackground.ToNativeColor();
        /// <summary>
        /// Inside this class this name means the field, but outside it callers must write
        /// Colors.White to get this value instead of the platform's Color.White.
        /// </summary>
        public static Color White = ColorPalette.White.ToNativeColor();
        /// <summary>
        /// Converted from its own palette entry, not from White, so reassigning White leaves it
        /// unchanged.
        /// </summary>
        public static Color WhiteAlpha50 = ColorPalette.WhiteAlpha50.ToNativeColor();
    }
}

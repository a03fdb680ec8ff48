/*
 * Holds the app's fixed colours as static readonly System.Drawing.Color fields, created once when
 * the class is first used and then shared by every caller. The plain colours are built from red,
 * green and blue bytes. The "AlphaNN" fields reuse a colour declared above them and change only
 * its opacity.
 */
using System.Drawing;

namespace VelnoVel.Mobile.Core.Theme
{
    /// <summary>
    /// The app's colour palette: each family in shades from light (100) to dark (500); "AlphaNN" variants are the same
    /// colour at NN percent opacity.
    /// </summary>
    public static class ColorPalette
    {
        /// <summary>
        /// Color.FromArgb with three bytes gives a fully opaque colour (alpha 255), so all
        /// three-byte fields below are opaque. Only the Alpha fields are see-through.
        /// </summary>
        public static readonly Color BlueGrey100 = Color.FromArgb(0xCF, 0xD8, 0xDC);
        public static readonly Color BlueGrey200 = Color.FromArgb(0xB0, 0xBE, 0xC5);
        public static readonly Color BlueSky100 = Color.FromArgb(0xB3, 0xE5, 0xFC);
        public static readonly Color BlueSky200 = Color.FromArgb(0x81, 0xD4, 0xFA);
        public static readonly Color BlueSky300 = Color.FromArgb(0x4F, 0xC3, 0xF7);
        public static readonly Color BlueSky400 = Color.FromArgb(0x29, 0xB6, 0xF6);
        public static readonly Color BlueSky500 = Color.FromArgb(0x03, 0xA9, 0xF4);
        public static readonly Color CovertBlue100 = Color.FromArgb(0xBB, 0xDE, 0xFB);
        public static readonly Color CovertBlue200 = Color.FromArgb(0x90, 0xCA, 0xF9);
        public static readonly Color CovertBlue300 = Color.FromArgb(0x5C, 0x8D, 0xBF);
        public static readonly Color CovertBlue400 = Color.FromArgb(0x2F, 0x6A, 0x9E);
        public static readonly Color CovertBlue500 = Color.FromArgb(0x1B, 0x4F, 0x7A);
        public static readonly Color Lime100 = Color.FromArgb(0xF0, 0xF4, 0xC3);
        public static readonly Color Lime200 = Color.FromArgb(0xE6, 0xEE, 0x9C);
        public static readonly Color Lime300 = Color.FromArgb(0xDC, 0xE7, 0x75);
        public static readonly Color Lime400 = Color.FromArgb(0xD4, 0xE1, 0x57);
        public static readonly Color Lime500 = Color.FromArgb(0xCD, 0xDC, 0x39);
        public static readonly Color OkBlack100 = Color.FromArgb(0xE0, 0xE0, 0xE0);
        public static readonly Color OkBlack200 = Color.FromArgb(0x9E, 0x9E, 0x9E);
        public static readonly Color OkBlack300 = Color.FromArgb(0x61, 0x61, 0x61);
        public static readonly Color OkBlack400 = Color.FromArgb(0x42, 0x42, 0x42);
        public static readonly Color OkBlack500 = Color.FromArgb(0x21, 0x21, 0x21);
        public static readonly Color Orange100 = Color.FromArgb(0xFF, 0xE0, 0xB2);
        public static readonly Color Orange200 = Color.FromArgb(0xFF, 0xCC, 0x80);
        public static readonly Color Orange300 = Color.FromArgb(0xFF, 0xB7, 0x4D);
        public static readonly Color Orange400 = Color.FromArgb(0xFF, 0xA7, 0x26);
        public static readonly Color Orange500 = Color.FromArgb(0xFF, 0x98, 0x00);
        public static readonly Color Purple100 = Color.FromArgb(0xE1, 0xBE, 0xE7);
        public static readonly Color Purple200 = Color.FromArgb(0xCE, 0x93, 0xD8);
        public static readonly Color Purple300 = Color.FromArgb(0xBA, 0x68, 0xC8);
        public static readonly Color Purple400 = Color.FromArgb(0xAB, 0x47, 0xBC);
        public static readonly Color Purple500 = Color.FromArgb(0x9C, 0x27, 0xB0);
        public static readonly Color Red100 = Color.FromArgb(0xFF, 0xCD, 0xD2);
        public static readonly Color Red200 = Color.FromArgb(0xEF, 0x9A, 0x9A);
        public static readonly Color Red300 = Color.FromArgb(0xE5, 0x73, 0x73);
        public static readonly Color Red400 = Color.FromArgb(0xEF, 0x53, 0x50);
        public static readonly Color Red500 = Color.FromArgb(0xF4, 0x43, 0x36);
        /// <summary>
        /// Alpha 204 is 80 percent of 255 (255 × 0.8 = 204), and the red, green and blue bytes are
        /// taken from CovertBlue300. Static field initializers run in the order they are written,
        /// so CovertBlue300 must stay declared above this line; otherwise this would read a
        /// default, unset Color.
        /// </summary>
        public static readonly Color CovertBlue300Alpha80 = Color.FromArgb(204, CovertBlue300);
        /// <summary>
        /// 128 is the nearest byte to half of 255 (128 / 255 ≈ 50.2 percent), applied to
        /// OkBlack200's red, green and blue bytes.
        /// </summary>
        public static readonly Color OkBlack200Alpha50 = Color.FromArgb(128, OkBlack200);
        public static readonly Color White = Color.FromArgb(0xFF, 0xFF, 0xFF);
        /// <summary>
        /// Uses the same 128 alpha as OkBlack200Alpha50. It depends on White, declared just above,
        /// for the same initialization-order reason.
        /// </summary>
        public static readonly Color WhiteAlpha50 = Color.FromArgb(128, White);
        public static readonly Color WindowBackground = Color.FromArgb(0xFA, 0xFA, 0xFA);
    }
}

using System.ComponentModel;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Provides color utility functions.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class PdfColorUtility
	{
		/// <summary>
		/// Converts from CMYK to RGB color.
		/// </summary>
		/// <param name="cmyk">CMYK components array, 4 elements.</param>
		/// <param name="cmykOffset">An offset in a cmyk array, from which a source CMYK color components are located.</param>
		/// <param name="r">Red output component value.</param>
		/// <param name="g">Green output component value.</param>
		/// <param name="b">Blue output component value.</param>
		public static void ConvertCmykToRgb(double[] cmyk, int cmykOffset, ref double r, ref double g, ref double b)
		{
			// c, m, y and k are the complements (1 - value) of the inputs. Each term F1..F15 is
			// the product of one complement or raw value per channel, which is the weight of one
			// corner of the CMYK unit cube. The weights of all 16 corners sum to 1.
			double c = 1.0f - cmyk[cmykOffset];
			double m = 1.0f - cmyk[cmykOffset + 1];
			double y = 1.0f - cmyk[cmykOffset + 2];
			double k = 1.0f - cmyk[cmykOffset + 3];
			// F1 is the weight of the corner with no ink, and that corner contributes full white.
			// With all inputs 0, F1 = 1 and r = g = b = 1.
			double F1 = c * m * y * k;
			//convert color components
			r = g = b = F1;
			double F2 = c * m * y * cmyk[cmykOffset + 3];
			r += 0.1373 * F2;
			g += 0.1216 * F2;
			b += 0.1255 * F2;
			double F3 = c * m * cmyk[cmykOffset + 2] * k;
			r += F3;
			g += 0.9490 * F3;
			double F4 = c * m * cmyk[cmykOffset + 2] * cmyk[cmykOffset + 3];
			r += 0.1098 * F4;
			g += 0.1020 * F4;
			double F5 = c * cmyk[cmykOffset + 1] * y * k;
			r += 0.9255 * F5;
			b += 0.5490 * F5;
			double F6 = c * cmyk[cmykOffset + 1] * y * cmyk[cmykOffset + 3];
			r += 0.1412 * F6;
			double F7 = c * cmyk[cmykOffset + 1] * cmyk[cmykOffset + 2] * k;
			r += 0.9294 * F7;
			g += 0.1098 * F7;
			b += 0.1412 * F7;
			// There is no term for the corner where all four inks are 1, so that corner adds
			// nothing. Inputs of 1, 1, 1, 1 give r = g = b = 0.
			double F8 = c * cmyk[cmykOffset + 1] * cmyk[cmykOffset + 2] * cmyk[cmykOffset + 3];
			r += 0.1333 * F8;
			double F9 = cmyk[cmykOffset] * m * y * k;
			g += 0.6784 * F9;
			b += 0.9373 * F9;
			double F10 = cmyk[cmykOffset] * m * y * cmyk[cmykOffset + 3];
			g += 0.0588 * F10;
			b += 0.1412 * F10;
			double F11 = cmyk[cmykOffset] * m * cmyk[cmykOffset + 2] * k;
			g += 0.6510 * F11;
			b += 0.3137 * F11;
			double F12 = cmyk[cmykOffset] * m * cmyk[cmykOffset + 2] * cmyk[cmykOffset + 3];
			g += 0.0745 * F12;
			double F13 = cmyk[cmykOffset] * cmyk[cmykOffset + 1] * y * k;
			r += 0.1804 * F13;
			g += 0.1922 * F13;
			b += 0.5725 * F13;
			double F14 = cmyk[cmykOffset] * cmyk[cmykOffset + 1] * y * cmyk[cmykOffset + 3];
			b += 0.0078 * F14;
			double F15 = cmyk[cmykOffset] * cmyk[cmykOffset + 1] * cmyk[cmykOffset + 2] * k;
			r += 0.2118 * F15;
			g += 0.2119 * F15;
			// Results stay within 0..1 as long as the inputs are within 0..1. Inputs outside that
			// range are not clamped.
			b += 0.2235 * F15;
		}
	}
}

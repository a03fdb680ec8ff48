using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents the CalRGB color space.
	/// </summary>
	public class PdfCalRgbColorSpace : PdfColorSpace
	{
		/// <summary>
		/// Holds 32 entries, but no shown member reads or writes it.
		/// </summary>
		private double[] whitePoint_ = new double[32];

		internal PdfCalRgbColorSpace(PdfCosArray cosArray)
			: base(cosArray)
		{
			// The generic base constructor leaves the type Unknown, so the subclass has to set it.
			this.type = PdfColorSpaceType.CalRgb;
		}

#region PdfColorSpace methods
		/// <summary>
		/// Gets a number of color components in this color space.
		/// </summary>
		public override int ColorComponentCount
		{
			// CalRGB values are always given as three components.
			get { return 3; }
		}
#endregion
	}
}

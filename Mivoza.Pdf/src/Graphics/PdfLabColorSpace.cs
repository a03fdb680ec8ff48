using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents the Lab color space.
	/// </summary>
	public class PdfLabColorSpace : PdfColorSpace
	{
		internal PdfLabColorSpace(PdfCosArray cosArray)
			: base(cosArray)
		{
			this.type = PdfColorSpaceType.Lab;
		}

		#region PdfColorSpace Methods
		/// <summary>
		/// Gets a number of color components in this color space.
		/// </summary>
		public override int ColorComponentCount
		{
			// L*, a* and b*.
			get { return 3; }
		}
		#endregion
	}
}

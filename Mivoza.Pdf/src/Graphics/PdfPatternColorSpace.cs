using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents the Pattern color space.
	/// </summary>
	public class PdfPatternColorSpace : PdfColorSpace
	{
		PdfPattern _pattern;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfPatternColorSpace"/> class.
		/// </summary>
		/// <param name="pattern">Associated pattern. Pass null if you are going to use uncolored patterns and specify an underlying color space.</param>
		public PdfPatternColorSpace(PdfPattern pattern)
			: base(new PdfCosArray())
		{
			_pattern = pattern;
			this.type = PdfColorSpaceType.Pattern;
			strokeOperator = "SCN";
			fillOperator = "scn";
			// Order matters: the family name must come first, and the underlying space follows it.
			this.CosArray.Add(PdfNames.Pattern);
			this.CosArray.Add(PdfNames.DeviceRGB);
		}

		new internal PdfCosArray CosArray
		{
			get { return base.CosColorSpace as PdfCosArray; }
		}

		/// <summary>
		/// Gets an associated pattern.
		/// </summary>
		public PdfPattern Pattern
		{
			get { return this._pattern; }
		}
	}
}

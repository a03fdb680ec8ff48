using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents a color space specified by an ICC profile.
	/// </summary>
	public class PdfIccColorSpace : PdfColorSpace
	{
		private PdfColorSpace _alternateColorSpace;

		internal PdfIccColorSpace(PdfCosArray cosArray)
			: base(cosArray)
		{
			PdfCosStream stream = cosArray[1] as PdfCosStream;
			PdfCosObject alternate = stream[PdfNames.Alternate];
			if(alternate != null)
			{
				this._alternateColorSpace = PdfColorSpace.CreateFromCosColorSpace(alternate);
			}
			// When there is no usable /Alternate, a device space is chosen from /N: 1 gives gray,
			// 3 gives RGB and 4 gives CMYK. Any other /N leaves the alternate null.
			if(this._alternateColorSpace == null)
			{
				switch(stream.GetKeyValueAsInt("/N", 0))
				{
					case 1:
						this._alternateColorSpace = new PdfGrayColorSpace();
						break;
					case 3:
						this._alternateColorSpace = new PdfRgbColorSpace();
						break;
					case 4:
						this._alternateColorSpace = new PdfCmykColorSpace();
						break;
				}
			}
			this.type = PdfColorSpaceType.IccBased;
			this.strokeOperator = "SCN";
			this.fillOperator = "scn";
		}

		new internal PdfCosArray CosArray
		{
			get { return base.CosColorSpace as PdfCosArray; }
		}

		/// <summary>
		/// Gets a color space in which this ICC color space is defined.
		/// </summary>
		public PdfColorSpace AlternateColorSpace
		{
			get { return this._alternateColorSpace; }
		}

		/// <summary>
		/// Gets a number of components in this color space.
		/// </summary>
		public int ColorComponents
		{
			get
			{
				PdfCosStream stream = this.CosArray[1] as PdfCosStream;
				// Read from the stream on each call. Returns 0 when /N is absent.
				return stream.GetKeyValueAsInt("/N", 0);
			}
		}
#region PdfColorSpace Members
		/// <summary>
		/// Gets a number of color components in this color space.
		/// </summary>
		public override int ColorComponentCount
		{
			get { return this.ColorComponents; }
		}
#endregion
	}
}

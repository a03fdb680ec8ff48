using System;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents the Indexed color space.
	/// </summary>
	public class PdfIndexedColorSpace : PdfColorSpace
	{
		private PdfColorSpace _base;

		internal PdfIndexedColorSpace(PdfCosArray cosArray)
			: base(cosArray)
		{
			PdfCosObject @base = cosArray.GetElement(1);
			this._base = PdfColorSpace.CreateFromCosColorSpace(@base);
			// An ICC base is replaced by the device space that matches its alternate's type. Any
			// other alternate type, or no alternate, keeps the ICC space as the base.
			PdfIccColorSpace iccColorSpace = this._base as PdfIccColorSpace;
			if(iccColorSpace != null && iccColorSpace.AlternateColorSpace != null)
			{
				switch(iccColorSpace.AlternateColorSpace.Type)
				{
					case PdfColorSpaceType.Gray:
						this._base = new PdfGrayColorSpace();
						break;
					case PdfColorSpaceType.Rgb:
						this._base = new PdfRgbColorSpace();
						break;
					case PdfColorSpaceType.Cmyk:
						this._base = new PdfCmykColorSpace();
						break;
				}
			}
			type = PdfColorSpaceType.Indexed;
		}

		new internal PdfCosArray CosArray
		{
			get { return base.CosColorSpace as PdfCosArray; }
		}

#region PdfColorSpace Members
		/// <summary>
		/// Gets a number of color components in this color space.
		/// </summary>
		public override int ColorComponentCount
		{
			get
			{
				// One index component, whatever the base space.
				return 1;
			}
		}
		#endregion
	}
}

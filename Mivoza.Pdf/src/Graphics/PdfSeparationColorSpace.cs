/*
 * Wraps a Separation array, building the alternate space from element 2 and the tint function from
 * element 3; element 1 is not read here.
 */
using System.Collections.Generic;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.PdfFunctions;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents the Separation color space.
	/// </summary>
	public class PdfSeparationColorSpace : PdfColorSpace
	{
		PdfFunction _function;
		PdfColorSpace _alternateColorSpace;

		private Dictionary<double, byte[]> _cachedColors;

		internal PdfSeparationColorSpace(PdfCosArray cosArray)
			: base(cosArray)
		{
			PdfCosObject alternateColorSpace = this.CosArray.GetElement(2);
			this._alternateColorSpace = PdfColorSpace.CreateFromCosColorSpace(alternateColorSpace);
			// Only a PdfCosDictionary yields a function; otherwise _function stays null.
			PdfCosDictionary function = this.CosArray[3] as PdfCosDictionary;
			if(function != null)
			{
				this._function = PdfFunction.CreateFromCosFunction(function);
			}
			this.type = PdfColorSpaceType.Separation;
			this.strokeOperator = "SCN";
			this.fillOperator = "scn";
			this._cachedColors = new Dictionary<double, byte[]>();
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
			// A Separation color is one tint value regardless of how many components the alternate
			// space has.
			get { return 1; }
		}
#endregion
	}
}

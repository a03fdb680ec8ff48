/*
 * Normal appearance form for an annotation. Its internal Rotation setter rewrites the form /Matrix
 * so the /BBox is turned by the given angle and shifted back so its lower-left corner sits at the
 * origin.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents appearance class for normal appearance of annotations.
	/// </summary>
	public class PdfAnnotationAppearance : PdfFormXObject
	{
		public PdfAnnotationAppearance(double width, double height)
			: base(width, height)
		{
		}

		internal PdfAnnotationAppearance(PdfCosStream appearanceFormCosStream)
			: base(appearanceFormCosStream)
		{
		}

		internal virtual int Rotation
		{
			set
			{
				// Requires the form to have a /BBox array.
				double[] bbox = (this.ContentStreamContainer[PdfNames.BBox] as PdfCosArray).ToDoubleArray();
				double[] matrix = null;

				// Example: a BBox of 0 0 100 50 at 90 degrees gives 0 1 -1 0 50 0. This sends the
				// box to 0 0 50 100, so its width and height swap.
				switch (value)
				{
					case 0:
						matrix = new double[] { 1d, 0d, 0d, 1d, -bbox[0], -bbox[1] };
						break;
					case 90:
					case -270:
						matrix = new double[] { 0d, 1d, -1d, 0d, bbox[3], -bbox[0] };
						break;
					case 180:
					case -180:
						matrix = new double[] { -1d, 0d, 0d, -1d, bbox[2], bbox[3] };
						break;
					case 270:
					case -90:
						matrix = new double[] { 0d, -1d, 1d, 0d, -bbox[1], bbox[2] };
						break;
				}

				this.ContentStreamContainer[PdfNames.Matrix] = new PdfCosArray(matrix);
			}
		}
	}
}

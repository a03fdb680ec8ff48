/*
 * Wraps a viewport dictionary, reading its BBox, Measure and PtData entries into typed objects
 * once, at construction.
 */
namespace Mivoza.Pdf.Spatial
{
	using Mivoza.Pdf.Core;
	using Mivoza.Pdf.Core.Cos;
	using Mivoza.Pdf.Graphics;
	/// <summary>
	/// Represents a viewport.
	/// </summary>
	public class PdfViewport
	{
		private PdfCosDictionary cosViewport;
		private PdfStandardRectangle boundingBox;
		private PdfMeasure measure;
		private PdfPointData pointData;

		/// <summary>
		/// A missing entry, or one of the wrong type, leaves the matching field null. A Measure
		/// whose Subtype is not /GEO also gives null.
		/// </summary>
		internal PdfViewport(PdfCosDictionary cosViewport)
		{
			this.cosViewport = cosViewport;

			PdfCosArray cosBoundingBox = cosViewport[PdfNames.BBox] as PdfCosArray;

			if (cosBoundingBox != null)
			{
				this.boundingBox = new PdfStandardRectangle();

				this.boundingBox.CosArray = cosBoundingBox;
			}

			PdfCosDictionary cosMeasure = cosViewport[PdfNames.Measure] as PdfCosDictionary;

			if (cosMeasure != null)
			{
				this.measure = PdfMeasure.Create(cosMeasure);
			}

			PdfCosDictionary cosPointData = cosViewport[PdfNames.PtData] as PdfCosDictionary;

			if (cosPointData != null)
			{
				this.pointData = new PdfPointData(cosPointData);
			}
		}

		/// <summary>
		/// PdfViewportCollection uses this reference to find the viewport in its array.
		/// </summary>
		internal PdfCosDictionary CosObject
		{
			get
			{
				return cosViewport;
			}
		}
	}
}

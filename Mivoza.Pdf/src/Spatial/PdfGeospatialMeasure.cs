/*
 * Wraps a geospatial measure dictionary and builds coordinate-system objects from its GCS and DCS
 * entries.
 */
namespace Mivoza.Pdf.Spatial
{
	using Mivoza.Pdf.Core;
	using Mivoza.Pdf.Core.Cos;
	/// <summary>
	/// Represents a geospatial measurement dictionary.
	/// </summary>
	public class PdfGeospatialMeasure : PdfMeasure
	{
		/// <summary>
		/// Either field stays null when its entry is absent or not a dictionary, or when
		/// PdfCoordinateSystem.Create does not recognise its /Type.
		/// </summary>
		private PdfCoordinateSystem geographicCoordinateSystem;
		private PdfCoordinateSystem displayCoordinateSystem;

		internal PdfGeospatialMeasure(PdfCosDictionary cosMeasure)
		{
			this.cosMeasure = cosMeasure;

			PdfCosDictionary cosCoordinateSystem = cosMeasure[PdfNames.GCS] as PdfCosDictionary;

			if (cosCoordinateSystem != null)
			{
				this.geographicCoordinateSystem = PdfCoordinateSystem.Create(cosCoordinateSystem);
			}

			cosCoordinateSystem = cosMeasure[PdfNames.DCS] as PdfCosDictionary;

			if (cosCoordinateSystem != null)
			{
				this.displayCoordinateSystem = PdfCoordinateSystem.Create(cosCoordinateSystem);
			}
		}
	}
}

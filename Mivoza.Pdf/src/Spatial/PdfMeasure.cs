namespace Mivoza.Pdf.Spatial
{
	using System;
	using Mivoza.Pdf.Core;
	using Mivoza.Pdf.Core.Cos;
	using Mivoza.Pdf.Graphics;

	/// <summary>
	/// Represents a measurement dictionary.
	/// </summary>
	public abstract class PdfMeasure
	{
		protected PdfCosDictionary cosMeasure;

		/// <summary>
		/// Initializes a new instance of the PdfMeasure class.
		/// </summary>
		public PdfMeasure()
		{
			// A new measure starts as a container dictionary typed as a measure.
			this.cosMeasure = new PdfCosDictionaryContainer();

			this.cosMeasure[PdfNames.Type] = PdfNames.Measure;
		}

		/// <summary>
		/// Only the geospatial subtype is handled; any other or missing subtype gives null.
		/// </summary>
		internal static PdfMeasure Create(PdfCosDictionary cosMeasureDictionary)
		{
			PdfMeasure measure = null;

			PdfCosName cosSubtype = cosMeasureDictionary[PdfNames.Subtype] as PdfCosName;

			if (cosSubtype != null)
			{
				if (cosSubtype.Value == "/GEO")
				{
					measure = new PdfGeospatialMeasure(cosMeasureDictionary);
				}
			}

			return measure;
		}
	}
}

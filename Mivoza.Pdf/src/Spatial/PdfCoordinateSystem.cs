/*
 * Turns a coordinate-system dictionary into a typed wrapper chosen by its /Type name.
 */
namespace Mivoza.Pdf.Spatial
{
	using System;
	using Mivoza.Pdf.Core;
	using Mivoza.Pdf.Core.Cos;
	/// <summary>
	/// Represents a coordinate system.
	/// </summary>
	public abstract class PdfCoordinateSystem
	{
		/// <summary>
		/// Backing dictionary. The public constructor starts with an empty one, and the subclasses'
		/// internal constructors replace it with the dictionary they wrap.
		/// </summary>
		protected PdfCosDictionary cosCoodinateSystem;

		/// <summary>
		/// Initializes a new instance of the PdfCoordinateSystem class.
		/// </summary>
		public PdfCoordinateSystem()
		{
			this.cosCoodinateSystem = new PdfCosDictionary();
		}

		internal static PdfCoordinateSystem Create(PdfCosDictionary cosCoordinateSysytem)
		{
			PdfCoordinateSystem coordinateSystem = null;

			// Only /GEOGCS and /PROJCS are recognised; a missing, non-name or other /Type yields
			// null.
			PdfCosName cosType = cosCoordinateSysytem[PdfNames.Type] as PdfCosName;

			if (cosType != null)
			{
				if (cosType.Value == "/GEOGCS")
				{
					coordinateSystem = new PdfGeographicCoordinateSystem(cosCoordinateSysytem);
				}
				else if (cosType.Value == "/PROJCS")
				{
					coordinateSystem = new PdfProjectedCoordinateSystem(cosCoordinateSysytem);
				}
			}

			return coordinateSystem;
		}
	}
}

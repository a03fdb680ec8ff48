namespace Mivoza.Pdf.Spatial
{
	using Mivoza.Pdf.Core;
	using Mivoza.Pdf.Core.Cos;
	/// <summary>
	/// Represents a geographic coordinate system.
	/// </summary>
	public class PdfGeographicCoordinateSystem : PdfCoordinateSystem
	{
		/// <summary>
		/// Wraps an existing dictionary read from a file.
		/// </summary>
		internal PdfGeographicCoordinateSystem(PdfCosDictionary cosCoordinateSystem)
		{
			this.cosCoodinateSystem = cosCoordinateSystem;
		}
	}
}

namespace Mivoza.Pdf.Spatial
{
	using Mivoza.Pdf.Core;
	using Mivoza.Pdf.Core.Cos;
	/// <summary>
	/// Represents a projected coordinate system.
	/// </summary>
	public class PdfProjectedCoordinateSystem : PdfCoordinateSystem
	{
		/// <summary>
		/// Wraps an existing dictionary read from a file.
		/// </summary>
		internal PdfProjectedCoordinateSystem(PdfCosDictionary cosCoordinateSystem)
		{
			this.cosCoodinateSystem = cosCoordinateSystem;
		}
	}
}

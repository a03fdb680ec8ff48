/*
 * Holds a point-data dictionary as given, without reading any of its entries.
 */
namespace Mivoza.Pdf.Spatial
{
	using Mivoza.Pdf.Core.Cos;
	/// <summary>
	/// Represents point data.
	/// </summary>
	public class PdfPointData
	{
		private PdfCosDictionary cosPointData;
		internal PdfPointData(PdfCosDictionary cosPointData)
		{
			this.cosPointData = cosPointData;
		}
	}
}

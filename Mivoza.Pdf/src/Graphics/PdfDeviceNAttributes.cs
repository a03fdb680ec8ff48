using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents the additional information about the components of a DeviceN color space.
	/// </summary>
	public class PdfDeviceNAttributes
	{
		PdfCosDictionary _cosDictionary;

		internal PdfDeviceNAttributes(PdfCosDictionary cosDictionary)
		{
			this._cosDictionary = cosDictionary;
		}
	}
}

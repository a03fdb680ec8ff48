using System.IO;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Services
{
	/// <summary>
	/// Defines the class that reads numbers from the content.
	/// </summary>
	/// <remarks>
	/// <para>
	/// <b>PdfNumberReader</b> class defines a simple class with the specific methods to read various numbers from the PDF stream.
	/// </para>
	/// </remarks>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class PdfNumberReader
	{
		/// <summary>
		/// Reads two bytes as a big-endian unsigned value. Example: 0x01 0x02 gives 258. The buffer
		/// must hold at least two bytes.
		/// </summary>
		public static ushort ReadUShort(Stream stream, byte[] buffer)
		{
			int bytesRead = stream.Read(buffer, 0, 2);
			return (ushort)((buffer[0] << 8) + buffer[1]);
		}
	}
}

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Destinations
{
	/// <summary>
	/// Represents a PDF page destination base class that represents page figure.
	/// </summary>
    public abstract class PdfPageDestination : PdfDestination
    {
		/// <summary>
		/// Initializes a new instance of the PdfPageDestination class.
		/// </summary>
        public PdfPageDestination() { }
    }
}

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Output;
using Mivoza.Pdf.Core.Input;
using Mivoza.Pdf.Core.IO;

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

/*
 * Stores the viewer preferences dictionary it is given by reference, without copying it or reading
 * any of its entries.
 */
namespace Mivoza.Pdf
{
    using Mivoza.Pdf.Core;

    using Mivoza.Pdf.Core.Cos;




    /// <summary>

    /// Represents PDF viewer preferences.

    /// </summary>
    public class PdfViewerPreferences

    {
        private PdfCosDictionary pdfCosDictionary;



        internal PdfViewerPreferences(PdfCosDictionary pdfCosDictionary)

        {
            this.pdfCosDictionary = pdfCosDictionary;
        }
    }
}

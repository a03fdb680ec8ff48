/*
 * Holds a version extension dictionary by reference and sets a fixed developer name once, at
 * construction.
 */
namespace Mivoza.Pdf
{
    using Mivoza.Pdf.Core.Cos;




    /// <summary>

    /// Represents PDF version extension.

    /// </summary>

    public class PdfVersionExtension

    {
        private PdfCosDictionary dictionary;



        private PdfCosName developerName;



        internal PdfVersionExtension(PdfCosDictionary dictionary)

        {
            this.dictionary = dictionary;



            developerName = new PdfCosName("/ADBE");
        }
    }
}

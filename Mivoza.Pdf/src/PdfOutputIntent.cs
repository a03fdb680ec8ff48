/*
 * Wraps an output intent dictionary by reference. When its DestOutputProfile entry is a
 * dictionary, it also builds an ICC-based color space from that entry, and internal code such as
 * the output intent collection reads the wrapped dictionary back.
 */
namespace Mivoza.Pdf
{
    using Mivoza.Pdf.Core;

    using Mivoza.Pdf.Core.Cos;

    using Mivoza.Pdf.Graphics;



    /// <summary>

    /// Represents PDF output intent dictionary.

    /// </summary>

    public class PdfOutputIntent

    {
        private PdfCosDictionary pdfCosDictionary;



        private PdfIccColorSpace destinationPdfColorSpace;



        internal PdfOutputIntent(PdfCosDictionary pdfCosDictionary)

        {
            this.pdfCosDictionary = pdfCosDictionary;



            PdfCosDictionary iccProfileDictionary = pdfCosDictionary[PdfNames.DestOutputProfile] as PdfCosDictionary;

            if (iccProfileDictionary != null)
            {
                // The color space is built from an array of the form [/ICCBased profile],
                // assembled here from the name and the profile dictionary; without a profile
                // dictionary the color space stays null.
                PdfCosArray iccProfileArray = new PdfCosArray();

                iccProfileArray.Add(PdfNames.ICCBased);

                iccProfileArray.Add(iccProfileDictionary);



                destinationPdfColorSpace = new PdfIccColorSpace(iccProfileArray);
            }
        }



        internal PdfCosDictionary Dictionary

        {
            get { return pdfCosDictionary; }
        }
    }
}

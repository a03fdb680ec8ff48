namespace Mivoza.Pdf
{
    using Mivoza.Pdf.Core.Cos;




    /// <summary>

    /// Represents PDF page labeling range.

    /// </summary>

    public class PdfPageLabelingRange

    {
        /// <summary>
        /// The label dictionary that governs pages starting at DocumentPageNumber.
        /// </summary>
        private PdfCosDictionary pdfCosDictionary;



        /// <summary>
        /// Zero-based page index where this range starts, taken from the key in the Nums array.
        /// </summary>
        private int documentPageNumber;



        internal PdfPageLabelingRange(PdfCosDictionary pdfCosDictionary)

        {
            this.pdfCosDictionary = pdfCosDictionary;
        }



        internal PdfCosDictionary Dictionary

        {
            get { return pdfCosDictionary; }
        }



        /// <summary>

        /// Gets or sets the page number of the first page in the range.

        /// </summary>

        public int DocumentPageNumber

        {
            get { return documentPageNumber; }

            set { documentPageNumber = value; }
        }
    }
}

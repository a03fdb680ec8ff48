using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Destinations;

namespace Mivoza.Pdf.Actions
{
    public class PdfRemoteGoToAction : PdfAction
    {
        private string fontSet;
        private PdfPageNumberDestination lockInstance;

        internal PdfRemoteGoToAction(PdfCosDictionary rootCancel)
            : base(rootCancel)
        {
            // Any /D array is read as a page-number destination, unlike the go-to action. A string
            // /D is kept as text. Other types leave both fields null.
            var cosDestinationArray = rootCancel[PdfNames.D] as PdfCosArray;
            if (cosDestinationArray != null)
            {
                lockInstance = new PdfPageNumberDestination(cosDestinationArray);
            }
            else
            {
                var cosDestinationName = rootCancel[PdfNames.D] as PdfCosString;
                if (cosDestinationName != null)
                {
                    fontSet = cosDestinationName.Value;
                }
            }
        }
    }
}

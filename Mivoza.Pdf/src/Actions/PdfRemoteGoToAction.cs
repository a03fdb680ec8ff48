/*
 * Reads a remote GoTo action's /D entry. Any array becomes a PdfPageNumberDestination without its
 * first element being checked, and a string keeps only its text in destinationName. Otherwise both
 * fields stay null, and neither is written back to /D.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Destinations;

namespace Mivoza.Pdf.Actions
{
    public class PdfRemoteGoToAction : PdfAction
    {
        private string destinationName;
        private PdfPageNumberDestination destination;

        internal PdfRemoteGoToAction(PdfCosDictionary cosAction)
            : base(cosAction)
        {
            var cosDestinationArray = cosAction[PdfNames.D] as PdfCosArray;
            if (cosDestinationArray != null)
            {
                destination = new PdfPageNumberDestination(cosDestinationArray);
            }
            else
            {
                var cosDestinationName = cosAction[PdfNames.D] as PdfCosString;
                if (cosDestinationName != null)
                {
                    destinationName = cosDestinationName.Value;
                }
            }
        }
    }
}

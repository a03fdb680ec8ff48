/*
 * Reads a GoTo action's /D entry into a typed destination and writes /D back whenever Destination
 * changes. An array whose first element is a number becomes a PdfPageNumberDestination, and any
 * other array becomes a PdfPageDirectDestination. A string becomes a PdfNamedDestination. Any
 * other value, or no /D, leaves the destination null.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Destinations;

namespace Mivoza.Pdf.Actions
{
    /// <summary>Represents the go to action.</summary>
    public class PdfGoToAction : PdfAction
    {
        /// <summary>
        /// Cached view of /D. After construction only the Destination setter changes it, and the
        /// setter writes /D in the same step.
        /// </summary>
        private PdfDestination destination;
        /// <summary>Initializes a new instance of the PdfGoToAction class.</summary>

        internal PdfGoToAction(PdfCosDictionary cosAction)
            : base(cosAction)
        {
            var cosDestinationArray = cosAction[PdfNames.D] as PdfCosArray;
            if (cosDestinationArray != null)
            {
                // Example: an array beginning with 0 takes the page-number branch, and one
                // beginning with any non-number object takes the direct branch.
                if (cosDestinationArray[0] is PdfCosNumber)
                {
                    destination = new PdfPageNumberDestination(cosDestinationArray);
                }
                else
                {
                    destination = new PdfPageDirectDestination(cosDestinationArray);
                }
            }
            else
            {
                var cosDestinationName = cosAction[PdfNames.D] as PdfCosString;
                if (cosDestinationName != null)
                {
                    // The named destination is given the same PdfCosString object found under /D.
                    destination = new PdfNamedDestination();
                    (destination as PdfNamedDestination).CosName = cosDestinationName;
                }
            }
        }

        /// <summary>Gets or sets destination.</summary>

        public PdfDestination Destination
        {
            get
            {
                return destination;
            }

            // Assigning the same reference does nothing. Null stores null under /D. A named
            // destination stores its string; any other destination stores its CosArray.
            set
            {
                if (destination != value)
                {
                    destination = value;
                    if (destination == null)
                    {
                        CosAction[PdfNames.D] = null;
                        return;
                    }

                    var namedDestination = destination as PdfNamedDestination;
                    if (namedDestination != null)
                    {
                        // Writing the string keeps /D in the form the constructor reads back as a
                        // named destination.
                        CosAction[PdfNames.D] = namedDestination.CosName;
                    }
                    else
                    {
                        CosAction[PdfNames.D] = destination.CosArray;
                    }
                }
            }
        }
    }
}

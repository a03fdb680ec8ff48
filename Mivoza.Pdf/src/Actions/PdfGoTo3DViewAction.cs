using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Destinations;

namespace Mivoza.Pdf.Actions
{
    /// <summary>
    /// Action whose /S is /GoTo3DView. It reads nothing beyond the base action's /Next.
    /// </summary>
    public class PdfGoTo3DViewAction : PdfAction
    {
        /// <summary>
        /// Initializes a new instance of the PdfGoTo3DViewAction class.
        /// </summary>
        internal PdfGoTo3DViewAction(PdfCosDictionary cosAction)
            : base(cosAction)
        {
        }
    }
}

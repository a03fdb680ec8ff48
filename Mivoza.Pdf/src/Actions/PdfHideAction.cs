using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Destinations;

namespace Mivoza.Pdf.Actions
{
    /// <summary>
    /// Action whose /S is /Hide. It reads nothing beyond the base action's /Next.
    /// </summary>
    public class PdfHideAction : PdfAction
    {
        /// <summary>
        /// Initializes a new instance of the PdfHideAction class.
        /// </summary>
        internal PdfHideAction(PdfCosDictionary cosAction)
            : base(cosAction)
        {
        }
    }
}

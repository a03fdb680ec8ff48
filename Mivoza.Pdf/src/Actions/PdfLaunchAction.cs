using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Destinations;

namespace Mivoza.Pdf.Actions
{
    /// <summary>
    /// Action whose /S is /Launch. It reads nothing beyond the base action's /Next.
    /// </summary>
    public class PdfLaunchAction : PdfAction
    {
        /// <summary>
        /// Initializes a new instance of the PdfLaunchAction class.
        /// </summary>
        internal PdfLaunchAction(PdfCosDictionary cosAction)
            : base(cosAction)
        {
        }
    }
}

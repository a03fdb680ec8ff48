using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Actions
{
    /// <summary>
    /// Action whose /S is /Named. It reads nothing beyond /Next.
    /// </summary>
    public class PdfNamedAction : PdfAction
    {
        /// <summary>
        /// Initializes a new instance of the PdfNamedAction class.
        /// </summary>
        internal PdfNamedAction(PdfCosDictionary cosAction)
            : base(cosAction)
        {
        }
    }
}

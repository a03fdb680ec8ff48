/*
 * Typed wrapper for /URI actions, adding nothing beyond the base constructor's handling.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Actions
{
    public class PdfUriAction : PdfAction
    {
        internal PdfUriAction(PdfCosDictionary cosAction)
            : base(cosAction)
        {
        }
    }
}

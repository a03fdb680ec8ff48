/*
 * Holds a rich media parameters dictionary as given, read from an instance's Params entry; it adds
 * no defaults and changes nothing.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// PdfRichMediaParameters.
    /// </summary>
    public class PdfRichMediaParameters
    {
        #region Fields

        private PdfCosDictionary _root;

        #endregion Fields

        #region Constructors

        internal PdfRichMediaParameters(PdfCosDictionary root)
        {
            _root = root;
        }

        #endregion Constructors
    }
}

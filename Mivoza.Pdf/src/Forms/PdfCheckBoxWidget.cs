using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Forms
{
    /// <summary>
    ///     Represents check box widget attached to a <see cref="PdfCheckBoxField" />.
    /// </summary>
    public class PdfCheckBoxWidget : PdfCheckWidget
    {
        /// <summary>
        /// State and export value come from the base check widget over the given dictionary.
        /// </summary>
        internal PdfCheckBoxWidget(PdfCosDictionary dictionary) : base(dictionary)
        {
        }
    }
}

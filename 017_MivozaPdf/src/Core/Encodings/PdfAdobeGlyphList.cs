namespace Mivoza.Pdf.Core.Encodings
{
    /// <summary>
    /// Represents the list of predefined Glyph Codes from Adobe Predefined Encoding.
    /// This class is reserved for internal use.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public partial class PdfAdobeGlyphList
    {
        /// <summary>
        /// Shared by every instance; null until assigned, and keys match case-sensitively.
        /// </summary>
        private static System.Collections.Generic.Dictionary<string, char> rootCancel;
    }
}

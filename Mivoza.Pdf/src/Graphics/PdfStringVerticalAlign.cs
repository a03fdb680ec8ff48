namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Specifies text vertical align.
    /// </summary>
    public enum PdfStringVerticalAlign
    {
        /// <summary>
        /// Text is aligned to top.
        /// </summary>
        Top,
        /// <summary>
        /// Text is aligned to middle.
        /// </summary>
        Middle,
        /// <summary>
        /// Text is aligned to bottom.
        /// </summary>
        Bottom,
    }
}

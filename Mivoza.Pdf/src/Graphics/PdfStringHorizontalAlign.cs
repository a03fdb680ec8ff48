namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Specifies text horizontal align.
    /// </summary>
    public enum PdfStringHorizontalAlign
    {
        /// <summary>
        /// Text is aligned to left.
        /// </summary>
        Left,
        /// <summary>
        /// Text is aligned to center.
        /// </summary>
        Center,
        /// <summary>
        /// Text is aligned to right.
        /// </summary>
        Right,
        /// <summary>
        /// Justified - last line is aligned to left, all other lines are stretched to full rectangle width by adding spaces between words.
        /// </summary>
        Justified,
    }
}

namespace Mivoza.Pdf.Forms
{
    /// <summary>
    /// Specifies the widget visibility.
    /// </summary>
    public enum PdfFieldWidgetVisibility
    {
        /// <summary>
        /// Visible.
        /// </summary>
        Visible = 4,
        /// <summary>
        /// Hidden.
        /// </summary>
        Hidden = 4 | 2,
        /// <summary>
        /// Visible but does not print.
        /// </summary>
        VisibleNonPrintable = 0,
        /// <summary>
        /// Hidden and printable.
        /// </summary>
        HiddenPrintable = 4 + 32,
    }
}

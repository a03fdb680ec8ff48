namespace Mivoza.Pdf.Forms
{
    /// <summary>
    /// Specifies the check style.
    /// </summary>
    public enum PdfCheckStyle
    {
        /// <summary>
        /// Unknown is 0, so an unset check style reads as Unknown.
        /// </summary>
        Unknown,
        Check,
        Circle,
        Cross,
        Diamond,
        Square,
        Star
    }
}

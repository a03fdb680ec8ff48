/*
 * Text rendering modes combining fill, stroke and clip.
 */
namespace Mivoza.Pdf.Graphics.Text
{
    /// <summary>
    /// Specifies text rendering mode.
    /// </summary>
    public enum PdfTextRenderingMode
    {
        /// <summary>
        /// Default is -1, so FillText to ClipText take 0 to 7.
        /// </summary>
        Default = -1,
        FillText,
        StrokeText,
        FillStrokeText,
        NoFillNoStrokeText,
        FillAndClipText,
        StrokeAndClipText,
        FillStrokeAndClipText,
        ClipText
    }
}

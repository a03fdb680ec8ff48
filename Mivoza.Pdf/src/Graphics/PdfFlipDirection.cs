/*
 * Flip flags; VerticalFlip combined with HorizontalFlip gives 3, a flip both ways.
 */
namespace Mivoza.Pdf.Graphics
{
    [System.Flags]
    public enum PdfFlipDirection
    {
        NoFlip = 0,
        VerticalFlip = 1,
        HorizontalFlip = 2,
    }
}

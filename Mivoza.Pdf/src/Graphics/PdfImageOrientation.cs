/*
 * Image orientations valued 1 to 8; 0 is not a member.
 */
namespace Mivoza.Pdf.Graphics
{
    public enum PdfImageOrientation
    {
        TopLeft = 1,
        TopRight,
        BottomRight,
        BottomLeft,
        LeftTop,
        RightTop,
        RightBottom,
        LeftBottom,
    }
}

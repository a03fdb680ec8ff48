/*
 * Corner join styles for stroked paths, numbered 0 to 2 in order.
 */
namespace Mivoza.Pdf.Graphics
{
    public enum PdfLineJoin
    {
        Miter,
        Round,
        Bevel
    }
}

/*
 * End styles for stroked lines, numbered 0 to 2 in order.
 */
namespace Mivoza.Pdf.Graphics
{
    public enum PdfLineCap
    {
        Flat,
        Round,
        Square
    }
}

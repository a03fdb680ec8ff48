/*
 * Path fill rules valued 2 and 1, so default(PdfFillMode) names no member.
 */
namespace Mivoza.Pdf.Graphics
{
    public enum PdfFillMode
    {
        NonZeroWinding = 2,
        EvenOdd = 1
    }
}

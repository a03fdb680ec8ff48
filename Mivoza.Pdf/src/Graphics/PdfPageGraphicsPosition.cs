/*
 * Whether added graphics go under or over the existing page content.
 */
namespace Mivoza.Pdf.Graphics
{
    public enum PdfPageGraphicsPosition
    {
        UnderExistingPageContent,
        OverExistingPageContent,
    }
}
